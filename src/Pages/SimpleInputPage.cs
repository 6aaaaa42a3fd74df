/*
 * Base page for editing one database table in an ASPxGridView. On a first request Page_Load builds
 * a uDataSet from SInputQuerySQLString; on postbacks and callbacks it reuses the one kept in
 * Session under SInputSessionName. It then sets the key column and binds the grid. The grid's row
 * update, insert and delete events first ask the subclass's Before hooks. They then apply the
 * change to the data set's first table, write it back through uDataSet.Update with
 * SInputUpdateQuerySqlString, and re-query. Inserts can take the next key from a counter table
 * inside one transaction.
 */
using System;
using System.Linq;
using Frame.Global;
using DevExpress.Web.ASPxGridView;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Utils;
using System.Collections;
using DevExpress.Web.ASPxEditors;
using System.Data.SqlClient;
using System.Data;
using DevExpress.Web.Data;
using DevExpress.Data;

namespace Frame.Pages
{
    /// <summary>
    /// 通用录入界面
    /// </summary>
    public abstract class SimpleInputPage : BasePage
    {
        //更新SQL
        private string mUpdateQuerySqlString = "";
        //sum列
        private string mGridSumColumn = "";
        //count列
        private string mGridCountColumn = "";
        //报表名
        private string mQueryReportName = "";
        //是否增加操作列
        private bool mIsAddCommandColumn = true;
        //自动添加列
        private string mAutoIncrementColumn = "";
        //设置dataset 并赋页面
        private uDataSet mQueryDs;
        //表主键的名字
        private string mTableMaxIdColumnName = "id";
        //是否弹出编辑窗口
        private bool mIsPopupEditForm = false;
        //对象的参数
        private SqlParameter[] param;
        /// <summary>
        /// 录入表格控件
        /// </summary>
        public ASPxGridView gridView;
        /// <summary>
        /// 输入表名
        /// </summary>
        public abstract string SInputTableName{ get;}
        /// <summary>
        /// 查询SQL
        /// </summary>
        public abstract string SInputQuerySQLString { get;}
        /// <summary>
        /// 控件行主键
        /// </summary>
        public abstract string SInputGridKeyColumn { get;}
        /// <summary>
        /// Session Name
        /// </summary>
        public abstract string SInputSessionName { get;}
        /// <summary>
        /// 主键表名
        /// </summary>
        public abstract string mMaxIDTableName { get;}
        /// <summary>
        /// 主键项目名
        /// </summary>
        public abstract string mMaxIDItemName { get;}
        /// <summary>
        /// 主键是否整型
        /// </summary>
        public abstract bool mIsID { get;}
        /// <summary>
        /// Shares the data set loaded in Page_Load. It is null until Page_Load has run, and stays
        /// null when no query text is given.
        /// </summary>
        protected uDataSet SInputuDataSet
        {
            get { return this.mQueryDs; }
        }
        /// <summary>
        /// 行更新前事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected abstract Boolean gridView_BeforeRowUpdating(ASPxDataUpdatingEventArgs e);
        /// <summary>
        /// 行新增前事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected abstract Boolean gridView_BeforeRowInserting(ASPxDataInsertingEventArgs e);
        /// <summary>
        /// 行删除前事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        protected abstract Boolean gridView_BeforeRowDeleting(ASPxDataDeletingEventArgs e);
        /// <summary>
        /// 重新赋dataset
        /// </summary>
        /// <param name="pDs"></param>
        public void Refresh(uDataSet pDs)
        {
            // Stores the data set for the next request; Page_Load reads it back on postbacks and
            // callbacks.
            this.Session[this.SInputSessionName] = pDs;
        }
        public GridViewCommandColumn SInputCommandColumn
        {
            get
            {
                if (SInputIsAddCommandColumn)
                {
                    // Found by the name that AddCommadColumn gives the column. The as cast returns
                    // null if no such column is in the grid, while a false
                    // SInputIsAddCommandColumn throws instead.
                    return this.gridView.Columns["inputcmdcol"] as GridViewCommandColumn;
                }
                else
                    throw new Exception("没有添加Command列！");
            }
        }
        /// <summary>
        /// 更新SQL
        /// </summary>
        public string SInputUpdateQuerySqlString
        {
            get
            {
                // An empty value means the whole input table, for example "select * from T" when
                // SInputTableName is T.
                if (mUpdateQuerySqlString.Length > 0)
                    return mUpdateQuerySqlString;
                else
                    return "select * from " + SInputTableName;
            }
            set
            {
                mUpdateQuerySqlString = value;
            }
        }
        /// <summary>
        /// 控件Sum列
        /// </summary>
        public string SInputGridSumColumn
        {
            get { return mGridSumColumn; }
            set { mGridSumColumn = value; }
        }
        /// <summary>
        /// 控件count列
        /// </summary>
        public string SInputGridCountColunm
        {
            get { return mGridCountColumn; }
            set { mGridCountColumn = value; }
        }
        /// <summary>
        /// 报表名
        /// </summary>
        public string SInputQueryReportName
        {
            get { return mQueryReportName; }
            set { mQueryReportName = value; }
        }
        /// <summary>
        /// 是否添加数据操作列
        /// </summary>
        public bool SInputIsAddCommandColumn
        {
            get { return mIsAddCommandColumn; }
            set { mIsAddCommandColumn = value; }
        }
        /// <summary>
        /// 是否弹出编辑窗口
        /// </summary>
        public bool SInputIsPopupEditForm
        {
            get { return mIsPopupEditForm; }
            set { mIsPopupEditForm = value; }
        }
        /// <summary>
        /// 自动添加列
        /// </summary>
        public string SInputIncrementColumn
        {
            get { return mAutoIncrementColumn; }
            set { mAutoIncrementColumn = value; }
        }
        /// <summary>
        /// 表主键名
        /// </summary>
        public string STableMaxIdColumnName
        {
            get { return mTableMaxIdColumnName; }
            set { mTableMaxIdColumnName = value; }
        }
        /// <summary>
        /// SQL参数
        /// </summary>
        public SqlParameter[] SInputSQLParams
        {

            get
            {
                return this.param;
            }
            set
            {
                // Pushes the parameters into an existing data set so its next Retrieve uses them.
                // For the first query they must be set before Page_Load, which reads this
                // property.
                if (mQueryDs != null)
                {
                    mQueryDs.SqlParams = value;
                }
                param = value;
            }
        }
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Handlers are attached on every request because each request builds a new page
            // instance.
            this.gridView.CellEditorInitialize += new ASPxGridViewEditorEventHandler(gridView_CellEditorInitializeBase);
            this.gridView.RowDeleting += new ASPxDataDeletingEventHandler(this.gridView_RowDeletingBase);
            this.gridView.RowInserting += new ASPxDataInsertingEventHandler(gridView_RowInsertingBase);
            this.gridView.RowUpdating += new ASPxDataUpdatingEventHandler(gridView_RowUpdatingBase);
            // The grid asks for confirmation before a delete reaches RowDeleting.
            this.gridView.SettingsBehavior.ConfirmDelete = true;
            try
            {
                if (this.SInputUpdateQuerySqlString.Length == 0)
                {
                    this.SInputUpdateQuerySqlString = "select * from " + this.SInputTableName;
                }
                foreach (GridViewColumn gcolumn in gridView.Columns)
                {
                    if (gcolumn is GridViewDataComboBoxColumn)
                    {
                        gcolumn.CellStyle.HorizontalAlign = HorizontalAlign.Center;
                    }
                }
                if (this.SInputQuerySQLString.Length != 0)
                {
                    // A new query runs on a first GET or when the session slot is empty. Otherwise
                    // the stored data set is reused, so its rows and row states carry over between
                    // postbacks.
                    if (Session[this.SInputSessionName] == null || (!this.IsPostBack && !this.IsCallback))
                    {

                        // The constructor receives the table name, so it also becomes the data
                        // set's main table for Retrieve and Update.
                        mQueryDs = new uDataSet(this.SInputQuerySQLString, this.SInputTableName, this.SInputSQLParams);

                        Session[this.SInputSessionName] = mQueryDs;
                    }
                    else
                    {
                        mQueryDs = (uDataSet)Session[this.SInputSessionName];
                    }
                    //设置PRimarykey
                    DataColumn[] thecloumn = new DataColumn[1];
                    // Rows.Find in the update and delete handlers needs a primary key. It is set
                    // again on every load, including for a data set taken from the session.
                    thecloumn[0] = mQueryDs.Tables[0].Columns[this.SInputGridKeyColumn];
                    mQueryDs.Tables[0].PrimaryKey = thecloumn;
                    mQueryDs.Tables[0].TableName = this.SInputTableName;

                    //设置自动增加列
                    if (this.SInputIncrementColumn.Length > 0)
                    {
                        // AutoIncrement only numbers new rows in memory; it does not read the
                        // database.
                        mQueryDs.Tables[0].Columns[this.SInputIncrementColumn].AutoIncrement = true;
                    }
                    // Subclasses adjust the grid here, after the data is loaded and before it is
                    // bound.
                    this.SQuerySetGridBeforeBind();

                    this.gridView.DataSource = mQueryDs;
                    this.gridView.DataBind();
                    // The grid's key must name the table's primary key column so that e.Keys holds
                    // values Find can look up.
                    this.gridView.KeyFieldName = this.SInputGridKeyColumn;
                    //添加计算列信息
                    //如果为第一次进入页面

                    if (!IsPostBack)
                    {
                        // Summaries, the command column and the popup editing mode are added on
                        // the first request only.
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
                else//当外部不做查询时，不显示表格
                {
                    // With no query text nothing is loaded and the grid is hidden, so mQueryDs
                    // stays null.
                    this.gridView.Visible = false;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        /// <summary>
        /// 查询表信息后，控件绑定前事件
        /// </summary>
        protected virtual void SQuerySetGridBeforeBind()
        {
            //do nothing
        }
        /// <summary>
        /// 更新后查询
        /// </summary>
        protected void SInputUpdateReQuery()
        {
            //更新Datatable
            this.mQueryDs.Update(this.SInputUpdateQuerySqlString);
            //重新查询
            this.SInputReQuery();
        }
        /// <summary>
        /// 重新查询
        /// </summary>
        protected void SInputReQuery()
        {
            //重新查询数据集
            mQueryDs.Retrieve();
            //赋值给session
            if (mQueryDs.Tables[0].Rows.Count > 0)
            {
                // The session slot is refreshed only when the re-query returns rows.
                Session[SInputSessionName] = mQueryDs;
            }
            //设置PRimarykey
            DataColumn[] thecloumn = new DataColumn[1];
            // Retrieve replaces the table with a new one, so the key and auto-increment settings
            // are applied again before rebinding.
            thecloumn[0] = mQueryDs.Tables[0].Columns[this.SInputGridKeyColumn];
            mQueryDs.Tables[0].PrimaryKey = thecloumn;
            mQueryDs.Tables[0].TableName = this.SInputTableName;

            //设置自动增加列
            if (this.SInputIncrementColumn.Length > 0)
                mQueryDs.Tables[0].Columns[this.SInputIncrementColumn].AutoIncrement = true;
            //工作台表格绑定
            this.gridView.DataSource = mQueryDs;
            this.gridView.DataBind();
            this.gridView.KeyFieldName = SInputGridKeyColumn;


        }
        /// <summary>
        /// 控件的Update事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_RowUpdatingBase(object sender, ASPxDataUpdatingEventArgs e)
        {
            //更新前的事件
            if (this.gridView_BeforeRowUpdating(e))
            {
                // The first key value locates the row. Each posted field is written into the
                // column of the same name, so a field without a matching column throws.
                DataTable mainDt = this.mQueryDs.Tables[0];
                DataRow mainDr = mainDt.Rows.Find(e.Keys[0]);
                IDictionaryEnumerator myEnumerator = e.NewValues.GetEnumerator();
                myEnumerator.Reset();
                while (myEnumerator.MoveNext())
                    mainDr[myEnumerator.Key.ToString()] = myEnumerator.Value;
                //更新Datatable
                try
                {
                    this.mQueryDs.Update(this.SInputUpdateQuerySqlString);
                }
                catch (Exception err)
                {
                    // RejectChanges undoes the in-memory edit so the session copy drops it before
                    // the error is rethrown.
                    this.mQueryDs.RejectChanges();
                    throw err;
                }
                // The write is already done here, so the edit is closed and e.Cancel stops the
                // grid from handling the update itself. The re-query then shows the saved data.
                this.gridView.CancelEdit();
                e.Cancel = true;
                this.SInputReQuery();
            }
            else//更新前检验失败
            {
                // A refused update discards pending changes and reports "更新失败！" (update failed) as
                // an exception.
                this.mQueryDs.RejectChanges();
                throw new Exception("更新失败！");
            }
        }
        /// <summary>
        /// 控件的Insert事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_RowInsertingBase(object sender, ASPxDataInsertingEventArgs e)
        {
            //新增前事件
            if (this.gridView_BeforeRowInserting(e))
            {
                DataTable mainDt = mQueryDs.Tables[0];
                // The new row is filled from the posted values but is only added to the table on
                // the path chosen below.
                DataRow mainDr = mainDt.NewRow();
                IDictionaryEnumerator myEnumerator = e.NewValues.GetEnumerator();
                myEnumerator.Reset();
                while (myEnumerator.MoveNext())
                    mainDr[myEnumerator.Key.ToString()] = myEnumerator.Value;

                // _uca supplies the connection and transaction that both writes below share, and
                // its Commit and Rollback end them.
                uSQLCA _uca = new uSQLCA();

                if (this.mIsID)//用序号时更新主键表
                {
                    try
                    {
                        // The counter row is looked up by its xm column, with single quotes
                        // doubled inside the literal.
                        string sqlsel = "select * from " + mMaxIDTableName + " where xm = '" +
                                        (mMaxIDItemName ?? "").Replace("'", "''") + "'";

                        uDataSet newuds = new uDataSet(sqlsel);
                        if (newuds.Tables[0].Rows.Count > 0)
                        {
                            DataRow theMaxIdRow = newuds.Tables[0].Rows[0];
                            // Field<int> reads maxid as an int. For example, a stored 41 gives the
                            // new row the key 42 in STableMaxIdColumnName, and 42 is written back
                            // to the counter row.
                            int maxId = theMaxIdRow.Field<int>("maxid") + 1;

                            theMaxIdRow.SetField<int>("maxid", maxId);

                            mainDr[this.STableMaxIdColumnName] = maxId;
                            // The row is added before the writes so that mQueryDs.Update sends it
                            // as an insert.
                            mainDt.Rows.Add(mainDr);

                            // The counter and the new row are written on the same connection and
                            // transaction so both commit or both roll back.
                            // A failed write goes to the catch below, which rolls both back.
                            if (newuds.Update(_uca.SqlConn, _uca.SqlTran) == 0)
                            {
                                if (this.mQueryDs.Update(this.SInputUpdateQuerySqlString, _uca.SqlConn, _uca.SqlTran) == 0)
                                {
                                    _uca.Commit();
                                }
                                else
                                {
                                    throw new Exception("新增失败！");
                                }
                            }
                            else
                            {
                                throw new Exception("新增失败！");
                            }
                        }
                        else
                        {
                            // A missing counter row also fails the insert, and the catch rolls it
                            // back.
                            throw new Exception("新增失败！");
                        }
                    }
                    catch (Exception err)
                    {
                        // Any exception undoes the transaction and drops the unsaved row before it
                        // is rethrown.
                        _uca.Rollback();
                        this.mQueryDs.RejectChanges();
                        throw err;
                    }


                }
                else//没id直接更新
                {
                    //加上新行
                    mainDt.Rows.Add(mainDr);
                    //更新Datatable
                    try
                    {
                        // Without a counter, the row is written with whatever key the posted
                        // values or the auto-increment column gave it.
                        this.mQueryDs.Update(this.SInputUpdateQuerySqlString);
                    }
                    catch (Exception err)
                    {
                        this.mQueryDs.RejectChanges();
                        throw err;
                    }
                }
                // Same closing steps as an update. CancelEdit is called again after the re-query
                // has rebound the grid.
                this.gridView.CancelEdit();
                e.Cancel = true;
                this.SInputReQuery();
                this.gridView.CancelEdit();

            }
        }
        /// <summary>
        /// 控件的删除事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_RowDeletingBase(object sender, ASPxDataDeletingEventArgs e)
        {
            //删除前事件
            if (this.gridView_BeforeRowDeleting(e))
            {
                // Cancel is set first so the grid leaves the delete to this handler.
                e.Cancel = true;
                //获取要删除的数据行
                DataRow drd = mQueryDs.Tables[0].Rows.Find(e.Keys[this.gridView.KeyFieldName]);
                //删除
                drd.Delete();

                //更新操作
                try
                {
                    // The row was only marked deleted; this Update sends the delete. On failure,
                    // RejectChanges restores the row.
                    this.mQueryDs.Update(this.SInputUpdateQuerySqlString);
                }
                catch (Exception err)
                {
                    this.mQueryDs.RejectChanges();
                    throw err;
                }


                // The re-query rebinds the grid without the removed row.
                this.SInputReQuery();
            }
        }
        /// <summary>
        /// 行初始化事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void gridView_CellEditorInitializeBase(object sender, ASPxGridViewEditorEventArgs e)
        {

        }
        protected void SQueryPolutateComboBoxColumn(String ColumnName, String strsql, String TextField, String ValueField)
        {
            // These four helpers pass a grid column or combo box to GlobalFunctions, which fills
            // its items from a query or from parallel text and value arrays.
            GlobalFunctions.InitComboBoxColumn(this.gridView.Columns[ColumnName], strsql, TextField, ValueField);
        }
        protected void SQueryPolutateComboBoxColumn(String ColumnName, String[] TextArray, String[] ValueArray)
        {
            GlobalFunctions.InitComboBoxColumn(this.gridView.Columns[ColumnName], TextArray, ValueArray);
        }
        protected void SQueryPolutateComboBox(ASPxComboBox combobox, String[] TextArray, String[] ValueArray)
        {
            GlobalFunctions.InitComboBox(combobox, TextArray, ValueArray);
        }
        protected void SQueryPolutateComboBox(ASPxComboBox combobox, String strsql, String TextField, String ValueField)
        {
            GlobalFunctions.InitComboBox(combobox, strsql, TextField, ValueField);
        }
        /// <summary>
        /// 创建命令行的方法
        /// </summary>
        private void AddCommadColumn()
        {
            GridViewCommandColumn commandColumn = new GridViewCommandColumn();
            // This is the name SInputCommandColumn looks up.
            commandColumn.Name = "inputcmdcol";
            commandColumn.ClearFilterButton.Visible = true;
            commandColumn.ClearFilterButton.Text = "清除过滤信息";
            commandColumn.ShowSelectCheckbox = false;
            //吧按钮文字换了
            commandColumn.EditButton.Visible = true;
            // The button labels are Chinese for edit, delete, new, update and cancel.
            commandColumn.EditButton.Text = "编辑";
            commandColumn.DeleteButton.Visible = true;
            commandColumn.DeleteButton.Text = "删除";
            commandColumn.NewButton.Visible = true;
            commandColumn.NewButton.Text = "新增";
            commandColumn.UpdateButton.Visible = true;
            commandColumn.UpdateButton.Text = "更新";
            commandColumn.CancelButton.Visible = true;
            commandColumn.CancelButton.Text = "取消";
            // Buttons stay on one line, and the column header reads 操作 (operations).
            commandColumn.CellStyle.Wrap = DefaultBoolean.False;

            commandColumn.Caption = "操作";
            gridView.Columns.Add(commandColumn);
        }
        /// <summary>
        /// 为控件添加计算信息
        /// </summary>
        private void AddFootInfo()
        {
            String tokenvalue = "";
            if (this.mGridSumColumn.Length > 0)
            {
                // f_GetToken receives the field by ref, and the loop runs until the field is
                // empty, so the field is used up. Each token taken with the "|" separator becomes
                // a Sum summary, and in the loop below a Count summary.
                while (this.mGridSumColumn.Length > 0)
                {
                    tokenvalue = GlobalFunctions.f_GetToken(this.mGridSumColumn, "|", ref mGridSumColumn);
                    this.gridView.TotalSummary.Add(SummaryItemType.Sum, tokenvalue);
                }

            }
            if (this.mGridCountColumn.Length > 0)
            {
                while (this.mGridCountColumn.Length > 0)
                {
                    // Because both lists are used up here, SInputGridSumColumn and
                    // SInputGridCountColunm read empty afterwards.
                    tokenvalue = GlobalFunctions.f_GetToken(this.mGridCountColumn, "|", ref mGridCountColumn);
                    this.gridView.TotalSummary.Add(SummaryItemType.Count, tokenvalue);
                }
            }
        }
    }
}
