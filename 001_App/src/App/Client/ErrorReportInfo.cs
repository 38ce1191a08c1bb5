using System;

namespace App.Client
{
    /// <summary>
    /// Date of the last error report and the number sent on that date.
    /// </summary>
    public class ErrorReportInfo
    {
        public DateTime ReportTime { get; set; } = DateTime.MinValue;
        public int Count { get; set; }
    }
}
