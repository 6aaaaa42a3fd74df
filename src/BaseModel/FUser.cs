/*
 * Holds the signed-in user for the current web session. Current keeps one FUser per session under
 * a fixed key and creates an empty, not-logged-in instance the first time it is read. Subclasses
 * fill Name, ID, IsAdmin and UserTypeName through the protected setters, and store themselves in
 * the session through the protected Current setter. CheckActionAllow then grants or refuses
 * actions from the login flag and the admin flag.
 */
namespace Frame.BaseModel
{
    /// <summary>
    /// 抽象用户实体类
    /// </summary>
    public class FUser
    {
        private const string UserSessionName = "*#m_User";

        //是否登录的标志
        protected bool m_isLogin;

        /// <summary>
        /// 是否登录
        /// </summary>
        public bool IsLogin
        {
            get { return m_isLogin; }
        }

        /// <summary>
        /// 用户名称
        /// </summary>
        public string Name
        {
            get;
            protected set;
        }

        /// <summary>
        /// 用户id
        /// </summary>
        public int ID
        {
            get;
            protected set;
        }

        public bool IsAdmin
        {
            get;
            protected set;
        }

        /// <summary>
        /// 用户类型
        /// </summary>
        public string UserTypeName
        {
            get;
            protected set;
        }

        /// <summary>
        /// 构造函数不用于直接设计
        /// </summary>
        protected FUser()
        {
        }

        /// <summary>
        /// 此属性可以获取当前用户
        /// </summary>
        public static FUser Current
        {
            get
            {
                // A fresh FUser has m_isLogin false, so every check on Current fails until a
                // subclass stores a real user in the session.
                if (System.Web.HttpContext.Current.Session[UserSessionName] == null)
                {
                    System.Web.HttpContext.Current.Session[UserSessionName] = new FUser();
                }

                return (FUser)System.Web.HttpContext.Current.Session[UserSessionName];
            }

            protected set
            {
                System.Web.HttpContext.Current.Session[UserSessionName] = value;
            }
        }

        /// <summary>
        /// 用于判断当前用户是否有权访问某动作
        /// </summary>
        /// <param name="ActionID">被配置的动作ID</param>
        /// <returns>是否有权访问的标志</returns>
        public virtual bool CheckActionAllow(string ActionID)
        {
            // Order matters: a user who is not logged in is refused even when IsAdmin is set. This
            // base refuses every logged-in user who is not an admin, and overrides decide for
            // those users.
            if (!this.IsLogin)
            {
                return false;
            }

            if (this.IsAdmin)
            {
                return true;
            }

            return false;
        }
    }
}
