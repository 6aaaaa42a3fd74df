/*
 * Supplies application-wide settings for the framework: the configured connection string, newly
 * opened connections and LINQ contexts built from it, and page paths. The system name, site root
 * and trace switch are each read from a row of the sm_sysinfo table on every access, so every read
 * is a database round trip. MainPagePath and ErrorPagePath are built on the site root and query
 * the database too. The login path comes from appSettings, with a fixed fallback.
 */
using System;
using System.Data.SqlClient;
using Frame.DataHelper;
using System.Configuration;
using System.Data.Linq;

namespace Frame.Global
{   
    /// <summary>
    /// 全局静态变量类，主要内容有连接字符串，系统名，登录页面路径，主页路径，错误路径
    /// </summary>
    public abstract class GlobalRunParms
    {
        /// <summary>
        /// Key of the connection-string entry in the configuration file; every connection string
        /// produced here, and so every connection made by GlobalSqlHelper, goes through it.
        /// </summary>
        private static string PubdataConnctionToken
        {
            get
            {
                return "CMSConnectionString";
            }
        }
        
        /// <summary>
        /// 得到连接字符串
        /// </summary>
        public static string PubdataConncetionString
        {
            get
            {
                // ToString on the entry yields its connection string. If the entry is missing, the
                // indexer yields null and this line throws.
                return ConfigurationManager.ConnectionStrings[PubdataConnctionToken].ToString();
            }
        }
        /// <summary>
        /// 获得一个已经打开的数据库连接
        /// </summary>
        public static SqlConnection PubdataConncetion
        {
            get
            {
                // Each read creates and opens a new connection, so the caller owns it and has to
                // close or dispose it.
                SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings[PubdataConnctionToken].ToString());
                conn.Open();
                return conn;

            }
        }
        /// <summary>
        /// 得到一个已生成了的LINQ上下文 使用完毕要使用Dispose()方法进行回收 否则可能会一直占用连接
        /// 请注意 不要忘记使用Dispose()方法进行回收
        /// </summary>
        /// <returns></returns>
        public static DataContext GetDefaultDataContext()
        {
            // Each call builds a separate context from the connection string. Entities and change
            // tracking belong to that one context, which is how SimpleEditPage keeps one per page
            // instance.
            DataContext data = new DataContext(PubdataConncetionString);
            return data;
        }

        /// <summary>
        /// 得到系统名称
        /// </summary>
        public static string SystemName
        {
            get
            {
                string sql = "select sm from sm_sysinfo where xm='systemname'";
                try
                {
                    // The query runs as text with no parameters. Any failure is replaced by a
                    // plain Exception with a fixed message, and a null result from the helper
                    // would fail in ToString and be replaced the same way.
                    return CssSQLHelper.CssExecuteScalar(PubdataConncetionString, System.Data.CommandType.Text, sql, null).ToString();
                }
                catch
                {
                    throw new Exception("Example Corp");
                }
            }
        }
        /// <summary>
        /// 站点根目录
        /// </summary>
        public static string WebPath
        {
            get
            {
                string sql = "select sm from sm_sysinfo where xm='webpath'";
                try
                {
                    // MainPagePath and ErrorPagePath append file names directly to this value, so
                    // the stored root needs its trailing separator.
                    return CssSQLHelper.CssExecuteScalar(PubdataConncetionString, System.Data.CommandType.Text, sql, null).ToString();
                }
                catch
                {
                    throw new Exception("无法定位网站路径！请联系管理员！");
                }
            }
        }
        /// <summary>
        /// 登录页面路径
        /// </summary>
        public static string LoginPagePath
        {
            get
            {
                // Only a missing key falls back to the default; a key that is present but empty
                // returns the empty string.
                if (ConfigurationManager.AppSettings["WebLoginPath"] != null)
                {
                    return ConfigurationManager.AppSettings["WebLoginPath"];
                }
                else
                {
                    return "~\\login.aspx";
                }
            }
        }
        /// <summary>
        /// 主页面路径
        /// </summary>
        public static string MainPagePath
        {
            get
            {
                // For example, a stored root of "/cms/" gives "/cms/main.aspx", while "/cms" would
                // give "/cmsmain.aspx".
                return WebPath + "main.aspx";
            }
        }
        /// <summary>
        /// 错误页面路径
        /// </summary>
        public static string ErrorPagePath
        {
            get
            {
                return WebPath + "error.aspx";
            }
        }
        /// <summary>
        /// 是否开启异常记录的路径
        /// </summary>
        public static bool EnableTrace
        {
            get
            {
                string sql = "select sm from sm_sysinfo where xm='Enabletrace'";
                try
                {
                    // The comparison is exact and case-sensitive, so only the stored text "On"
                    // enables tracing; "on" or "ON" gives false.
                    if (GlobalSqlHelper.ExcuteSQLScalar(sql).ToString() == "On")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }
    }
}
