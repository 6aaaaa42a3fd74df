/*
 * At application start, hooks combo box column loading so that each loaded column's field name and
 * a semicolon are appended to the current request's Items["comboColumns"]; a missing entry counts
 * as empty.
 */
using System;
using System.Web;
using Frame.Global;

namespace Example
{
    /// <summary>
    /// 应用程序：网格的组合框列加载时记下列名，页面显示出来
    /// </summary>
    public class Global : HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {
            GlobalFunctions.OnGlobalComboxColumnLoad += delegate(GlobalFunctions.GlobalComboxColumnEventArgs args)
            {
                HttpContext.Current.Items["comboColumns"] += args.Column.FieldName + ";";
            };
        }
    }
}
