namespace Contacts
{
    public delegate Addins.Excel.ConvertedMessage RequestCallback(string _text_, Addins.Excel.RequestData style, bool _adjust_size_);
}
