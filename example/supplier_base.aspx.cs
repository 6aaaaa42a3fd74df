/*
 * Supplier list on FliterBIEditBasePage that filters to active suppliers unless ?all is given, and
 * shows the combo column names gathered during the request.
 */
using System;
using System.Web;
using DevExpress.Web.ASPxEditors;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 供应商基础信息（FliterBIEditBasePage）：只列出启用的；?all=1 列出全部
    /// </summary>
    public class SupplierBasePage : FliterBIEditBasePage<Supplier>
    {
        protected ASPxLabel ComboColumns;

        protected override string ActionID
        {
            get { return "109"; }
        }

        protected override Func<Supplier, bool> FliterExpression
        {
            get
            {
                if (Request.QueryString["all"] != null)
                {
                    // Any all value, even an empty one, gives a null expression instead of the
                    // active filter.
                    return null;
                }
                return s => s.active;
            }
        }

        protected override void OnPreRenderComplete(EventArgs e)
        {
            base.OnPreRenderComplete(e);
            // Read once the whole PreRender stage has finished.
            ComboColumns.Text = Convert.ToString(HttpContext.Current.Items["comboColumns"]);
        }
    }
}
