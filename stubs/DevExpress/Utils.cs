// Stand-in for the DevExpress ASP.NET controls (DevExpress.Utils, DevExpress.Data):
// only the members that Frame calls.
namespace DevExpress.Utils
{
    /// <summary>
    /// 三态布尔值
    /// </summary>
    public enum DefaultBoolean
    {
        True,
        False,
        Default
    }
}

namespace DevExpress.Data
{
    /// <summary>
    /// 汇总方式
    /// </summary>
    public enum SummaryItemType
    {
        Sum,
        Count
    }
}
