namespace Contacts
{
    /// <summary>
    /// What SpecialCharForm asks for the chosen characters: A inserts them into the message.
    /// </summary>
    public enum PasteAction
    {
        A
    }
}
