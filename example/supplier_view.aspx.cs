/*
 * Supplier view page that reads one ex_suppliers row by the id query value.
 */
using System.Data.SqlClient;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 查看供应商（DetailViewPage）：?id=编号
    /// </summary>
    public class SupplierViewPage : DetailViewPage
    {
        protected override string ActionID
        {
            get { return "108"; }
        }

        protected override string QueryCommandString
        {
            get { return "select * from ex_suppliers where id = @id"; }
        }

        protected override SqlParameter[] QueryParameters
        {
            // A missing id gives 0; a non-numeric one throws FormatException.
            get { return new[] { new SqlParameter("@id", int.Parse(Request.QueryString["id"] ?? "0")) }; }
        }
    }
}
