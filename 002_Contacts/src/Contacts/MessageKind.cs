namespace Contacts
{
    /// <summary>
    /// 단문 / 장문 / 멀티
    /// </summary>
    internal enum MessageKind
    {
        Sms,
        Lms,
        Mms
    }
}
