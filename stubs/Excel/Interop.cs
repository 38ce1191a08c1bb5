// Stand-in for Microsoft Excel's object model (Microsoft.Office.Interop.Excel): only the interfaces and members
// the add-in calls. The in-memory implementation is in InMemory.cs.
namespace Microsoft.Office.Interop.Excel
{
    using System.Collections;

    public interface _Application
    {
        object ActiveSheet { get; }

        bool Interactive { get; set; }

        Workbook ActiveWorkbook { get; }

        object Selection { get; }
    }

    public interface Workbook
    {
        string Name { get; }

        Sheets Worksheets { get; }
    }

    public interface Sheets : IEnumerable
    {
        int Count { get; }

        /// <summary>A 1-based number or a sheet name.</summary>
        object this[object index] { get; }

        object Add(object Before = null, object After = null, object Count = null, object Type = null);
    }

    public interface Worksheet
    {
        string Name { get; set; }

        Range UsedRange { get; }

        Range Cells { get; }

        void Activate();
    }

    public interface Range : IEnumerable
    {
        /// <summary>One cell: its text or null. Several cells: object[,] with lower bounds 1.</summary>
        object Value2 { get; set; }

        int Row { get; }

        int Column { get; }

        Range Rows { get; }

        Range Columns { get; }

        int Count { get; }

        /// <summary>The cell at (row, column) counted from this range's top-left cell, 1-based.</summary>
        Range this[object row, object column] { get; }

        Worksheet Worksheet { get; }
    }
}
