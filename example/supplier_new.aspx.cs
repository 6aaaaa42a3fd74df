/*
 * New-supplier page; after a submit it shows an alert and sends the browser to
 * suppliers.aspx?all=1, so the new supplier is listed even if inactive.
 */
using System;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 新供应商：没有页面交来记录，保存为新记录
    /// </summary>
    public class SupplierNewPage : DetailEditPage<Supplier>
    {
        protected override string ActionID
        {
            get { return "106"; }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SubmitBtn.Click += delegate
            {
                GlobalFunctions.AlertToUrl("新增成功！", "suppliers.aspx?all=1");
            };
        }
    }
}
