/*
 * Keeps a copy of a master-detail page's model and return URLs in the session, one slot per T.
 * Each slot is keyed by T's short name plus "_#*Model", so T named Order uses "Order_#*Model".
 * Current returns the stored copy, or builds one from the current page when that page implements
 * IDetailEditManPage<T> and has a model. UpdateCurrent replaces the slot, and Clear empties it so
 * that the next Current read rebuilds it.
 */
using System.Web;
using System.Data.Linq;
using System.Linq.Expressions;
using Frame.Global;
using DevExpress.Web.ASPxEditors;
using DevExpress.Web.ASPxGridView;
using Frame.BaseModel;

namespace Frame.Pages
{
    /// <summary>
    /// 主明细编辑页面的参考上下文管理器
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class RefrenceContext<T>:IDetailEditManPage<T>
    {
        private RefrenceContext()
        {
        }

        public T Model { get; set; }
        public string BackUrl { get; set; }
        public string ScriptBackUrl { get; set; }

        public static RefrenceContext<T> Current
        {
            get
            {
                // Requires the current handler to be a Page; the cast throws otherwise.
                System.Web.UI.Page _nowPage = (System.Web.UI.Page)HttpContext.Current.Handler;

                if (_nowPage.Session[string.Format("{0}_#*Model", typeof(T).Name)] != null)
                {
                    RefrenceContext<T> rc = _nowPage.Session[string.Format("{0}_#*Model", typeof(T).Name)] as RefrenceContext<T>;

                    // A slot holding some other type yields null and is left as it is.
                    if (rc != null)
                    {
                        return rc;
                    }
                    return null;
                }

                //初始化为原创对象
                if (HttpContext.Current.Handler != null && HttpContext.Current.Handler is IDetailEditManPage<T>)
                {
                    if ((_nowPage as IDetailEditManPage<T>).Model != null)
                    {
                        _nowPage.Session[string.Format("{0}_#*Model", typeof(T).Name)] = RefrenceContext<T>.Copy(_nowPage as IDetailEditManPage<T>);
                        return _nowPage.Session[string.Format("{0}_#*Model", typeof(T).Name)] as RefrenceContext<T>;
                    }
                    return null;
                }
                return null;
            }
        }

        public static void UpdateCurrent(IDetailEditManPage<T> NewContext)
        {
            System.Web.UI.Page _nowPage = (System.Web.UI.Page)HttpContext.Current.Handler;

            _nowPage.Session[string.Format("{0}_#*Model", typeof(T).Name)] = RefrenceContext<T>.Copy(NewContext);
        }

        public static RefrenceContext<T> Copy(IDetailEditManPage<T> Source)
        {
            RefrenceContext<T> rc = new RefrenceContext<T>();

            rc.BackUrl = Source.BackUrl;
            rc.ScriptBackUrl = Source.ScriptBackUrl;
            // Copy takes the three values from Source. The private constructor makes Copy the only
            // way to create an instance.
            rc.Model = Source.Model;

            return rc;
        }

        public static void Clear()
        {
            System.Web.UI.Page _nowPage = (System.Web.UI.Page)HttpContext.Current.Handler;

            _nowPage.Session[string.Format("{0}_#*Model", typeof(T).Name)] = null;
        }
    }
}
