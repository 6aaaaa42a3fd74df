/*
 * Gates each request on login and permission by the derived page's ActionID, and offers a helper
 * that streams a DataSet to the browser. An ActionID of "0" skips all checks. Otherwise a user who
 * is not logged in goes to the login page and administrators pass. For other users "-1" is
 * refused, "-2" is admitted, and any other ID is checked with FUser.Current.CheckActionAllow.
 * Refusals and errors store a message in Session["errorDetail"] and redirect to the error page.
 */
using System;
using System.Text;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Frame.BaseModel;
using Frame.Global;

/// <summary>
/// Summary description for BasePage
/// </summary>
namespace Frame.Pages
{
    public abstract class BasePage : System.Web.UI.Page
    {
        protected abstract string ActionID
        {
            get;
        }
        protected bool GlobalIsActionAllow
        {
            get
            {
                // Evaluated afresh on each access, with ActionID as the permission key.
                return FUser.Current.CheckActionAllow(this.ActionID);
            }
        }
        public bool GlobalIsLogin
        {
            get
            {
                return FUser.Current.IsLogin;
            }
        }

        protected virtual void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (this.ActionID != "0")
                {
                    if (!this.GlobalIsLogin)
                    {
                        Response.Redirect(GlobalRunParms.LoginPagePath);
                    }
                    else
                    {
                        if (!FUser.Current.IsAdmin)
                        {
                            if (this.ActionID == "-1")
                            {
                                Session["errorDetail"] = "您没有使用此功能的权限！";
                                Response.Redirect(GlobalRunParms.ErrorPagePath);
                            }
                            else if (this.ActionID == "-2")
                            {

                            }
                            else
                            {
                                if (!this.GlobalIsActionAllow)
                                {
                                    Session["errorDetail"] = "您没有使用此功能的权限！";
                                    Response.Redirect(GlobalRunParms.ErrorPagePath);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                // Response.Redirect ends the request by throwing ThreadAbortException. Rethrowing
                // it keeps a normal redirect from being caught below and sent to the error page.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, for example in the FUser lookups, shows its message on the
                // error page.
                Session["errorDetail"] = ex.Message;
                Response.Redirect(GlobalRunParms.ErrorPagePath);
            }
        }


        public  void CreateExcel(DataSet ds, string typeid,string FileName)
        {
            HttpResponse myResponse;
            myResponse = Page.Response;
            // Text is written as GB2312, and the attachment header makes the browser download it
            // under FileName.
            myResponse.ContentEncoding = System.Text.Encoding.GetEncoding("GB2312");
            myResponse.AppendHeader("Content-Disposition", "attachment;filename=" + FileName);
            string strCaption;
            string strData;
            int i;
            DataTable mytable = ds.Tables[0];
            // An empty filter selects every row in table order.
            DataRow[] dr = mytable.Select("");
            if (typeid == "1")
            {
                // When typeid is "1", the output is tab-separated text with captions first and
                // each row on its own line. Tabs or line breaks inside values are written
                // unchanged.
                for (i = 0; i <= mytable.Columns.Count - 1; i++)//输出标题 
                {
                    if (i == mytable.Columns.Count - 1)
                    {
                        strCaption = mytable.Columns[i].Caption.ToString() + "\n";
                    }
                    else
                    { strCaption = mytable.Columns[i].Caption.ToString() + "\t"; }
                    myResponse.Write(strCaption);
                }
                foreach (DataRow d in dr)  //输出数据   
                {
                    for (i = 0; i <= mytable.Columns.Count - 1; i++)
                    {
                        if (i == mytable.Columns.Count - 1)
                        {
                            strData = d[i].ToString() + "\n";
                        }
                        else
                        {
                            strData = d[i].ToString() + "\t";
                        }
                        myResponse.Write(strData);
                    }
                }
            }
            else if (typeid == "2")
            {
                // When typeid is "2", the DataSet is sent as XML; any other typeid sends only the
                // headers.
                myResponse.Write(ds.GetXml());
            }
            // End stops the page, so no page markup follows the data.
            myResponse.End();
        }

    }
   
}
