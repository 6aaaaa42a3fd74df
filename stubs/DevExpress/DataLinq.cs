// Stand-in for the DevExpress ASP.NET controls (DevExpress.Data.Linq): the LINQ data source
// whose Selecting event hands it the rows to serve.
using System;
using System.Linq;
using System.Web.UI;

namespace DevExpress.Data.Linq
{
    public delegate void LinqServerModeDataSourceSelectEventHandler(object sender, LinqServerModeDataSourceSelectEventArgs e);

    /// <summary>
    /// 查询事件参数：处理者给出要提供的数据
    /// </summary>
    public class LinqServerModeDataSourceSelectEventArgs : EventArgs
    {
        public IQueryable QueryableSource { get; set; }
    }

    /// <summary>
    /// LINQ数据源
    /// </summary>
    public class LinqServerModeDataSource : Control
    {
        public event LinqServerModeDataSourceSelectEventHandler Selecting;
    }
}
