namespace Addins.Excel
{
    /// <summary>
    /// The send form, as the composer and preview panels see it.
    /// </summary>
    public interface IMessageSender
    {
        /// <summary>
        /// Fills the placeholders of text (null = the composer's text) for one row (may be null).
        /// </summary>
        ConvertedMessage ConvertMessage(string text, RequestData data, bool adjust);
        /// <summary>
        /// Shows the cost of sending.
        /// </summary>
        void ShowCost();
        /// <summary>
        /// Sends.
        /// </summary>
        void Send();
    }
}
