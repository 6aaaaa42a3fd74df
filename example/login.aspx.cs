/*
 * Sign-in page: on a first request with any signout value it signs the current user out, and the
 * button signs in and either redirects to the main page or shows an error.
 */
using System;
using System.Web.UI.WebControls;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 登录页：任何人可打开；?signout=1 注销
    /// </summary>
    public class LoginPage : BasePage
    {
        protected TextBox UserName;
        protected TextBox Password;
        protected Label Message;

        protected override string ActionID
        {
            get { return "0"; }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Checked only for null, so ?signout=0 signs out too; postbacks never sign out.
            if (!IsPostBack && Request.QueryString["signout"] != null)
            {
                ExampleUser.SignOut();
                Message.Text = "已注销";
            }
        }

        protected void SignInButton_Click(object sender, EventArgs e)
        {
            if (ExampleUser.SignIn(UserName.Text, Password.Text))
            {
                // false lets the request finish instead of ending it at the redirect.
                Response.Redirect(GlobalRunParms.MainPagePath, false);
            }
            else
            {
                Message.Text = "用户名或密码错误！";
            }
        }
    }
}
