/*
 * Callback that takes text, request data and an adjust flag, returning a ConvertedMessage.
 */
namespace Contacts
{
    public delegate Addins.Excel.ConvertedMessage RequestCallback(string text, Addins.Excel.RequestData data, bool adjust);
}
