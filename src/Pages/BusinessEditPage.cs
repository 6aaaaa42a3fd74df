/*
 * Base classes for grid editing pages. The derived page assigns gridView, and also LSMDSourceMain
 * when it filters. Grid texts and the command column are applied only on a first request that is
 * neither a postback nor a callback, while the grid event hooks are attached on every request. The
 * generic subclass registers its Selecting filter before the grid setup runs.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Linq;
using System.Linq.Expressions;
using System.Data.Linq;
using DevExpress.Data.Linq;
using DevExpress.Web.Data;
using DevExpress.Web.ASPxGridView;
using Frame.Global;

namespace Frame.Pages
{
    public abstract class BaseInfomationEditBasePage:BasePage
    {

        protected LinqServerModeDataSource LSMDSourceMain;
        protected ASPxGridView gridView;
        protected virtual bool IsAddCommandColumn
        { get { return true; } }


        protected override void OnLoad(EventArgs e)
        {
            if (!IsPostBack && !IsCallback)
                GlobalFunctions.SetGridView(gridView,IsAddCommandColumn);
            // Runs on every request because event handlers are not kept between requests.
            GlobalFunctions.AddGridViewEvent(gridView);
            base.OnLoad(e);
        }


    }

    public abstract class FliterBIEditBasePage<T>:BaseInfomationEditBasePage
        where T: class
    {
        protected abstract Func<T, bool> FliterExpression { get; }


        protected override void OnLoad(EventArgs e)
        {
            if (FliterExpression != null)
            {
                AddFliterSelectEvent(LSMDSourceMain, FliterExpression);
            }
            base.OnLoad(e);
        }

        protected void AddFliterSelectEvent(LinqServerModeDataSource Source, Func<T, bool> fun)
        {
            Source.Selecting += delegate(object sender, LinqServerModeDataSourceSelectEventArgs e)
            {
                // fun is a Func, not an Expression, so this Where is the in-memory LINQ one: table
                // rows are read and filtered in the application and then wrapped back with
                // AsQueryable.
                e.QueryableSource = GlobalRunParms.GetDefaultDataContext()
                    .GetTable<T>().Where(fun).AsQueryable();
            };
        }
    }


}
