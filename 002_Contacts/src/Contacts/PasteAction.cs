namespace Contacts
{
    /// <summary>
    /// What SpecialCharForm asks for the chosen characters: Insert puts them into the message.
    /// </summary>
    public enum PasteAction
    {
        Insert
    }
}
