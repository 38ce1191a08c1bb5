using Addins.Excel;
using System.Collections.Generic;

namespace Contacts
{
    /// <summary>
    /// The worksheet as the send form read it: its columns and its rows.
    /// </summary>
    class PhoneRepository
    {
        private readonly List<ColumnInfo> columns;

        internal List<RequestData> Rows { get; }

        internal PhoneRepository(List<ColumnInfo> columns, List<RequestData> rows)
        {
            this.columns = columns ?? new List<ColumnInfo>();
            Rows = rows ?? new List<RequestData>();
        }

        /// <summary>
        /// The sheet's columns.
        /// </summary>
        internal List<ColumnInfo> GetColumns()
        {
            return columns;
        }
    }
}
