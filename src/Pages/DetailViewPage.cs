/*
 * Two bases that move data between a record and the controls inside Detailpanel by naming
 * convention. On first load, DetailViewPage copies each column of the first row returned by
 * QueryCommandString into an ASPxLabel named View_<column>. DetailEditPage binds Model's public
 * properties to editors named Edit_<property>. On a GET with KeyID it fills the editors from
 * Model, and on every postback it copies the editors back into Model. The submit button then
 * inserts or saves through DataSession.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using DevExpress.Web.ASPxRoundPanel;
using DevExpress.Web.ASPxEditors;
using System.Linq.Expressions;
using Frame.Global;

namespace Frame.Pages
{
    public abstract class DetailViewPage : BasePage
    {
        protected ASPxRoundPanel Detailpanel;
        protected override void OnLoad(EventArgs e)
        {
            // base.OnLoad runs first, so Load handlers finish before the labels are filled. Data
            // is mapped only on a request that is neither a postback nor a callback.
            base.OnLoad(e);
            if (!IsPostBack && !IsCallback)
            {
                DataMapping();
            }
        }

        protected abstract string QueryCommandString
        {
            get;
        }
        protected abstract SqlParameter[] QueryParameters
        {
            get;
        }

        private void DataMapping()
        {
            // Only the first row is used. Columns with no matching label are skipped, and a
            // matching control that is not an ASPxLabel makes the cast throw.
            using (SqlDataReader rdr = GlobalSqlHelper.GetSQLDataReader(QueryCommandString, QueryParameters))
            {
                if (rdr.Read())
                {
                    for (int i = 0; i < rdr.FieldCount; i++)
                    {
                        ASPxLabel label = (ASPxLabel)(Detailpanel.FindControl(string.Format("View_{0}", rdr.GetName(i))));
                        if (label != null)
                        {
                            // A database null becomes an empty string.
                            label.Text = rdr.GetValue(i).ToString();
                        }
                    }
                }
                rdr.Close();
            }
        }
    }

    public abstract class DetailEditPage : BasePage
    {        

        protected ASPxRoundPanel Detailpanel;
        /// <summary>
        /// Created with each page instance, so every request works on its own context.
        /// </summary>
        protected System.Data.Linq.DataContext DataSession=GlobalRunParms.GetDefaultDataContext();
        protected ASPxButton SubmitBtn;
        protected ActionType ModelAction
        {
            get
            {
                // Any KeyID value, even an empty one, means Update; the value itself is not
                // checked here.
                return Request.QueryString["KeyID"] != null ? ActionType.Update : ActionType.New;
            }
        }
        protected string KeyID
        {
            get
            {
                return Request.QueryString["KeyID"];
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Attached on every load, since handlers are not kept between requests.
            SubmitBtn.Click += new EventHandler(SubmitBtn_Click);
            // Load runs before postback events, so on a postback Model already holds the editor
            // values when SubmitBtn_Click runs.
            DataMapping(this.Page, Model);
        }
        void SubmitBtn_Click(object sender, EventArgs e)
        {
            try
            {
                string sMessage;
                if (ModelAction == ActionType.New)
                {
                    // Only new objects are queued for insert. An update relies on SubmitChanges
                    // writing the changes of a Model that DataSession already tracks.
                    DataSession.GetTable(Model.GetType()).InsertOnSubmit(Model);
                    sMessage = "新增成功！";
                }
                else 
                {
                    sMessage = "修改成功！";
                }
                DataSession.SubmitChanges();
                GlobalFunctions.AlertToUrl(sMessage, this.ScriptBackUrl);
            }
            catch (Exception ex)
            {
                // Errors show the exception message and go to the same return URL as success.
                GlobalFunctions.AlertToUrl(string.Format("操作发生错误{0}，请稍后重试！",ex.Message), this.ScriptBackUrl); 
            }
           
        }


        protected abstract object Model { get; }
        protected abstract string ScriptBackUrl { get; }

        
        private void DataMapping(Page page, object Model)
        {
           
         // Every public property is checked for a matching Edit_ editor; properties without one
         // are left alone.
         System.Reflection.PropertyInfo[] ArrProperties= Model.GetType().GetProperties();
         foreach (System.Reflection.PropertyInfo pi in ArrProperties)
         {
             ASPxEdit edit = (ASPxEdit)(Detailpanel.FindControl(string.Format("Edit_{0}", pi.Name)));
             if (edit != null) 
             {
                 if (page.IsPostBack || page.IsCallback)
                 {
                     object o;
                     // An empty editor on a nullable value type stores null. On a non-nullable
                     // property the conversions below run instead, so null becomes 0 for numbers
                     // and DateTime.MinValue for dates.
                     if (edit.Value == null && Nullable.GetUnderlyingType(pi.PropertyType) != null)
                     {
                         o = null;
                     }
                     else if (pi.PropertyType == typeof(int) || pi.PropertyType == typeof(int?))
                     {
                         o= Convert.ToInt32(edit.Value);
                     }
                     else if (pi.PropertyType == typeof(long) || pi.PropertyType == typeof(long?))
                     {
                         o = Convert.ToInt64(edit.Value); 
                     }
                     else if (pi.PropertyType == typeof(decimal) || pi.PropertyType == typeof(decimal?))
                     {
                         o = Convert.ToDecimal(edit.Value);
                     }
                     else if (pi.PropertyType == typeof(DateTime) || pi.PropertyType == typeof(DateTime?))
                     {
                         o = Convert.ToDateTime(edit.Value);
                     }
                     else
                     {
                         // Other types, such as strings and booleans, get the raw editor value. A
                         // value of the wrong type makes SetValue throw ArgumentException.
                         o = edit.Value;
                     }

                     pi.SetValue(Model, o, null);
                 }
                 else 
                 {
                     // On a first request without KeyID, the editors keep their own initial
                     // values.
                     if (ModelAction == ActionType.Update)
                     { 
                        edit.Value = pi.GetValue(Model, null);
                     } 
                 }
              }
            }
        }
    }
}
