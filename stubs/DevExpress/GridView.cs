// Stand-in for the DevExpress ASP.NET controls (DevExpress.Web.ASPxGridView): the grid, its
// columns, settings and summaries, as far as Frame's pages use them. The grid renders its
// bound rows as an HTML table, posts its command buttons back and turns them into its row
// events; its columns and settings are kept in view state.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.Data;

namespace DevExpress.Web.ASPxGridView
{
    public delegate void ASPxGridViewEditorEventHandler(object sender, ASPxGridViewEditorEventArgs e);

    /// <summary>
    /// 编辑器初始化事件参数
    /// </summary>
    public class ASPxGridViewEditorEventArgs : EventArgs
    {
        public ASPxGridViewEditorEventArgs(GridViewDataColumn column, int visibleIndex, ASPxEdit editor, object keyValue, object value)
        {
            Column = column;
            VisibleIndex = visibleIndex;
            Editor = editor;
            KeyValue = keyValue;
            Value = value;
        }

        public GridViewDataColumn Column { get; private set; }
        public int VisibleIndex { get; private set; }
        public ASPxEdit Editor { get; private set; }
        public object KeyValue { get; private set; }
        public object Value { get; private set; }
    }

    /// <summary>
    /// Has only two modes, and Inline is the default because it is the first member, whereas
    /// DevExpress also offers EditForm and EditFormAndDisplayRow and defaults to EditForm.
    /// </summary>
    public enum GridViewEditingMode
    {
        Inline,
        PopupEditForm
    }

    /// <summary>
    /// 单元格样式
    /// </summary>
    [Serializable]
    public class GridViewCellStyle
    {
        public GridViewCellStyle()
        {
            Wrap = DefaultBoolean.Default;
        }

        public HorizontalAlign HorizontalAlign { get; set; }
        public DefaultBoolean Wrap { get; set; }

        internal void AddTo(HtmlTextWriter writer)
        {
            if (HorizontalAlign != HorizontalAlign.NotSet)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, HorizontalAlign.ToString().ToLowerInvariant());
            }
            if (Wrap == DefaultBoolean.False)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.WhiteSpace, "nowrap");
            }
        }
    }

    /// <summary>
    /// 列基类
    /// </summary>
    [Serializable]
    public class GridViewColumn
    {
        private readonly GridViewCellStyle mCellStyle = new GridViewCellStyle();
        private readonly GridViewCellStyle mHeaderStyle = new GridViewCellStyle();

        public GridViewColumn()
        {
            Visible = true;
        }

        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCellStyle CellStyle
        {
            get { return mCellStyle; }
        }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCellStyle HeaderStyle
        {
            get { return mHeaderStyle; }
        }
    }

    /// <summary>
    /// 数据列
    /// </summary>
    [Serializable]
    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }

        internal string HeaderText
        {
            get { return Caption ?? FieldName; }
        }

        /// <summary>
        /// 单元格显示的文本
        /// </summary>
        internal virtual string DisplayText(object value)
        {
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        internal virtual ASPxEdit CreateEditor()
        {
            return new ASPxEdit();
        }
    }

    /// <summary>
    /// 文本列
    /// </summary>
    [Serializable]
    public class GridViewDataTextColumn : GridViewDataColumn
    {
    }

    /// <summary>
    /// 组合框列：显示值对应项的文本
    /// </summary>
    [Serializable]
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        private readonly ComboBoxProperties mProperties = new ComboBoxProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ComboBoxProperties PropertiesComboBox
        {
            get { return mProperties; }
        }

        internal override string DisplayText(object value)
        {
            ListEditItem item = mProperties.Items.FindByValue(value);
            return item != null ? item.Text : base.DisplayText(value);
        }

        internal override ASPxEdit CreateEditor()
        {
            ASPxComboBox combo = new ASPxComboBox();
            combo.Items.AddRange(mProperties.Items);
            return combo;
        }
    }

    /// <summary>
    /// 命令列按钮
    /// </summary>
    [Serializable]
    public class GridViewCommandColumnButton
    {
        public bool Visible { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// 命令列
    /// </summary>
    [Serializable]
    public class GridViewCommandColumn : GridViewColumn
    {
        private readonly GridViewCommandColumnButton mClearFilterButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mEditButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mDeleteButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mNewButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mUpdateButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mCancelButton = new GridViewCommandColumnButton();

        /// <summary>
        /// ShowSelectCheckbox and ClearFilterButton are stored but never rendered here, whereas
        /// DevExpress draws a selection check box in each row when ShowSelectCheckbox is true.
        /// </summary>
        public bool ShowSelectCheckbox { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton ClearFilterButton { get { return mClearFilterButton; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton EditButton { get { return mEditButton; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton DeleteButton { get { return mDeleteButton; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton NewButton { get { return mNewButton; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton UpdateButton { get { return mUpdateButton; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewCommandColumnButton CancelButton { get { return mCancelButton; } }
    }

    /// <summary>
    /// 列集合，可按名称、字段名或标题取列
    /// </summary>
    [Serializable]
    public class GridViewColumnCollection : List<GridViewColumn>
    {
        public GridViewColumn this[string name]
        {
            get
            {
                return Find(c => c.Name == name)
                    ?? Find(c => c is GridViewDataColumn && ((GridViewDataColumn)c).FieldName == name)
                    ?? Find(c => c.Caption == name);
            }
        }
    }

    /// <summary>
    /// 汇总项
    /// </summary>
    [Serializable]
    public class ASPxSummaryItem
    {
        public ASPxSummaryItem(SummaryItemType summaryType, string fieldName)
        {
            SummaryType = summaryType;
            FieldName = fieldName;
        }

        public SummaryItemType SummaryType { get; private set; }
        public string FieldName { get; private set; }
    }

    /// <summary>
    /// 汇总项集合
    /// </summary>
    [Serializable]
    public class ASPxSummaryItemCollection : List<ASPxSummaryItem>
    {
        public ASPxSummaryItem Add(SummaryItemType summaryType, string fieldName)
        {
            ASPxSummaryItem item = new ASPxSummaryItem(summaryType, fieldName);
            Add(item);
            return item;
        }
    }

    #region 设置
    [Serializable]
    public class ASPxGridViewTextSettings
    {
        public string CommandCancel { get; set; }
        public string CommandClearFilter { get; set; }
        public string CommandDelete { get; set; }
        public string CommandEdit { get; set; }
        public string CommandNew { get; set; }
        public string CommandSelect { get; set; }
        public string CommandUpdate { get; set; }
        public string ConfirmDelete { get; set; }
        public string EmptyDataRow { get; set; }
        public string EmptyHeaders { get; set; }
        public string PopupEditFormCaption { get; set; }
    }

    [Serializable]
    public class ASPxGridViewLoadingPanelSettings
    {
        public string Text { get; set; }
    }

    [Serializable]
    public class PagerSummaryProperties
    {
        public string Text { get; set; }
    }

    [Serializable]
    public class ASPxGridViewPagerSettings
    {
        private readonly PagerSummaryProperties mSummary = new PagerSummaryProperties();

        public ASPxGridViewPagerSettings()
        {
            PageSize = 10;
        }

        public int PageSize { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public PagerSummaryProperties Summary
        {
            get { return mSummary; }
        }
    }

    [Serializable]
    public class ASPxGridViewBehaviorSettings
    {
        public bool AllowDragDrop { get; set; }
        public bool ConfirmDelete { get; set; }
    }

    [Serializable]
    public class ASPxGridViewEditingSettings
    {
        public GridViewEditingMode Mode { get; set; }
    }

    /// <summary>
    /// 网格的列与设置：随视图状态保存，回发时原样恢复
    /// </summary>
    [Serializable]
    internal sealed class GridState
    {
        public readonly GridViewColumnCollection Columns = new GridViewColumnCollection();
        public readonly ASPxSummaryItemCollection TotalSummary = new ASPxSummaryItemCollection();
        public readonly ASPxGridViewTextSettings SettingsText = new ASPxGridViewTextSettings();
        public readonly ASPxGridViewLoadingPanelSettings SettingsLoadingPanel = new ASPxGridViewLoadingPanelSettings();
        public readonly ASPxGridViewPagerSettings SettingsPager = new ASPxGridViewPagerSettings();
        public readonly ASPxGridViewBehaviorSettings SettingsBehavior = new ASPxGridViewBehaviorSettings();
        public readonly ASPxGridViewEditingSettings SettingsEditing = new ASPxGridViewEditingSettings();
    }
    #endregion

    /// <summary>
    /// 网格
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxGridView : DataBoundControl, IPostBackEventHandler
    {
        private GridState mState = new GridState();
        private readonly List<object> mRows = new List<object>();
        private PropertyDescriptorCollection mFields;
        private string mError;

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return mState.Columns; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxSummaryItemCollection TotalSummary { get { return mState.TotalSummary; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewTextSettings SettingsText { get { return mState.SettingsText; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewLoadingPanelSettings SettingsLoadingPanel { get { return mState.SettingsLoadingPanel; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewPagerSettings SettingsPager { get { return mState.SettingsPager; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewBehaviorSettings SettingsBehavior { get { return mState.SettingsBehavior; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewEditingSettings SettingsEditing { get { return mState.SettingsEditing; } }

        public string KeyFieldName { get; set; }

        public event ASPxGridViewEditorEventHandler CellEditorInitialize;
        public event ASPxDataInsertingEventHandler RowInserting;
        public event ASPxDataUpdatingEventHandler RowUpdating;
        public event ASPxDataDeletingEventHandler RowDeleting;

        #region 编辑状态
        /// <summary>
        /// EditingKey, IsNewRowEditing, PageIndex and IsEditing are private here, whereas in
        /// DevExpress IsEditing, IsNewRowEditing and PageIndex are public properties that page code
        /// can read, and PageIndex can also be set.
        /// </summary>
        private string EditingKey
        {
            get { return (string)ViewState["EditingKey"]; }
            set { ViewState["EditingKey"] = value; }
        }

        private bool IsNewRowEditing
        {
            get { return ViewState["IsNewRowEditing"] != null && (bool)ViewState["IsNewRowEditing"]; }
            set { ViewState["IsNewRowEditing"] = value; }
        }

        private int PageIndex
        {
            get { return ViewState["PageIndex"] == null ? 0 : (int)ViewState["PageIndex"]; }
            set { ViewState["PageIndex"] = value; }
        }

        private bool IsEditing
        {
            get { return IsNewRowEditing || EditingKey != null; }
        }

        /// <summary>
        /// 取消编辑状态
        /// </summary>
        public void CancelEdit()
        {
            EditingKey = null;
            IsNewRowEditing = false;
        }
        #endregion

        #region 数据
        /// <summary>
        /// 记下绑定的行与字段
        /// </summary>
        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            mRows.Clear();
            mFields = null;
            if (data == null)
            {
                return;
            }
            foreach (object row in data)
            {
                mRows.Add(row);
            }
            if (data is ITypedList)
            {
                mFields = ((ITypedList)data).GetItemProperties(null);
            }
            else if (mRows.Count > 0)
            {
                mFields = TypeDescriptor.GetProperties(mRows[0]);
            }
            else
            {
                Type list = data.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
                if (list != null)
                {
                    mFields = TypeDescriptor.GetProperties(list.GetGenericArguments()[0]);
                }
            }
        }

        private object FieldValue(object row, string field)
        {
            PropertyDescriptor property = mFields == null || field == null ? null : mFields.Find(field, true);
            object value = property == null ? null : property.GetValue(row);
            return value is DBNull ? null : value;
        }

        private string KeyText(object row)
        {
            return Convert.ToString(FieldValue(row, KeyFieldName));
        }

        private object FindRow(string key)
        {
            return mRows.Find(r => KeyText(r) == key);
        }

        private OrderedDictionary Keys(object row)
        {
            OrderedDictionary keys = new OrderedDictionary();
            keys[KeyFieldName] = FieldValue(row, KeyFieldName);
            return keys;
        }

        private OrderedDictionary Values(object row)
        {
            OrderedDictionary values = new OrderedDictionary();
            if (mFields != null)
            {
                foreach (PropertyDescriptor field in mFields)
                {
                    values[field.Name] = FieldValue(row, field.Name);
                }
            }
            return values;
        }

        /// <summary>
        /// 显示的列：可见的列；没有声明数据列时按数据的字段生成
        /// </summary>
        internal List<GridViewColumn> VisibleColumns()
        {
            List<GridViewColumn> columns = Columns.Where(c => c.Visible).ToList();
            if (!Columns.Any(c => c is GridViewDataColumn) && mFields != null)
            {
                int i = 0;
                foreach (PropertyDescriptor field in mFields)
                {
                    columns.Insert(i++, new GridViewDataTextColumn { FieldName = field.Name });
                }
            }
            return columns;
        }

        /// <summary>
        /// 导出：可见的数据列与所有行的显示文本
        /// </summary>
        internal List<string[]> ExportTable()
        {
            List<GridViewDataColumn> columns = VisibleColumns().OfType<GridViewDataColumn>().ToList();
            List<string[]> table = new List<string[]> { columns.Select(c => c.HeaderText).ToArray() };
            foreach (object row in mRows)
            {
                table.Add(columns.Select(c => c.DisplayText(FieldValue(row, c.FieldName))).ToArray());
            }
            return table;
        }
        #endregion

        #region 视图状态
        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), mState);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            mState = (GridState)state.Second;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (IsBoundUsingDataSourceID)
            {
                RequiresDataBinding = true;
            }
            base.OnPreRender(e);
        }
        #endregion

        #region 回发
        /// <summary>
        /// 命令按钮：NEW、EDIT|键、CANCEL、UPDATE、DELETE|键、PAGE|页号
        /// </summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            Page.ClientScript.ValidateEvent(UniqueID, eventArgument);
            if (IsBoundUsingDataSourceID && mRows.Count == 0)
            {
                DataBind();
            }
            // Commands arrive as full-page postbacks from links, whereas DevExpress sends paging
            // and editing commands as callbacks without reloading the page.
            string[] parts = eventArgument.Split(new[] { '|' }, 2);
            try
            {
                switch (parts[0])
                {
                    case "NEW":
                        IsNewRowEditing = true;
                        EditingKey = null;
                        break;
                    case "EDIT":
                        IsNewRowEditing = false;
                        EditingKey = parts[1];
                        break;
                    case "CANCEL":
                        CancelEdit();
                        break;
                    case "PAGE":
                        PageIndex = int.Parse(parts[1]);
                        break;
                    case "UPDATE":
                        Update();
                        break;
                    case "DELETE":
                        Delete(parts[1]);
                        break;
                }
            }
            catch (Exception ex)
            {
                mError = ex.Message;
            }
        }

        private void Update()
        {
            OrderedDictionary newValues = ReadEditors();
            if (IsNewRowEditing)
            {
                ASPxDataInsertingEventArgs e = new ASPxDataInsertingEventArgs(newValues);
                if (RowInserting != null)
                {
                    RowInserting(this, e);
                }
                // When no data source control is bound, nothing is written after the events,
                // whereas DevExpress throws in that case unless the handler sets Cancel.
                if (!e.Cancel && IsBoundUsingDataSourceID)
                {
                    GetData().Insert(newValues, Done);
                }
            }
            else
            {
                object row = FindRow(EditingKey);
                ASPxDataUpdatingEventArgs e = new ASPxDataUpdatingEventArgs(Keys(row), Values(row), newValues);
                if (RowUpdating != null)
                {
                    RowUpdating(this, e);
                }
                if (!e.Cancel && IsBoundUsingDataSourceID)
                {
                    GetData().Update(e.Keys, newValues, e.OldValues, Done);
                }
            }
            // Edit mode ends here even when a handler has set Cancel, whereas in DevExpress a
            // handler that cancels must call CancelEdit itself to close the editor.
            CancelEdit();
        }

        private void Delete(string key)
        {
            object row = FindRow(key);
            ASPxDataDeletingEventArgs e = new ASPxDataDeletingEventArgs(Keys(row), Values(row));
            if (RowDeleting != null)
            {
                RowDeleting(this, e);
            }
            if (!e.Cancel && IsBoundUsingDataSourceID)
            {
                GetData().Delete(e.Keys, e.Values, Done);
            }
        }

        private bool Done(int affectedRecords, Exception ex)
        {
            if (ex != null)
            {
                throw ex;
            }
            RequiresDataBinding = true;
            return true;
        }

        private string EditorName(GridViewDataColumn column)
        {
            return UniqueID + "$DXEditor_" + column.FieldName;
        }

        /// <summary>
        /// 编辑表单回发的值，按字段的类型转换；空值为null
        /// </summary>
        private OrderedDictionary ReadEditors()
        {
            OrderedDictionary values = new OrderedDictionary();
            foreach (GridViewDataColumn column in VisibleColumns().OfType<GridViewDataColumn>())
            {
                string posted = Page.Request.Form[EditorName(column)];
                PropertyDescriptor field = mFields == null ? null : mFields.Find(column.FieldName, true);
                Type type = field == null ? typeof(string) : Nullable.GetUnderlyingType(field.PropertyType) ?? field.PropertyType;
                if (string.IsNullOrEmpty(posted))
                {
                    values[column.FieldName] = null;
                }
                else if (type == typeof(bool))
                {
                    values[column.FieldName] = posted == "1" || posted.Equals("true", StringComparison.OrdinalIgnoreCase);
                }
                else
                {
                    values[column.FieldName] = Convert.ChangeType(posted, type, CultureInfo.CurrentCulture);
                }
            }
            return values;
        }
        #endregion

        #region 呈现
        private string Command(string argument)
        {
            return Page.ClientScript.GetPostBackClientHyperlink(this, argument, true);
        }

        private void RenderLink(HtmlTextWriter writer, string argument, GridViewCommandColumnButton button, string defaultText, string confirm)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Href, Command(argument));
            if (confirm != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Onclick, "return confirm('" + confirm.Replace("'", "\\'") + "');");
            }
            writer.RenderBeginTag(HtmlTextWriterTag.A);
            writer.WriteEncodedText(button.Text ?? defaultText);
            writer.RenderEndTag();
            writer.Write(" ");
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // Renders a static table made of postback links, with no client script.
            List<GridViewColumn> columns = VisibleColumns();
            bool popup = SettingsEditing.Mode == GridViewEditingMode.PopupEditForm;
            int pageSize = Math.Max(SettingsPager.PageSize, 1);
            int pageCount = Math.Max((mRows.Count + pageSize - 1) / pageSize, 1);
            int pageIndex = Math.Min(PageIndex, pageCount - 1);

            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvControl");
            writer.AddAttribute(HtmlTextWriterAttribute.Border, "1");
            if (!Font.Size.IsEmpty)
            {
                writer.AddStyleAttribute(HtmlTextWriterStyle.FontSize, Font.Size.ToString());
            }
            writer.RenderBeginTag(HtmlTextWriterTag.Table);

            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvHeader");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewColumn column in columns)
            {
                column.HeaderStyle.AddTo(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                GridViewCommandColumn command = column as GridViewCommandColumn;
                if (command != null && command.NewButton.Visible)
                {
                    RenderLink(writer, "NEW", command.NewButton, SettingsText.CommandNew ?? "New", null);
                }
                else
                {
                    // Headers are plain text, whereas DevExpress makes data column headers
                    // clickable for sorting by default.
                    writer.WriteEncodedText(column is GridViewDataColumn ? ((GridViewDataColumn)column).HeaderText : column.Caption ?? "");
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();

            if (mError != null && !popup)
            {
                RenderErrorRow(writer, columns.Count);
            }
            if (IsNewRowEditing && !popup)
            {
                RenderEditRow(writer, columns, null, -1);
            }
            for (int i = pageIndex * pageSize; i < Math.Min(mRows.Count, (pageIndex + 1) * pageSize); i++)
            {
                object row = mRows[i];
                if (!popup && !IsNewRowEditing && EditingKey != null && KeyText(row) == EditingKey)
                {
                    RenderEditRow(writer, columns, row, i);
                }
                else
                {
                    RenderDataRow(writer, columns, row);
                }
            }
            if (mRows.Count == 0)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEmptyDataRow");
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.AddAttribute(HtmlTextWriterAttribute.Colspan, columns.Count.ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.WriteEncodedText(SettingsText.EmptyDataRow ?? "No data to display");
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            // The footer is drawn whenever at least one summary item exists, whereas DevExpress
            // shows it only when Settings.ShowFooter is true.
            if (TotalSummary.Count > 0)
            {
                RenderFooter(writer, columns);
            }
            if (pageCount > 1 || (mRows.Count > 0 && SettingsPager.Summary.Text != null))
            {
                RenderPager(writer, columns.Count, pageIndex, pageCount);
            }
            writer.RenderEndTag();

            if (popup && IsEditing)
            {
                RenderPopupEditForm(writer, columns);
            }
        }

        private void RenderDataRow(HtmlTextWriter writer, List<GridViewColumn> columns, object row)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvDataRow");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewColumn column in columns)
            {
                column.CellStyle.AddTo(writer);
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                GridViewDataColumn data = column as GridViewDataColumn;
                GridViewCommandColumn command = column as GridViewCommandColumn;
                if (data != null)
                {
                    writer.WriteEncodedText(data.DisplayText(FieldValue(row, data.FieldName)));
                }
                else if (command != null)
                {
                    if (command.EditButton.Visible)
                    {
                        RenderLink(writer, "EDIT|" + KeyText(row), command.EditButton, SettingsText.CommandEdit ?? "Edit", null);
                    }
                    if (command.DeleteButton.Visible)
                    {
                        RenderLink(writer, "DELETE|" + KeyText(row), command.DeleteButton, SettingsText.CommandDelete ?? "Delete",
                            SettingsBehavior.ConfirmDelete ? SettingsText.ConfirmDelete ?? "Confirm Delete?" : null);
                    }
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>
        /// 一列的编辑器：初始化事件之后写出
        /// </summary>
        private void RenderEditor(HtmlTextWriter writer, GridViewDataColumn column, object row, int visibleIndex)
        {
            ASPxEdit editor = column.CreateEditor();
            object value = row == null ? null : FieldValue(row, column.FieldName);
            editor.Value = value;
            if (CellEditorInitialize != null)
            {
                CellEditorInitialize(this, new ASPxGridViewEditorEventArgs(column, visibleIndex, editor, row == null ? null : FieldValue(row, KeyFieldName), value));
            }
            editor.RenderEditor(writer, EditorName(column));
        }

        private void RenderUpdateCancel(HtmlTextWriter writer, GridViewCommandColumn command)
        {
            GridViewCommandColumnButton update = command != null ? command.UpdateButton : new GridViewCommandColumnButton();
            GridViewCommandColumnButton cancel = command != null ? command.CancelButton : new GridViewCommandColumnButton();
            RenderLink(writer, "UPDATE", update, SettingsText.CommandUpdate ?? "Update", null);
            RenderLink(writer, "CANCEL", cancel, SettingsText.CommandCancel ?? "Cancel", null);
        }

        private void RenderEditRow(HtmlTextWriter writer, List<GridViewColumn> columns, object row, int visibleIndex)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditingRow");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewColumn column in columns)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                if (column is GridViewDataColumn)
                {
                    RenderEditor(writer, (GridViewDataColumn)column, row, visibleIndex);
                }
                else if (column is GridViewCommandColumn)
                {
                    RenderUpdateCancel(writer, (GridViewCommandColumn)column);
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        /// <summary>
        /// Draws the edit form as a fixed-position div, whereas DevExpress shows it in a popup
        /// window that can be dragged.
        /// </summary>
        private void RenderPopupEditForm(HtmlTextWriter writer, List<GridViewColumn> columns)
        {
            object row = IsNewRowEditing ? null : FindRow(EditingKey);
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_PopupEditForm");
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvPopupEditForm");
            writer.AddStyleAttribute("position", "fixed");
            writer.AddStyleAttribute("top", "20%");
            writer.AddStyleAttribute("left", "30%");
            writer.AddStyleAttribute(HtmlTextWriterStyle.BackgroundColor, "white");
            writer.AddStyleAttribute("border", "1px solid gray");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderBeginTag(HtmlTextWriterTag.H3);
            writer.WriteEncodedText(SettingsText.PopupEditFormCaption ?? "");
            writer.RenderEndTag();
            writer.RenderBeginTag(HtmlTextWriterTag.Table);
            foreach (GridViewDataColumn column in columns.OfType<GridViewDataColumn>())
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                writer.WriteEncodedText(column.HeaderText);
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                RenderEditor(writer, column, row, row == null ? -1 : mRows.IndexOf(row));
                writer.RenderEndTag();
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            if (mError != null)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditingErrorRow");
                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.WriteEncodedText(mError);
                writer.RenderEndTag();
            }
            RenderUpdateCancel(writer, columns.OfType<GridViewCommandColumn>().FirstOrDefault());
            writer.RenderEndTag();
        }

        private void RenderErrorRow(HtmlTextWriter writer, int span)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvEditingErrorRow");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            writer.WriteEncodedText(mError);
            writer.RenderEndTag();
            writer.RenderEndTag();
        }

        /// <summary>
        /// 合计行：每个汇总项写在其字段的列下
        /// </summary>
        private void RenderFooter(HtmlTextWriter writer, List<GridViewColumn> columns)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvFooter");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (GridViewColumn column in columns)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Td);
                GridViewDataColumn data = column as GridViewDataColumn;
                foreach (ASPxSummaryItem item in TotalSummary.Where(s => data != null && s.FieldName == data.FieldName))
                {
                    if (item.SummaryType == SummaryItemType.Sum)
                    {
                        decimal sum = mRows.Select(r => FieldValue(r, item.FieldName)).Where(v => v != null).Sum(v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
                        writer.WriteEncodedText("Sum=" + sum.ToString(CultureInfo.CurrentCulture) + " ");
                    }
                    else
                    {
                        // Every summary type other than Sum is shown as the row count here,
                        // whereas DevExpress computes Min, Max and Average as their names say.
                        writer.WriteEncodedText("Count=" + mRows.Count + " ");
                    }
                }
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        private void RenderPager(HtmlTextWriter writer, int span, int pageIndex, int pageCount)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxgvPager");
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Td);
            if (SettingsPager.Summary.Text != null)
            {
                writer.WriteEncodedText(string.Format(SettingsPager.Summary.Text, pageIndex + 1, pageCount, mRows.Count) + " ");
            }
            for (int i = 0; i < pageCount && pageCount > 1; i++)
            {
                if (i == pageIndex)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.B);
                    writer.Write(i + 1);
                    writer.RenderEndTag();
                }
                else
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, Command("PAGE|" + i));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write(i + 1);
                    writer.RenderEndTag();
                }
                writer.Write(" ");
            }
            writer.RenderEndTag();
            writer.RenderEndTag();
        }
        #endregion
    }
}
