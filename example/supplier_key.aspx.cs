/*
 * Supplier edit page keyed by ?KeyID; it loads the supplier through LINQ once per page instance,
 * or starts a new one when no key is given.
 */
using System.Linq;
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 供应商（DetailEditPage）：?KeyID=编号 修改该供应商，没有时新增
    /// </summary>
    public class SupplierKeyPage : DetailEditPage
    {
        private Supplier mModel;

        protected override string ActionID
        {
            get { return "107"; }
        }

        protected override object Model
        {
            get
            {
                if (mModel == null)
                {
                    int id = KeyID == null ? 0 : int.Parse(KeyID);
                    // Single throws when no supplier has that id, and int.Parse throws on a
                    // non-numeric KeyID.
                    mModel = KeyID == null ? new Supplier() : DataSession.GetTable<Supplier>().Single(s => s.id == id);
                }
                return mModel;
            }
        }

        protected override string ScriptBackUrl
        {
            get { return "suppliers.aspx?all=1"; }
        }
    }
}
