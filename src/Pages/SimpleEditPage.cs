/*
 * Base page that shows rows of a LINQ to SQL entity type T in an ASPxGridView and handles the
 * grid's insert, update and delete. Each page instance creates one DataContext and loads up to
 * 100000 entities into a list, either through the subclass's SQL or from the whole table; that
 * list is the grid's data source. Row events first ask the subclass's abstract Before… hooks, then
 * copy the grid's field values onto entities by reflection, submit through the same context,
 * adjust the list and rebind. Page_Load wires the events and binds on every request, and sets up
 * summaries, the command column and popup editing only on the first load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.Linq;
using Frame.Global;
using Frame.Pages;
using Frame;
using DevExpress.Web.ASPxGridView;
using DevExpress.Data;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Frame.Pages
{
    /// <summary>
    /// 简单编辑页 提供常用的增删改功能 继承了 BasePage
    /// </summary>
    /// <typeparam name="T">由Linq自动生成的类型名</typeparam>
    public abstract class SimpleEditPage<T> : BasePage where T : class, new()
    {
        /// <summary>
        /// 查询语句 实际中应去除末尾的排序
        /// </summary>
        public abstract string SInputQuerySQLString
        {
            // A null or empty value makes SInputDataTableList load the whole table of T instead.
            get;
        }
        /// <summary>
        /// grid主键列名
        /// </summary>
        public abstract string SInputGridKeyColumn
        {
            // Must name a public property of T. Update and delete find the entity by comparing
            // this property's value as text.
            get;
        }

        /// <summary>
        /// 必须重载行更新前事件以继续更新动作
        /// 在该事件中可以进行一些判断与更新 方便的使用在该事件的e参数中的
        /// OldValeus、NewValeus获取需要的值
        /// </summary>
        /// <param name="e"></param>
        protected abstract bool gridView_BeforeRowUpdating(DevExpress.Web.Data.ASPxDataUpdatingEventArgs e);
        /// <summary>
        /// 必须重载行插入前事件以继续更新动作
        /// 在该事件中可以进行一些判断与更新 方便的使用在该事件的e参数中的
        /// NewValues获取需要的值
        /// </summary>
        /// <param name="e"></param>
         protected abstract bool gridView_BeforeRowInserting(DevExpress.Web.Data.ASPxDataInsertingEventArgs e);
         /// <summary>
         /// 必须重载行删除前事件以继续更新动作
         /// 在该事件中可以进行一些判断与更新 方便的使用在该事件的e参数中的
         /// Keys、Values获取需要的值
         /// </summary>
         /// <param name="e"></param>
         protected abstract bool gridView_BeforeRowDeleting(DevExpress.Web.Data.ASPxDataDeletingEventArgs e);

        /// <summary>
        /// 由框架自动提供的数据DataContext 该对象建立了对数据库的一个链接因此使用完成后务必
        /// 使用Dispose()方法进行及时的释放
        /// 由于该对象已经生成和初始化，使用者无需再主动的生成该对象
        /// </summary>
        public System.Data.Linq.DataContext SInputDataSession
        {
            get
            {
                return m_SInputDataSession;
            }
        }
        /// <summary>
        /// 数据表列 每个请求由SInputDataSession读取一次 因此其中的实体都由它跟踪
        /// </summary>
        public virtual List<T> SInputDataTableList
        {
            get
            {
                // Built once per page instance and cached in m_DataList, so later reads in the
                // same request reuse the same tracked entities; a new request builds the list
                // again.
                if (m_DataList == null)
                {
                    if (!string.IsNullOrEmpty(SInputQuerySQLString))//如果被重载了 使用重载的查询SQL来提供数据
                    {
                        // The query refers to the values of SInputSQLParams in order as {0}, {1}...
                        m_DataList = SInputDataSession.ExecuteQuery<T>(SInputQuerySQLString, (SInputSQLParams ?? new SqlParameter[0]).Select(p => p.Value).ToArray()).Take(100000).ToList<T>();
                    }
                    else//否则使用默认的查询来获得数据
                    {
                        // Take(100000) caps how many rows are loaded, and rows past the cap never
                        // reach the grid.
                        m_DataList = SInputDataSession.GetTable<T>().Take(100000).ToList<T>();
                    }
                }
                return m_DataList;
            }
        }
        /// <summary>
        /// 刷新数据
        /// </summary>
        public void Refresh()
        {
            // This overwrites the listed entities with current database values but does not add
            // rows inserted or remove rows deleted since the list was built.
            SInputDataSession.Refresh(RefreshMode.OverwriteCurrentValues, SInputDataTableList);
        }
        /// <summary>
        /// 输入界面网格命令列
        /// </summary>
        public GridViewCommandColumn SInputCommandColumn
        {
            get
            {
                // Looks up the name "inputcmdcol" given by AddCommadColumn, which runs only on the
                // first load. If the column is absent, the as-cast yields null.
                if (SInputIsAddCommandColumn)
                {
                    return gridView.Columns["inputcmdcol"] as GridViewCommandColumn;
                }
                else
                {
                    throw new Exception("没有添加Command列！");
                }
            }
        }
        /// <summary>
        /// Stays null until SInputDataTableList is first read.
        /// </summary>
        private List<T> m_DataList;
        /// <summary>
        /// Created when the page object is constructed, so each request has its own context.
        /// SubmitChanges in the row handlers depends on the list's entities being tracked by this
        /// same context.
        /// </summary>
        private DataContext m_SInputDataSession = Frame.Global.GlobalRunParms.GetDefaultDataContext();

        /// <summary>
        /// Pipe-separated column names read by AddFootInfo, which consumes these fields; after it
        /// runs, both read as empty.
        /// </summary>
        private string mGridSumColumn = "";
        private string mGridCountColumn = "";
        private bool mIsAddCommandColumn = true;

        private bool mIsPopupEditForm = false;
        /// <summary>
        /// Only the Value of each parameter is used, passed by position to ExecuteQuery; parameter
        /// names are ignored.
        /// </summary>
        private SqlParameter[] param;

        /// <summary>
        /// 输入界面网格求和列 格式如：“xm|sm|gz”以|分割
        /// </summary>
        public string SInputGridSumColumn
        {
            get
            {
                return mGridSumColumn;
            }
            set
            {
                mGridSumColumn = value;
            }
        }
        /// <summary>
        /// 输入界面网格统计列 格式如：“xm|sm|gz”以|分割
        /// </summary>
        public string SInputGridCountColunm
        {
            get
            {
                return mGridCountColumn;
            }
            set
            {
                mGridCountColumn = value;
            }
        }
        /// <summary>
        /// 输入界面网格是否使用命令列 该属性为了方便添加命令列 如果不使用命令列 自动在
        /// 网格上双击来进行 编辑 删除操作
        /// </summary>
        public bool SInputIsAddCommandColumn
        {
            get
            {
                return mIsAddCommandColumn;
            }
            set
            {
                mIsAddCommandColumn = value;
            }
        }
        /// <summary>
        /// 输入界面是否使用弹出窗口
        /// </summary>
        public bool SInputIsPopupEditForm
        {
            get
            {
                return mIsPopupEditForm;
            }
            set
            {
                mIsPopupEditForm = value;
            }
        }
        /// <summary>
        /// 输入界面查询时使用的参数
        /// </summary>
        public SqlParameter[] SInputSQLParams
        {
            get
            {
                return param;
            }
            set
            {
                param = value;
            }
        }
        /// <summary>
        /// 网格网格 包含默认添加的命令列
        /// </summary>
        public ASPxGridView gridView;
        /// <summary>
        /// 网格绑定前事件 在该事件中可以设置网格的属性
        /// </summary>
        protected virtual void SQuerySetGridBeforeBind() { }

        /// <summary>
        /// 页面加载 为网格绑定行事件与数据 首次进入时添加合计信息与命令列
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Handlers are attached on every request, because event subscriptions do not survive
            // between requests and the grid raises these events on postbacks.
            this.gridView.RowDeleting += new ASPxDataDeletingEventHandler(this.gridView_RowDeletingBase);
            this.gridView.RowInserting += new ASPxDataInsertingEventHandler(gridView_RowInsertingBase);
            this.gridView.RowUpdating += new ASPxDataUpdatingEventHandler(gridView_RowUpdatingBase);
            // Lets subclasses change grid settings before the first DataBind of the request.
            this.SQuerySetGridBeforeBind();
            this.gridView.DataSource = SInputDataTableList;
            this.gridView.DataBind();
            this.gridView.KeyFieldName = SInputGridKeyColumn;
            // The one-time setup runs only on the first load. AddFootInfo empties its source
            // strings, so a second run would add nothing.
            if (!IsPostBack)
            {
                this.AddFootInfo();
                if (mIsAddCommandColumn)
                {
                    this.AddCommadColumn();
                }
                if (SInputIsPopupEditForm)
                {
                    this.gridView.SettingsEditing.Mode = GridViewEditingMode.PopupEditForm;
                }
            }
        }

        /// <summary>
        /// 重查
        /// </summary>
        protected void SInputReQuery()
        {
            // Overwrites the tracked entities in the list with database values and rebinds. List
            // membership is left to the row handlers, which add or remove entities before calling
            // this.
            SInputDataSession.Refresh(RefreshMode.OverwriteCurrentValues, SInputDataTableList);
            gridView.DataSource = SInputDataTableList;
            gridView.DataBind();
            gridView.KeyFieldName = SInputGridKeyColumn;
        }
 
        #region 网格事件绑定
        /// <summary>
        /// 网格行更新前 自动重载该事件 并为 gridView.RowUpdating 绑定方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_RowUpdatingBase(object sender, DevExpress.Web.Data.ASPxDataUpdatingEventArgs e)
        {
            // A false from the subclass hook throws, so nothing is saved and the grid reports an
            // error.
            if (gridView_BeforeRowUpdating(e))
            {
                // Key values are compared as strings, so an int key 42 on the entity matches the
                // grid's old value "42".
                T s = SInputDataTableList.Find(o =>
                {
                    object o_va = o.GetType().GetProperty(SInputGridKeyColumn).GetValue(o, null);
                    return o_va.ToString() == e.OldValues[SInputGridKeyColumn].ToString();
                });
                IDictionaryEnumerator enumerators = e.NewValues.GetEnumerator();
                enumerators.Reset();
                while (enumerators.MoveNext())
                {
                    // Each NewValues key must name a public property of T. The value is assigned
                    // as given, so its runtime type has to fit the property's type.
                    PropertyInfo property = s.GetType().GetProperty(enumerators.Key.ToString());
                    property.SetValue(s, enumerators.Value, null);
                }
                try
                {
                    // The entity is tracked by SInputDataSession, so SubmitChanges writes the
                    // properties just set.
                    SInputDataSession.SubmitChanges();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // CancelEdit closes the edit form, and cancelling the event stops the grid from
                // applying its own update to the list data source after the save.
                gridView.CancelEdit();
                e.Cancel = true;
            }
            else
            {
                throw new Exception("更新失败！");
            }
            // Reached only after a successful save, because the hook-refused branch throws.
            SInputReQuery();
        }
        /// <summary>
        /// 网格行插入前 自动重载该事件 并为 gridView.RowInserting 绑定方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_RowInsertingBase(object sender, DevExpress.Web.Data.ASPxDataInsertingEventArgs e)
        {
            if (gridView_BeforeRowInserting(e))
            {
                // Cancelled up front so the grid does not try its own insert into the list data
                // source.
                e.Cancel = true;
                // The new() constraint lets the entity be built and then filled from the grid's
                // values.
                T s = new T();
                IDictionaryEnumerator enumerators = e.NewValues.GetEnumerator();
                while (enumerators.MoveNext())
                {
                    PropertyInfo property = s.GetType().GetProperty(enumerators.Key.ToString());
                    property.SetValue(s, enumerators.Value, null);
                }
                // The new entity is inserted through the table and, once saved, joins this
                // request's list so the requery shows it.
                SInputDataSession.GetTable<T>().InsertOnSubmit(s);
                try
                {
                    SInputDataSession.SubmitChanges();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // Added only after SubmitChanges, so a failed insert, which throws above, never
                // enters the list.
                SInputDataTableList.Add(s);
                SInputReQuery();
                gridView.CancelEdit();
                e.Cancel = true;
                SInputReQuery();
                gridView.CancelEdit();
            }
        }
        /// <summary>
        /// 网格行删除前 自动重载该事件 并为 gridView.RowDeleting 绑定方法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_RowDeletingBase(object sender, DevExpress.Web.Data.ASPxDataDeletingEventArgs e)
        {
            if (gridView_BeforeRowDeleting(e))
            {
                // Cancelled so the grid does not remove the row from its data source itself; the
                // list is updated below.
                e.Cancel = true;

                // Convert.ToString turns a null key value into an empty string instead of
                // throwing. Matching is by text, as in the update handler.
                T s = SInputDataTableList.Find(o => Convert.ToString(o.GetType().GetProperty(SInputGridKeyColumn).GetValue(o, null)) == Convert.ToString(e.Values[SInputGridKeyColumn]));
                // DeleteOnSubmit accepts s because it was loaded through this same context with
                // the list.
                SInputDataSession.GetTable<T>().DeleteOnSubmit(s);
                try
                {
                    SInputDataSession.SubmitChanges();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                // The deleted entity is no longer tracked, so it leaves the list before the requery.
                SInputDataTableList.Remove(s);
                SInputReQuery();
            }
        }
        #endregion       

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
            // The grid column is looked up by name and handed to GlobalFunctions to fill from the
            // query's TextField and ValueField.
            GlobalFunctions.InitComboBoxColumn(gridView.Columns[ColumnName], strsql,
                TextField, ValueField);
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
            GlobalFunctions.InitComboBoxColumn(gridView.Columns[ColumnName], TextArray,
                ValueArray);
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
            GlobalFunctions.InitComboBox(combobox, TextArray, ValueArray);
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
            GlobalFunctions.InitComboBox(combobox, strsql, TextField, ValueField);
        }
        /// <summary>
        /// 添加 命令列
        /// </summary>
        private void AddCommadColumn()
        {
            // The name "inputcmdcol" is the key that SInputCommandColumn uses to find this column.
            GridViewCommandColumn com = new GridViewCommandColumn();
            com.Name = "inputcmdcol";
            com.ClearFilterButton.Visible = true;
            com.ClearFilterButton.Text = "清除过滤信息";
            com.ShowSelectCheckbox = false;

            com.EditButton.Visible = true;
            com.EditButton.Text = "编辑";
            com.DeleteButton.Visible = true;
            com.DeleteButton.Text = "删除";
            com.NewButton.Visible = true;
            com.NewButton.Text = "新增";
            com.UpdateButton.Visible = true;
            com.UpdateButton.Text = "更新";
            com.CancelButton.Visible = true;
            com.CancelButton.Text = "取消";
            com.CellStyle.Wrap = DevExpress.Utils.DefaultBoolean.True;
            com.Caption = "操作";
            // Appended after any columns already on the grid, so it appears last.
            gridView.Columns.Add(com);
        }
        /// <summary>
        /// 为gridView 添加合计和统计信息 合计和统计列在配置示例中有
        /// </summary>
        private void AddFootInfo()
        {
            string temp = "";
            if (mGridSumColumn.Length > 0)
            {
                // mGridSumColumn is passed by ref, and the loop ends only when that field is
                // empty, so it is consumed. The value "xm|gz" is meant to yield Sum summaries for
                // xm and then gz.
                while (mGridSumColumn.Length > 0)
                {
                    temp = GlobalFunctions.f_GetToken(mGridSumColumn, "|", ref mGridSumColumn);
                    gridView.TotalSummary.Add(SummaryItemType.Sum, temp);
                }
            }
            if (mGridCountColumn.Length > 0)
            {
                // Same consuming loop for count summaries; each token becomes a Count item.
                while (mGridCountColumn.Length > 0)
                {
                    temp = GlobalFunctions.f_GetToken(mGridCountColumn, "|", ref mGridCountColumn);
                    gridView.TotalSummary.Add(SummaryItemType.Count, temp);
                }
            }
        }
    }
}
