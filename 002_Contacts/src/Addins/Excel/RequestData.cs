namespace Addins.Excel
{
    /// <summary>
    /// One row of the worksheet: the recipient's number and the row's cell texts, which fill the
    /// 《column》 placeholders.
    /// </summary>
    public class RequestData
    {
        /// <summary>
        /// Phone number as written in the sheet; it may contain '-'.
        /// </summary>
        public string PhoneNumber { get; set; }
        /// <summary>
        /// Overseas or unknown number.
        /// </summary>
        public bool IsOverseas;
        /// <summary>
        /// Selected: only selected rows are converted and charged.
        /// </summary>
        public bool Selected;
        /// <summary>
        /// Sheet row number (1-based).
        /// </summary>
        public int Row;
        /// <summary>
        /// The row's cell texts, in column order.
        /// </summary>
        public string[] Cells;
    }
}
