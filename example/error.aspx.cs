/*
 * Error page whose only code gives BasePage the action ID "0".
 */
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 错误页：显示Session["errorDetail"]
    /// </summary>
    public class ErrorPage : BasePage
    {
        protected override string ActionID
        {
            get { return "0"; }
        }
    }
}
