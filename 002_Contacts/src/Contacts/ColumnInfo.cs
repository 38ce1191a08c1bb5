namespace Contacts
{
    /// <summary>
    /// One column of the worksheet, offered as a 《column》 placeholder.
    /// </summary>
    class ColumnInfo
    {
        /// <summary>
        /// Column number (1-based); 0 marks the "선택" prompt.
        /// </summary>
        internal int Number;
        /// <summary>
        /// Header text, the name used inside 《》.
        /// </summary>
        internal string Header;
        /// <summary>
        /// Second text shown beside the header (e.g. the column letter).
        /// </summary>
        internal string Letter;

        public override string ToString()
        {
            return Header ?? "";
        }
    }
}
