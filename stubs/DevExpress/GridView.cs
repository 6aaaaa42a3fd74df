// Stand-in for the DevExpress ASP.NET controls (DevExpress.Web.ASPxGridView): the grid,
// its columns, settings and summaries, as far as Frame's pages use them.
using System;
using System.Collections;
using System.Collections.Generic;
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

    public enum GridViewEditingMode
    {
        Inline,
        PopupEditForm
    }

    /// <summary>
    /// 单元格样式
    /// </summary>
    public class GridViewCellStyle
    {
        public HorizontalAlign HorizontalAlign { get; set; }
        public DefaultBoolean Wrap { get; set; }
    }

    /// <summary>
    /// 列基类
    /// </summary>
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
    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
    }

    /// <summary>
    /// 组合框列
    /// </summary>
    public class GridViewDataComboBoxColumn : GridViewDataColumn
    {
        private readonly ComboBoxProperties mProperties = new ComboBoxProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ComboBoxProperties PropertiesComboBox
        {
            get { return mProperties; }
        }
    }

    /// <summary>
    /// 命令列按钮
    /// </summary>
    public class GridViewCommandColumnButton
    {
        public bool Visible { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// 命令列
    /// </summary>
    public class GridViewCommandColumn : GridViewColumn
    {
        private readonly GridViewCommandColumnButton mClearFilterButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mEditButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mDeleteButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mNewButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mUpdateButton = new GridViewCommandColumnButton();
        private readonly GridViewCommandColumnButton mCancelButton = new GridViewCommandColumnButton();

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

    public class ASPxGridViewLoadingPanelSettings
    {
        public string Text { get; set; }
    }

    public class PagerSummaryProperties
    {
        public string Text { get; set; }
    }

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

    public class ASPxGridViewBehaviorSettings
    {
        public bool AllowDragDrop { get; set; }
        public bool ConfirmDelete { get; set; }
    }

    public class ASPxGridViewEditingSettings
    {
        public GridViewEditingMode Mode { get; set; }
    }
    #endregion

    /// <summary>
    /// 网格
    /// </summary>
    [ParseChildren(true)]
    [PersistChildren(false)]
    public class ASPxGridView : DataBoundControl
    {
        private readonly GridViewColumnCollection mColumns = new GridViewColumnCollection();
        private readonly ASPxSummaryItemCollection mTotalSummary = new ASPxSummaryItemCollection();
        private readonly ASPxGridViewTextSettings mSettingsText = new ASPxGridViewTextSettings();
        private readonly ASPxGridViewLoadingPanelSettings mSettingsLoadingPanel = new ASPxGridViewLoadingPanelSettings();
        private readonly ASPxGridViewPagerSettings mSettingsPager = new ASPxGridViewPagerSettings();
        private readonly ASPxGridViewBehaviorSettings mSettingsBehavior = new ASPxGridViewBehaviorSettings();
        private readonly ASPxGridViewEditingSettings mSettingsEditing = new ASPxGridViewEditingSettings();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return mColumns; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxSummaryItemCollection TotalSummary { get { return mTotalSummary; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewTextSettings SettingsText { get { return mSettingsText; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewLoadingPanelSettings SettingsLoadingPanel { get { return mSettingsLoadingPanel; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewPagerSettings SettingsPager { get { return mSettingsPager; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewBehaviorSettings SettingsBehavior { get { return mSettingsBehavior; } }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ASPxGridViewEditingSettings SettingsEditing { get { return mSettingsEditing; } }

        public string KeyFieldName { get; set; }

        public event ASPxGridViewEditorEventHandler CellEditorInitialize;
        public event ASPxDataInsertingEventHandler RowInserting;
        public event ASPxDataUpdatingEventHandler RowUpdating;
        public event ASPxDataDeletingEventHandler RowDeleting;

        private readonly List<object> mRows = new List<object>();

        /// <summary>
        /// 取消编辑状态
        /// </summary>
        public void CancelEdit()
        {
        }

        /// <summary>
        /// 按键值找到行的可见序号，没有时为-1
        /// </summary>
        public int FindVisibleIndexByKeyValue(object keyValue)
        {
            for (int i = 0; i < mRows.Count; i++)
            {
                if (Convert.ToString(DataBinder.Eval(mRows[i], KeyFieldName)) == Convert.ToString(keyValue))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// 记下绑定的行
        /// </summary>
        protected override void PerformDataBinding(IEnumerable data)
        {
            base.PerformDataBinding(data);
            mRows.Clear();
            if (data != null)
            {
                foreach (object row in data)
                {
                    mRows.Add(row);
                }
            }
        }
    }
}

namespace DevExpress.Web.ASPxGridView.Export
{
    /// <summary>
    /// 网格导出器：按GridViewID找到网格
    /// </summary>
    public class ASPxGridViewExporter : Control
    {
        public string GridViewID { get; set; }

        public void WriteXls(System.IO.Stream stream)
        {
            throw new NotImplementedException();
        }

        public void WriteRtf(System.IO.Stream stream)
        {
            throw new NotImplementedException();
        }

        public void WritePdf(System.IO.Stream stream)
        {
            throw new NotImplementedException();
        }
    }
}
