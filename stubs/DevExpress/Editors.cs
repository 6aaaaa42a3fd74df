// Stand-in for the DevExpress ASP.NET controls (DevExpress.Web.ASPxEditors,
// DevExpress.Web.ASPxRoundPanel): the editors, label, button and panel that Frame's pages
// drive. They render plain HTML form fields and keep their posted values.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    /// <summary>
    /// 列表项
    /// </summary>
    [Serializable]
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
    [Serializable]
    public class ListEditItemCollection : List<ListEditItem>
    {
        /// <summary>
        /// 值对应的项，按文本比较
        /// </summary>
        public ListEditItem FindByValue(object value)
        {
            return Find(i => Convert.ToString(i.Value) == Convert.ToString(value));
        }
    }

    /// <summary>
    /// 组合框的设置
    /// </summary>
    [Serializable]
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
    /// 编辑器基类：一个文本输入框，回发时取回输入的值
    /// </summary>
    public class ASPxEdit : WebControl, IPostBackDataHandler
    {
        public virtual object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value; }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderEditor(writer, UniqueID);
        }

        /// <summary>
        /// 以给定的表单字段名写出编辑器（网格的编辑表单也用它）
        /// </summary>
        public virtual void RenderEditor(HtmlTextWriter writer, string name)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ID == null ? name : ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Convert.ToString(Value));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null)
            {
                return false;
            }
            Value = posted.Length == 0 ? null : posted;
            return true;
        }

        /// <summary>
        /// Does nothing, so a changed value raises no server event here, whereas DevExpress editors
        /// raise ValueChanged when the posted value differs.
        /// </summary>
        public void RaisePostDataChangedEvent()
        {
        }
    }

    /// <summary>
    /// 文本框
    /// </summary>
    public class ASPxTextBox : ASPxEdit
    {
    }

    /// <summary>
    /// 组合框：列表项随视图状态保存，值为选中项的值
    /// </summary>
    public class ASPxComboBox : ASPxEdit
    {
        private ListEditItemCollection mItems = new ListEditItemCollection();

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items
        {
            get { return mItems; }
        }

        /// <summary>
        /// Writes a native select element with a blank first option for no selection, whereas the
        /// DevExpress combo box renders its own text input and drop-down list.
        /// </summary>
        public override void RenderEditor(HtmlTextWriter writer, string name)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ID == null ? name : ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, name);
            writer.RenderBeginTag(HtmlTextWriterTag.Select);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, "");
            writer.RenderBeginTag(HtmlTextWriterTag.Option);
            writer.RenderEndTag();
            ListEditItem selected = Items.FindByValue(Value);
            foreach (ListEditItem item in Items)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Convert.ToString(item.Value));
                if (item == selected)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                }
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(item.Text ?? "");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
        }

        protected override object SaveViewState()
        {
            return new Pair(base.SaveViewState(), mItems);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair state = (Pair)savedState;
            base.LoadViewState(state.First);
            mItems = (ListEditItemCollection)state.Second;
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

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Span; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.WriteEncodedText(Text);
        }
    }

    /// <summary>
    /// 按钮：提交表单，回发时引发Click
    /// </summary>
    public class ASPxButton : WebControl, IPostBackEventHandler
    {
        public string Text
        {
            get { return (string)ViewState["Text"] ?? ""; }
            set { ViewState["Text"] = value; }
        }

        public event EventHandler Click;

        /// <summary>
        /// Writes a native submit input, whereas DevExpress renders a styled button driven by
        /// client script unless the button is set to render natively.
        /// </summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "submit");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        public void RaisePostBackEvent(string eventArgument)
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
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
        /// <summary>
        /// Renders a bare div around its children, without the header and rounded frame that the
        /// DevExpress panel draws.
        /// </summary>
        public ASPxRoundPanel()
            : base(HtmlTextWriterTag.Div)
        {
        }
    }
}
