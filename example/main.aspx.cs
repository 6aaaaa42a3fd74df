/*
 * Main page; its only code gives BasePage the action ID "-2".
 */
using Frame.Pages;

namespace Example
{
    /// <summary>
    /// 主页：登录后任何用户可打开
    /// </summary>
    public class MainPage : BasePage
    {
        protected override string ActionID
        {
            get { return "-2"; }
        }
    }
}
