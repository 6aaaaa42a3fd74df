/*
 * Edit page for a supplier handed over in the session's RefrenceContext. OnPreInit loads the
 * context or redirects to the list, and the interface properties read from it. A submit clears the
 * context and returns to its script back URL.
 */
using System;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 编辑供应商页面交来的供应商：记录与返回地址取自会话中的RefrenceContext；保存后清除它并返回
    /// </summary>
    public class SupplierEditPage : DetailEditPage<Supplier>, IDetailEditManPage<Supplier>
    {
        private RefrenceContext<Supplier> mContext;

        protected override string ActionID
        {
            get { return "105"; }
        }

        Supplier IDetailEditManPage<Supplier>.Model
        {
            get { return mContext == null ? null : mContext.Model; }
            // The setters ignore values; the context is the only source.
            set { }
        }

        string IDetailEditManPage<Supplier>.BackUrl
        {
            // Unlike Model, assumes the context was found in OnPreInit.
            get { return mContext.BackUrl; }
            set { }
        }

        string IDetailEditManPage<Supplier>.ScriptBackUrl
        {
            get { return mContext.ScriptBackUrl; }
            set { }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            mContext = RefrenceContext<Supplier>.Current;
            if (mContext == null)
            {
                Response.Redirect("suppliers.aspx");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SubmitBtn.Click += delegate
            {
                // mContext keeps its own reference, so ScriptBackUrl is still readable after the
                // session copy is cleared.
                RefrenceContext<Supplier>.Clear();
                GlobalFunctions.AlertToUrl("保存成功！", mContext.ScriptBackUrl);
            };
        }
    }
}
