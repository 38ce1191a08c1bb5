namespace Addins.Excel
{
    /// <summary>
    /// One row's message after its placeholders were filled.
    /// </summary>
    public class ConvertedMessage
    {
        public string Text { get; set; }
        /// <summary>
        /// The row the message goes to; null when converted without a row.
        /// </summary>
        public RequestData Recipient { get; set; }
        /// <summary>
        /// A placeholder met an empty cell; reported once per calculation.
        /// </summary>
        public bool EmptyCellReplaced;
        /// <summary>
        /// Column placeholders were replaced.
        /// </summary>
        public bool ColumnsReplaced;
    }
}
