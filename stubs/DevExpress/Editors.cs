// Stand-in for the DevExpress ASP.NET controls (DevExpress.Web.ASPxEditors): the editors,
// label and button that Frame's pages drive.
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    /// <summary>
    /// 列表项
    /// </summary>
    public class ListEditItem
    {
        public ListEditItem()
        {
        }

        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// 列表项集合
    /// </summary>
    public class ListEditItemCollection : List<ListEditItem>
    {
    }

    /// <summary>
    /// 组合框的设置
    /// </summary>
    public class ComboBoxProperties
    {
        private readonly ListEditItemCollection mItems = new ListEditItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items
        {
            get { return mItems; }
        }
    }

    /// <summary>
    /// 编辑器基类，持有一个值
    /// </summary>
    public class ASPxEdit : WebControl
    {
        public virtual object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value; }
        }
    }

    /// <summary>
    /// 组合框
    /// </summary>
    public class ASPxComboBox : ASPxEdit
    {
        private readonly ComboBoxProperties mProperties = new ComboBoxProperties();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items
        {
            get { return mProperties.Items; }
        }
    }

    /// <summary>
    /// 标签
    /// </summary>
    public class ASPxLabel : WebControl
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }
    }

    /// <summary>
    /// 按钮
    /// </summary>
    public class ASPxButton : WebControl
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            if (Click != null)
            {
                Click(this, e);
            }
        }
    }
}

namespace DevExpress.Web.ASPxRoundPanel
{
    /// <summary>
    /// 圆角面板：装下其中的控件
    /// </summary>
    [ParseChildren(false)]
    [PersistChildren(true)]
    public class ASPxRoundPanel : WebControl
    {
    }
}
