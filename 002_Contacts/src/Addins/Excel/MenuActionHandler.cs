namespace Addins.Excel
{
    public delegate void MenuActionHandler(MenuAction _type_, object _info_);
}
