/*
 * Checks sign-in, sign-out and the page access rules over HTTP against the running example, using
 * a fresh Browser session for each user. Log effects are compared as sm_log counts before and
 * after, so earlier rows do not matter. Two tests post a page from a session with no sign-in, or
 * delete a user while its session is live, to show where each request lands.
 */
using System;
using System.Data.SqlClient;
using Frame.Global;
using Xunit;

namespace Frame.Tests
{
    /// <summary>
    /// Sign-in and BasePage's access control, over HTTP against the started example.
    /// </summary>
    public class SignInTests
    {
        /// <summary>
        /// Message shown on the error page when a signed-in user lacks the action for a page.
        /// </summary>
        private const string NoRight = "您没有使用此功能的权限！";

        /// <summary>
        /// count(*) arrives boxed as object, so callers cast it to int before adding.
        /// </summary>
        private static object LogRows(string user, string action)
        {
            return GlobalSqlHelper.ExcuteSQLScalar("select count(*) from sm_log where czr = @czr and czfs = @czfs",
                new SqlParameter("@czr", user), new SqlParameter("@czfs", action));
        }

        [Fact]
        public void RightPasswordSignsInAndOut()
        {
            object logins = LogRows("clerk", "登入");
            Browser browser = new Browser().SignIn("clerk", "clerk123");
            Assert.EndsWith("/main.aspx", browser.Address.AbsolutePath);
            Assert.Contains("<h1>Frame 示例</h1>", browser.Html);
            Assert.Contains("<span id=\"user\">clerk</span>（职员）", browser.Html);
            Assert.Equal((int)logins + 1, LogRows("clerk", "登入"));

            object logouts = LogRows("clerk", "登出");
            // signout=1 ends the session and logs it, and main.aspx then redirects to the login
            // page.
            Assert.Contains("已注销", browser.Get("login.aspx?signout=1").Html);
            Assert.Equal((int)logouts + 1, LogRows("clerk", "登出"));
            Assert.EndsWith("/login.aspx", browser.Get("main.aspx").Address.AbsolutePath);
        }

        [Fact]
        public void WrongOrEmptyPasswordDoesNotSignIn()
        {
            // Both a wrong and an empty password leave the user on the login page with the error
            // text and no session.
            foreach (string password in new[] { "wrong", "" })
            {
                Browser browser = new Browser().SignIn("clerk", password);
                Assert.EndsWith("/login.aspx", browser.Address.AbsolutePath);
                Assert.Contains("用户名或密码错误！", browser.Html);
                Assert.EndsWith("/login.aspx", browser.Get("main.aspx").Address.AbsolutePath);
            }
        }

        [Fact]
        public void PagesCheckSignInAndActionIds()
        {
            Browser nobody = new Browser();
            // Without a session only the login and error pages open; the four other pages redirect
            // to login.
            Assert.EndsWith("/login.aspx", nobody.Get("login.aspx").Address.AbsolutePath);
            Assert.EndsWith("/error.aspx", nobody.Get("error.aspx").Address.AbsolutePath);
            foreach (string page in new[] { "main.aspx", "users.aspx", "sysinfo.aspx", "log.aspx" })
            {
                Assert.EndsWith("/login.aspx", nobody.Get(page).Address.AbsolutePath);
            }

            Browser admin = new Browser().SignIn("admin", "admin123");
            foreach (string page in new[] { "main.aspx", "users.aspx", "sysinfo.aspx", "log.aspx" })
            {
                Assert.EndsWith("/" + page, admin.Get(page).Address.AbsolutePath);
            }
            Assert.Contains("<td>clerk</td>", admin.Get("users.aspx").Html);

            // The clerk lacks the actions for users and log, which land on the error page, but may
            // open main and sysinfo.
            Browser clerk = new Browser().SignIn("clerk", "clerk123");
            Assert.Contains(NoRight, clerk.Get("users.aspx").Html);
            Assert.EndsWith("/error.aspx", clerk.Address.AbsolutePath);
            Assert.EndsWith("/main.aspx", clerk.Get("main.aspx").Address.AbsolutePath);
            Assert.Contains("<td>systemname</td>", clerk.Get("sysinfo.aspx").Html);
            Assert.Contains(NoRight, clerk.Get("log.aspx").Html);
        }

        [Fact]
        public void PostbackAfterTheSessionEndedRunsNoHandler()
        {
            string name = "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
            GlobalSqlHelper.ExcuteSQLScalar("insert into ex_goods (id, name, qty) values (903, @name, 5)", new SqlParameter("@name", name));
            Browser admin = new Browser().SignIn("admin", "admin123").Get("input.aspx");
            // This browser carries the admin's page and edit state but no session, so its UPDATE
            // must end at the login page and leave qty at 5.
            Browser expired = new Browser { Address = admin.Address, Html = admin.Grid("EDIT|903") };
            expired.Grid("UPDATE", "name", name, "kind", "1", "price", "1", "qty", "8");
            Assert.EndsWith("/login.aspx", expired.Address.AbsolutePath);
            Assert.Equal(5, GlobalSqlHelper.ExcuteSQLScalar("select qty from ex_goods where id = 903"));
            GlobalSqlHelper.ExecuteSQL("delete from ex_goods where id = 903");
        }

        [Fact]
        public void ExceptionInTheCheckGoesToTheErrorPage()
        {
            string name = "u" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // A user with action list '100' may open sysinfo; once its row is deleted, the next
            // access check fails and the error page shows the message from that failure.
            GlobalSqlHelper.ExcuteSQLScalar("insert into ex_users (name, password, isadmin, typename, actions) values (@name, @password, 0, '职员', '100')",
                new SqlParameter("@name", name), new SqlParameter("@password", GlobalFunctions.MD5("secret")));
            Browser browser = new Browser().SignIn(name, "secret");
            Assert.EndsWith("/sysinfo.aspx", browser.Get("sysinfo.aspx").Address.AbsolutePath);

            GlobalSqlHelper.ExcuteSQLScalar("delete from ex_users where name = @name", new SqlParameter("@name", name));
            browser.Get("sysinfo.aspx");
            Assert.EndsWith("/error.aspx", browser.Address.AbsolutePath);
            Assert.Contains("用户已被删除！", browser.Html);
        }
    }
}
