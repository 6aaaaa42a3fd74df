/*
 * Defines a new/update action enum and a contract for pages editing one model.
 */
using System.Web;

namespace Frame.Pages
{
    public enum ActionType
    {
        New,
        Update
    }

    public interface IDetailEditManPage<T>
    {
        T Model { get; set; }
        string BackUrl { get; set; }
        string ScriptBackUrl { get; set; }
    }
}
