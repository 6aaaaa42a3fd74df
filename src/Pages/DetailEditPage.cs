/*
 * Base page that edits one LINQ to SQL record of type T through editors inside Detailpanel, each
 * named Edit_ plus a property name. Model comes from the handling page when that page implements
 * IDetailEditManPage<T>, which also makes ModelAction Update; otherwise a new T is made and the
 * action is New. On a first request OnLoad copies the record into the editors; on a postback it
 * copies the posted editor values into the record. The submit button's click then queues a new
 * record for insert when needed and submits the page's DataContext.
 */
using System;
using System.Web.UI;
using System.Data.Linq;
using Frame.Global;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxRoundPanel;
using Frame.BaseModel;
using System.Linq.Expressions;
using System.Reflection;

namespace Frame.Pages
{
    /// <summary>
    /// 明细编辑基础页面，所有明细编辑页面都要继承于此页面
    /// </summary>
    public abstract class DetailEditPage<T> : BasePage where T : class,new()
    {
        #region PageControl
        protected ASPxRoundPanel Detailpanel;
        protected ASPxButton SubmitBtn;
        #endregion

        #region Models
        private T m_Model = null;
        protected T Model
        {
            get
            {
                // Built once per page instance. Later reads return the same object, so the values
                // mapped in OnLoad are the ones submitted.
                if (m_Model == null)
                {
                    IDetailEditManPage<T> DMPage = this.Context.Handler as IDetailEditManPage<T>;

                    if (DMPage != null)
                    {
                        m_Model = DMPage.Model;
                        // The record was read by another DataContext; attached here before the
                        // posted values reach it, its changes are what SubmitChanges writes.
                        DataSession.GetTable<T>().Attach(m_Model);
                    }
                    else
                    {
                        m_Model = new T();
                    }
                }

                return m_Model;
            }
        }

        protected ActionType ModelAction
        {
            get
            {
                IDetailEditManPage<T> DMPage = this.Context.Handler as IDetailEditManPage<T>;

                if (DMPage != null)
                {
                    return ActionType.Update;
                }
                else
                {
                    return ActionType.New;
                }
            }
        }

        /// <summary>
        /// Each page instance gets its own DataContext from GlobalRunParms. It is used both to
        /// attach an existing record and to submit changes.
        /// </summary>
        protected DataContext DataSession = GlobalRunParms.GetDefaultDataContext();
        #endregion

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // ASP.NET raises postback events such as Click after Load, so DataMapping below has
            // already copied the posted values into Model when the handler runs.
            SubmitBtn.Click += new EventHandler(SubmitBtn_Click);

            DataMapping(this.Page, this.Model);
        }

        private void SubmitBtn_Click(Object sender, EventArgs e)
        {
            if (this.ModelAction == ActionType.New)
            {
                // Only new records are queued for insert. An attached record is written by
                // SubmitChanges from its tracked changes.
                DataSession.GetTable<T>().InsertOnSubmit(Model);
            }

            DataSession.SubmitChanges();
        }

        private void DataMapping(Page page, Object Model)
        {
            PropertyInfo[] _ps = Model.GetType().GetProperties();

            foreach (PropertyInfo p in _ps)
            {
                // Properties with no matching editor are skipped. A control with that ID that is
                // not an ASPxEdit makes the cast throw.
                ASPxEdit e = (ASPxEdit)Detailpanel.FindControl(string.Format("Edit_{0}", p.Name));

                if (e == null)
                {
                    continue;
                }

                if (page.IsPostBack || page.IsCallback)
                {
                    //新增或者修改时传回页面
                    if (p.PropertyType == typeof(int))
                    {
                        // Convert turns a null editor value into 0 for the numeric types and into
                        // DateTime.MinValue for DateTime. An empty editor on a non-nullable
                        // property therefore stores those values.
                        p.SetValue(Model, Convert.ToInt32(e.Value), null);
                    }
                    else if (p.PropertyType == typeof(long))
                    {
                        p.SetValue(Model, Convert.ToInt64(e.Value), null);
                    }
                    else if (p.PropertyType == typeof(decimal))
                    {
                        p.SetValue(Model, Convert.ToDecimal(e.Value), null);
                    }
                    else if (p.PropertyType == typeof(DateTime))
                    {
                        p.SetValue(Model, Convert.ToDateTime(e.Value), null);
                    }
                    else if (Nullable.GetUnderlyingType(p.PropertyType) != null)
                    {
                        // A nullable property keeps an empty editor's null and takes any other
                        // value in its underlying type.
                        p.SetValue(Model, e.Value == null ? null : Convert.ChangeType(e.Value, Nullable.GetUnderlyingType(p.PropertyType)), null);
                    }
                    else
                    {
                        // Other types, string among them, receive the editor value as is, so
                        // SetValue throws if its runtime type does not match.
                        p.SetValue(Model, e.Value, null);
                    }
                }
                else
                {
                    //非修改时传回页面
                    if (this.ModelAction == ActionType.Update)
                    {
                        // On a first request only an existing record fills the editors; for a new
                        // record they are left untouched.
                        e.Value = p.GetValue(Model, null);
                    }
                }
            }
        }
    }
}
