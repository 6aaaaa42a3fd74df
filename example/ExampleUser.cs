/*
 * Signs users in against the ex_users table and keeps the signed-in user as the shared Current
 * user. It also logs sign-in and sign-out. For non-admins, it checks each action ID against the
 * comma-separated actions column, which is read fresh from the table on every check.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Frame.BaseModel;
using Frame.Global;

namespace Example
{
    /// <summary>
    /// 示例应用的用户：从ex_users表登录，按表中的功能编号判断权限
    /// </summary>
    public class ExampleUser : FUser
    {
        /// <summary>
        /// 用户名与密码正确时登录，成为当前用户
        /// </summary>
        public static bool SignIn(string name, string password)
        {
            DataTable users = GlobalSqlHelper.ExecuteSQLToDataTable("select * from ex_users where name = @name", new SqlParameter("@name", name));
            // Fails when no row has the name, or when the MD5 of the typed password differs from
            // the stored password value; only the first matching row is used.
            if (users.Rows.Count == 0 || (string)users.Rows[0]["password"] != GlobalFunctions.MD5(password))
            {
                return false;
            }
            DataRow row = users.Rows[0];
            ExampleUser user = new ExampleUser();
            user.m_isLogin = true;
            user.ID = (int)row["id"];
            user.Name = (string)row["name"];
            user.IsAdmin = (bool)row["isadmin"];
            // ToString turns a database null type name into an empty string instead of failing a
            // cast.
            user.UserTypeName = row["typename"].ToString();
            Current = user;
            GlobalFunctions.WriteLogData(user.Name, UserType.InnerUsers, "登录", ActionType.Login, user.UserTypeName + "登录");
            return true;
        }

        /// <summary>
        /// 注销当前用户
        /// </summary>
        public static void SignOut()
        {
            if (Current.IsLogin)
            {
                GlobalFunctions.WriteLogData(Current.Name, UserType.InnerUsers, "登录", ActionType.Logout, Current.UserTypeName + "注销");
            }
            // Current is replaced whether or not anyone was signed in, with an ExampleUser that
            // SignIn has not filled in.
            Current = new ExampleUser();
        }

        /// <summary>
        /// 非管理员只能使用ex_users.actions中列出的功能；每次都重新读取，用户已删除时出错
        /// </summary>
        public override bool CheckActionAllow(string ActionID)
        {
            if (!this.IsLogin || this.IsAdmin)
            {
                return base.CheckActionAllow(ActionID);
            }
            // A null result is taken to mean that no row has this user's id.
            object actions = GlobalSqlHelper.ExcuteSQLScalar("select actions from ex_users where id = @id", new SqlParameter("@id", this.ID));
            if (actions == null)
            {
                throw new Exception("用户已被删除！");
            }
            // Both sides are wrapped in commas so only whole entries match: actions "100,101"
            // becomes ",100,101,", which contains ",101," but not ",10,"; entries with spaces
            // around them would not match.
            return ("," + actions + ",").Contains("," + ActionID + ",");
        }
    }
}
