/*
 * Commands that menu controls pass to a MenuActionHandler, such as Logout.
 */
namespace Addins.Excel
{
    public enum MenuAction
    {
        None, Home,
        Bank, Logout,
        RejectManager, Help,
        SettingsChanged, Notice,
        Deposit, Refresh,
        Options, Exit,
        Reset
    }
}
