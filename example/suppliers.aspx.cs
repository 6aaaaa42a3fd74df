/*
 * Supplier grid on SimpleEditPage<Supplier> whose query text depends on the query string. On save
 * it requires non-negative credit, and it deletes only inactive suppliers. The page implements
 * IDetailEditManPage itself, so on ?edit it can hand a supplier and its back URLs to
 * supplier_edit.aspx through RefrenceContext. It also lists the same loaded suppliers in a
 * Repeater.
 */
using System;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using DevExpress.Web.Data;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 供应商（SimpleEditPage）：默认只列出启用的；?mincredit=N 按信用额度查询；?all=1 读整张表。
    /// ?edit=编号 把该供应商交给编辑页
    /// </summary>
    public class SuppliersPage : SimpleEditPage<Supplier>, IDetailEditManPage<Supplier>
    {
        protected Repeater Details;

        public SuppliersPage()
        {
            SInputGridSumColumn = "credit";
        }

        public Supplier Model { get; set; }
        public string BackUrl { get; set; }
        public string ScriptBackUrl { get; set; }

        protected override string ActionID
        {
            get { return "104"; }
        }

        public override string SInputQuerySQLString
        {
            get
            {
                if (Request.QueryString["all"] != null)
                {
                    // ?all takes precedence over ?mincredit and gives empty query text.
                    return "";
                }
                return Request.QueryString["mincredit"] != null ? "select * from ex_suppliers where credit >= {0}" : "select * from ex_suppliers where active = 1";
            }
        }

        public override string SInputGridKeyColumn
        {
            get { return "id"; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Request.QueryString["mincredit"] != null)
            {
                // decimal.Parse throws on a non-numeric mincredit; without mincredit no parameters
                // are set here.
                SInputSQLParams = new[] { new SqlParameter("@credit", decimal.Parse(Request.QueryString["mincredit"])) };
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (Request.QueryString["edit"] != null)
            {
                int id = int.Parse(Request.QueryString["edit"]);
                // Find gives null when no loaded supplier has the id.
                Model = SInputDataTableList.Find(s => s.id == id);
                BackUrl = "suppliers.aspx";
                ScriptBackUrl = "suppliers.aspx";
                // Current builds the context from this page when the session has none; an older
                // one is replaced.
                if (RefrenceContext<Supplier>.Current.Model != Model)
                {
                    RefrenceContext<Supplier>.UpdateCurrent(this);
                }
                // Redirect ends the request, so the Repeater binding below runs only without
                // ?edit.
                Response.Redirect("supplier_edit.aspx");
            }
            Details.DataSource = SInputDataTableList;
            Details.DataBind();
        }

        protected override bool gridView_BeforeRowUpdating(ASPxDataUpdatingEventArgs e)
        {
            // Credit must be zero or more; an empty credit converts to 0 and passes.
            return Convert.ToDecimal(e.NewValues["credit"]) >= 0;
        }

        protected override bool gridView_BeforeRowInserting(ASPxDataInsertingEventArgs e)
        {
            return Convert.ToDecimal(e.NewValues["credit"]) >= 0;
        }

        protected override bool gridView_BeforeRowDeleting(ASPxDataDeletingEventArgs e)
        {
            // Only rows whose active value is false can be deleted.
            return !(bool)e.Values["active"];
        }
    }
}
