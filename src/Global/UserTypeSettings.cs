/*
 * Declares three enumerations in Frame.Global: user categories, export document formats, and kinds
 * of user actions.
 */
using System.Web;

namespace Frame.Global
{
    public enum UserType
    {
        Customers,
        InnerUsers
    }

    public enum ExportType
    {
        Excel,
        Rtf,
        Pdf
    }

    public enum ActionType
    {
        Login,
        Logout,
        Delete,
        Update,
        Insert,
        Gen
    }
}
