/*
 * Goods query page on SimpleQueryPage. OnInit sets caching and the @minqty parameter from the
 * query string. The grid is set up, and its kind and active columns and filter boxes are filled,
 * on the first request. Page_Load exports the results when ?export names a known format, and the
 * combo column names gathered for this request are shown before render.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView.Export;
using Frame.Global;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 商品查询：?minqty=数量下限，?cache=1 使用缓存，?export=格式 导出
    /// </summary>
    public class QueryPage : SimpleQueryPage
    {
        protected ASPxComboBox KindBox;
        protected ASPxComboBox ActiveBox;
        protected ASPxLabel ComboColumns;
        protected ASPxGridViewExporter Exporter;

        protected override string ActionID
        {
            get { return "101"; }
        }

        protected override string SQuerySessionName
        {
            get { return "ex_query_goods"; }
        }

        protected override string SQuerySQLString
        {
            get { return "select id, name, kind, price, qty, active from ex_goods where qty >= @minqty"; }
        }

        public override string SQueryTableName
        {
            get { return "ex_goods"; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Any cache value, even 0, turns caching on; only its absence turns it off.
            IsUseCacheSession = Request.QueryString["cache"] != null;
            // A missing minqty gives 0, so all goods with non-negative qty are listed; a
            // non-numeric value throws FormatException.
            SQuerySQLParams = new[] { new SqlParameter("@minqty", int.Parse(Request.QueryString["minqty"] ?? "0")) };
        }

        protected override void SQuerySetGridBeforeBind()
        {
            if (!IsPostBack)
            {
                GlobalFunctions.SetGridView(gridView, false);
                SQueryPolutateComboBoxColumn("kind", "select id, name from ex_kinds", "name", "id");
                // Texts and values pair up by position: "False" shows as 停用 and "True" as 启用.
                SQueryPolutateComboBoxColumn("active", new[] { "停用", "启用" }, new[] { "False", "True" });
                SQueryPolutateComboBox(KindBox, "select id, name from ex_kinds", "name", "id");
                SQueryPolutateComboBox(ActiveBox, new[] { "停用", "启用" }, new[] { "False", "True" });
            }
            // Unlike the fills above, these run on every bind, postbacks included; the trimming
            // uses the ex_goods table of the loaded data set.
            GlobalFunctions.AddGridViewEvent(gridView);
            SQueryTrimGridColumns(gridView, SQueryDateSet.Tables[SQueryTableName]);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Any other or missing export value leaves the page to render normally.
            switch (Request.QueryString["export"])
            {
                case "xls":
                    SQueryGridViewExport(true, Exporter, "application/ms-excel", "goods");
                    break;
                case "rtf":
                    SQueryGridViewExport(true, Exporter, "text/enriched", "goods");
                    break;
                case "pdf":
                    SQueryGridViewExport(true, Exporter, "application/pdf", "goods");
                    break;
                case "global-xls":
                    GlobalFunctions.GridViewExport(true, this, Exporter, ExportType.Excel, "goods");
                    break;
                case "global-rtf":
                    GlobalFunctions.GridViewExport(true, this, Exporter, ExportType.Rtf, "goods");
                    break;
                case "global-pdf":
                    // Only the global PDF export passes false as the first argument.
                    GlobalFunctions.GridViewExport(false, this, Exporter, ExportType.Pdf, "goods");
                    break;
                case "ds-xls":
                    SQueryDateSet.ExportToExcel(this, "goods.xls");
                    break;
                case "ds-xml":
                    SQueryDateSet.ExportToXml(this, "goods.xml");
                    break;
                case "page-1":
                case "page-2":
                    // Substring(5) drops "page-", so page-2 passes "2".
                    CreateExcel(SQueryDateSet, Request.QueryString["export"].Substring(5), "goods.xls");
                    break;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Read in PreRender after the base has run, so it shows names added by combo column
            // loads earlier in this request; no entry gives an empty string.
            ComboColumns.Text = Convert.ToString(HttpContext.Current.Items["comboColumns"]);
        }

        protected void ReQueryButton_Click(object sender, EventArgs e)
        {
            SQueryGridViewReQuery();
        }

        protected void AlertButton_Click(object sender, EventArgs e)
        {
            // Counts the rows of the first table in the loaded data set.
            GlobalFunctions.Alert("共" + SQueryDateSet.Tables[0].Rows.Count + "种商品");
        }

        protected void AlertToUrlButton_Click(object sender, EventArgs e)
        {
            GlobalFunctions.AlertToUrl("返回主页", "main.aspx");
        }
    }
}
