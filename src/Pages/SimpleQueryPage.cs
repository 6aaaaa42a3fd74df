/*
 * Base page for read-only grid queries. The subclass supplies SQL, a table name and a session key,
 * and the page keeps the result as a uDataSet in Session under that key. Page_Load chooses between
 * querying afresh and reusing the stored copy, centres combo-box columns, lets the subclass adjust
 * the grid, and binds the named table on every request. Other helpers fill combo boxes, hide grid
 * columns missing from a table, send the grid as an XLS, RTF or PDF download, and rerun the stored
 * query.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using Frame;
using Frame.Global;
using DevExpress.Web.ASPxGridView;
using System.IO;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;

namespace Frame.Pages
{
    /// <summary>
    /// 简单查询页
    /// </summary>
    public abstract class SimpleQueryPage : BasePage
    {
        /// <summary>
        /// 网格
        /// </summary>
        protected ASPxGridView gridView;

        /// <summary>
        /// Handed to uDataSet each time Page_Load builds a new query result.
        /// </summary>
        private SqlParameter[] _SQuerySQLParams;

        /// <summary>
        /// 网格获取
        /// </summary>
        public virtual ASPxGridView SQueryGridView
        {
            get { return gridView; }
        }

        /// <summary>
        /// 缓存中的SESSION名 由于自动添加且一般用不上所以定义为protected
        /// </summary>
        protected abstract string SQuerySessionName
        {
            // Each page needs its own key. Two pages using the same key share, and overwrite, one
            // stored result.
            get;
        }

        /// <summary> 
        /// 查询SQL 不要包含order by后缀
        /// </summary>
        protected abstract string SQuerySQLString
        {
            get;
        }
        /// <summary>
        ///查询且SQL便利 用于绑定到网格
        /// </summary>
        public abstract string SQueryTableName
        {
            // Also the name of the table in the stored DataSet that Page_Load binds to the grid.
            get;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SimpleQueryPage()
        {
            
        }

        /// <summary>
        /// 本页面查询所需要的参数
        /// </summary>
        public SqlParameter[] SQuerySQLParams
        {
            get
            {
                return _SQuerySQLParams;
            }
            set
            {
                _SQuerySQLParams = value;
            }
        }

        /// <summary>
        /// 从DATASET中获得查询结果
        /// </summary>
        public Frame.Global.uDataSet SQueryDateSet
        {
            get
            {
                // A missing entry throws rather than returning null, so reading this before
                // Page_Load has stored a result fails.
                if (Session[SQuerySessionName] != null)
                {
                    return Session[SQuerySessionName] as Frame.Global.uDataSet;
                }
                throw new Exception("尚未对SQueryDateSet进行赋值");
            }
            set
            {
                // Assigning null stores null under the key, which makes the next read throw.
                Session[SQuerySessionName] = value;
            }
        }


        private bool m_IsUseCacheSession;
        /// <summary>
        /// 是否使用缓存中的数据 仅仅面向SQueryDateSet
        /// 具体含义是：如果设置为真 则查询结果缓存在后台缓存中，除非强制重查否
        /// 则一直保持数据不变 默认为假 每次页面刷新会立即执行一次查询
        /// </summary>
        public bool IsUseCacheSession
        {
            get
            {
                return m_IsUseCacheSession;
            }
            set
            {
                m_IsUseCacheSession = value;
            }
        }

        /// <summary>
        /// 页面加载事件 设置网格中组合框列居中 如果ISUSECACHESESSION为真则执行首次绑定
        /// 为假则每次首次加载都执行重查
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            if (IsUseCacheSession)
            {
                // In cache mode, only a first load with nothing stored runs the query; later loads
                // and postbacks keep the stored rows until SQueryGridViewReQuery.
                if (IsPostBack == false && Session[SQuerySessionName] == null)
                {
                    SQueryDateSet = new Frame.Global.uDataSet(SQuerySQLString, SQueryTableName, SQuerySQLParams);
                }
                else
                {
                    // This branch assigns the session value back to itself; if the entry was
                    // cleared, for instance with an expired session, the query runs again.
                    SQueryDateSet = Session[SQuerySessionName] as Frame.Global.uDataSet ?? new Frame.Global.uDataSet(SQuerySQLString, SQueryTableName, SQuerySQLParams);
                }
            }
            else
            {
                // Without cache mode, every first load queries again, and postbacks reuse the
                // session copy so that grid callbacks work on the same rows, or query again when the
                // session has none.
                if (IsPostBack == false)
                {
                    SQueryDateSet = new Frame.Global.uDataSet(SQuerySQLString, SQueryTableName, SQuerySQLParams);
                }
                else
                {
                    SQueryDateSet = Session[SQuerySessionName] as Frame.Global.uDataSet ?? new Frame.Global.uDataSet(SQuerySQLString, SQueryTableName, SQuerySQLParams);
                }

            }
            //居中ComboBox列中的文字
            foreach (GridViewColumn v in gridView.Columns)
            {
                // Checked by runtime type, so only combo-box data columns are centred.
                if (v is GridViewDataComboBoxColumn)
                {
                    v.CellStyle.HorizontalAlign = System.Web.UI.WebControls.HorizontalAlign.Center;
                }
            }
            SQuerySetGridBeforeBind();
            // DataTableCollection returns null for a name it does not contain, so an
            // SQueryTableName that differs from the stored table binds null.
            SQueryGridView.DataSource = SQueryDateSet.Tables[SQueryTableName];
            SQueryGridView.DataBind();
            
        }

        /// <summary>
        /// 绑定数据源前执行 你可以设置grid中的一怠属性 如列的属性等
        /// </summary>
        protected virtual void SQuerySetGridBeforeBind() { }

        /// <summary>
        /// 保留grid中与指定表【对应】的列 其他列清空这个方法会清掉所有未绑定列
        /// 所以针对使用了未绑定列的 项目不可使用这种方法清空清空未绑定列
        /// </summary>
        /// <param name="gGridView">要处理的GridView</param>
        /// <param name="dt">指定的表</param>
        protected void SQueryTrimGridColumns(ASPxGridView gGridView, DataTable dt)
        {
            // Collects the table's column names first, then each non-command grid column is shown
            // only if its FieldName matches one of them exactly, with case counting.
            string[] arr = new string[dt.Columns.Count];
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                arr[i] = dt.Columns[i].ColumnName;
            }
            foreach (GridViewColumn o in gGridView.Columns)
            {
                if (!(o is GridViewCommandColumn))
                {
                    try
                    {
                        // A column that is neither a command column nor a data column makes the
                        // cast yield null; the resulting error is replaced by a generic exception.
                        o.Visible = IsStringINArray((o as GridViewDataColumn).FieldName, arr);
                    }
                    catch
                    {
                        throw new Exception("网格绑定未知错误！请联系管理员");
                    }
                }
            }
        }
        /// <summary>
        /// 填充组合框列
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="strsql"></param>
        /// <param name="TextField"></param>
        /// <param name="ValueField"></param>
        protected void SQueryPolutateComboBoxColumn(string ColumnName, string strsql,
            string TextField, string ValueField)
        {
            // The column must be a GridViewDataComboBoxColumn. Items are appended, so filling the
            // same column twice duplicates them.
            GridViewDataComboBoxColumn gc = gridView.Columns[ColumnName] as GridViewDataComboBoxColumn;
            DataTable dt = GlobalSqlHelper.ExecuteSQLToDataTable(strsql);
            foreach (DataRow dr in dt.Rows)
            {
                gc.PropertiesComboBox.Items.Add(new ListEditItem(dr[TextField].ToString(), dr[ValueField].ToString()));
            }
        }
        /// <summary>
        /// 填充组合框列
        /// </summary>
        /// <param name="ColumnName"></param>
        /// <param name="TextArray"></param>
        /// <param name="ValueArray"></param>
        protected void SQueryPolutateComboBoxColumn(string ColumnName, string[] TextArray,
            string[] ValueArray)
        {
            GridViewDataComboBoxColumn gc = gridView.Columns[ColumnName] as GridViewDataComboBoxColumn;
            // Items pair by index, so ValueArray needs at least as many entries as TextArray.
            for (int i = 0; i < TextArray.Length; i++)
            {
                gc.PropertiesComboBox.Items.Add(new ListEditItem(TextArray[i], ValueArray[i]));
            }
        }

        /// <summary>
        /// Exact, case-sensitive linear search; it returns false for an empty array.
        /// </summary>
        private bool IsStringINArray(string str, string[] strAry)
        {
            for (int i = 0; i < strAry.Length; i++)
            {
                if (str == strAry[i]) { return true; }
            }
            return false;
        }

        /// <summary>
        /// 网格导出
        /// </summary>
        /// <param name="saveAs"></param>
        /// <param name="agvExporter"></param>
        /// <param name="sType"></param>
        /// <param name="sFileName"></param>
        protected void SQueryGridViewExport(bool saveAs, DevExpress.Web.ASPxGridView.Export.ASPxGridViewExporter agvExporter,
            string sType, string sFileName)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                string contentType = "";
                string fileName = "";
                // sType selects the format by MIME type. Any other value writes nothing, so the
                // response carries an empty body with an empty Content-Type and file name.
                switch (sType)
                {
                    case "application/ms-excel":

                        contentType = sType;
                        fileName = sFileName + ".xls";
                        agvExporter.WriteXls(stream);
                        break;
                    case "text/enriched":
                        contentType = sType;
                        fileName = sFileName + ".rtf";
                        agvExporter.WriteRtf(stream);
                        break;
                    case "application/pdf":
                        contentType = sType;
                        fileName = sFileName + ".pdf";
                        agvExporter.WritePdf(stream);
                        break;
                }
                byte[] bytes = stream.ToArray();

                // true sets "attachment", so the browser offers a download; false sets "inline",
                // asking it to display the file.
                string headerValue = (saveAs) ? "attachment" : "inline";

                Response.Clear();
                Response.Buffer = false;
                Response.AppendHeader("Content-Type", contentType);
                Response.AppendHeader("Content-Transfer-Encoding", "binary");
                Response.AppendHeader("Content-Disposition",
                    headerValue + "; filename=" + fileName);
                Response.BinaryWrite(bytes);
                // Response.End finishes the request here, so no later page processing runs after
                // the file is sent.
                Response.End();
            }
        }
        /// <summary>
        /// 网格重查
        /// </summary>
        protected void SQueryGridViewReQuery()
        {
            // Retrieve is called on the session's uDataSet, then its table is rebound. An empty
            // SQueryTableName falls back to the first table.
            SQueryDateSet.Retrieve();
            if (!string.IsNullOrEmpty(SQueryTableName))
            {
                SQueryGridView.DataSource = SQueryDateSet.Tables[SQueryTableName];
            }
            else
            {
                SQueryGridView.DataSource = SQueryDateSet.Tables[0];
            }
            SQueryGridView.DataBind();
        }
        /// <summary>
        /// 由字符串数组填充一个组合框
        /// </summary>
        /// <param name="combobox">要填充的组合框</param>
        /// <param name="TextArray">Item显示的字符串数组</param>
        /// <param name="ValueArray">每一个Item对应的值</param>
        protected void SQueryPolutateComboBox(ASPxComboBox combobox, string[] TextArray,
            string[] ValueArray)
        {
            // Items pair by index and are appended to any items already in the box.
            for (int i = 0; i < TextArray.Length; i++)
            {
                combobox.Items.Add(new ListEditItem(TextArray[i], ValueArray[i]));
            }
        }
        /// <summary>
        /// 使用查询的结果填充一个组合框
        /// </summary>
        /// <param name="combobox">要填充的组合框</param>
        /// <param name="strsql">查询的SQL语句</param>
        /// <param name="TextField">查询后SQL要返回的字段，该字段作为组合框中Item显示的值</param>
        /// <param name="ValueField">查询后SQL要返回的字段，该字段作为组合框中每一个Item对应的值</param>
        protected void SQueryPolutateComboBox(ASPxComboBox combobox, string strsql, string TextField,
            string ValueField)
        {
            // Runs strsql through GlobalSqlHelper and adds one item per row, using the text of the
            // TextField and ValueField columns.
            DataTable dt = GlobalSqlHelper.ExecuteSQLToDataTable(strsql);
            foreach (DataRow dr in dt.Rows)
            {
                combobox.Items.Add(new ListEditItem(dr[TextField].ToString(), dr[ValueField].ToString()));
            }
        }
    }
}
