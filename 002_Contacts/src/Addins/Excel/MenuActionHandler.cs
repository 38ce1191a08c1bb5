/*
 * Callback taking a MenuAction and an info object; SideMenuPanel passes null.
 */
namespace Addins.Excel
{
    public delegate void MenuActionHandler(MenuAction action, object info);
}
