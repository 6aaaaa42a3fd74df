/*
 * Pages that each show one fixed SQL query in a GridView: subclasses give the SQL text and their
 * action ID, and TablePage binds the result after BasePage's own load.
 */
using System;
using System.Web.UI.WebControls;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 列出一个查询结果的页面
    /// </summary>
    public abstract class TablePage : BasePage
    {
        protected GridView Rows;

        protected abstract string Sql { get; }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The query runs and rebinds on every request, postbacks included, with no parameters,
            // so Sql must be complete text.
            Rows.DataSource = GlobalSqlHelper.ExecuteSQLToDataTable(Sql);
            Rows.DataBind();
        }
    }

    /// <summary>
    /// 用户：仅管理员
    /// </summary>
    public class UsersPage : TablePage
    {
        protected override string ActionID
        {
            get { return "-1"; }
        }

        protected override string Sql
        {
            get { return "select name, typename, isadmin, actions from ex_users order by id"; }
        }
    }

    /// <summary>
    /// 系统设置：功能100
    /// </summary>
    public class SysinfoPage : TablePage
    {
        protected override string ActionID
        {
            get { return "100"; }
        }

        protected override string Sql
        {
            get { return "select xm, sm from sm_sysinfo order by xm"; }
        }
    }

    /// <summary>
    /// 操作日志：功能110
    /// </summary>
    public class LogPage : TablePage
    {
        protected override string ActionID
        {
            get { return "110"; }
        }

        protected override string Sql
        {
            // Only the 20 newest log entries, by descending logid.
            get { return "select top (20) logid, fsrq, czr, czrsf, czmk, czfs, sm from sm_log order by logid desc"; }
        }
    }
}
