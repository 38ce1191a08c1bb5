// Stand-in for Microsoft Excel: an in-memory workbook behind the Microsoft.Office.Interop.Excel interfaces.
// Cell values are kept as text, as read from a CSV (no number conversion). Used by stubs/ExcelHost.
namespace ExcelStub
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting;
    using System.Text;
    using Microsoft.Office.Interop.Excel;

    /// <summary>
    /// Base class that makes a sheet a COM object under Mono, so that Marshal.ReleaseComObject(sheet) works as
    /// with Excel. Mono builds such objects behind a proxy: inside the sheet's own methods "this" is not that
    /// object, so the sheet hands out its proxy (self) instead; and its public members are virtual because a
    /// non-virtual call the compiler emits without a null check (x?.M()) would skip the proxy.
    /// </summary>
    [ComImport, Guid("6F1E2B7C-3D4A-4E59-8A6B-2C9D0E1F3A57")]
    public class ComObject
    {
    }

    public class ExcelApplication : _Application
    {
        private bool interactive = true;

        public MemoryWorkbook ActiveWorkbook { get; set; }

        Workbook _Application.ActiveWorkbook => ActiveWorkbook;

        public object ActiveSheet => MemoryWorksheet.Out(ActiveWorkbook?.ActiveWorksheet);

        public object Selection => ActiveWorkbook?.ActiveWorksheet?.Selection;

        /// <summary>Set by the host: true while the user edits a cell; Interactive can't be set then (as in Excel).</summary>
        public Func<bool> IsEditing { get; set; }

        public bool Interactive
        {
            get => interactive;
            set
            {
                if (IsEditing?.Invoke() == true)
                    throw new COMException("Exception from HRESULT: 0x800AC472", unchecked((int)0x800AC472));
                interactive = value;
            }
        }
    }

    public class MemoryWorkbook : Workbook
    {
        private readonly List<MemoryWorksheet> sheets = new List<MemoryWorksheet>();

        public MemoryWorkbook(string name)
        {
            Name = name;
            Worksheets = new MemorySheets(this);
        }

        public string Name { get; }

        public Sheets Worksheets { get; }

        public IReadOnlyList<MemoryWorksheet> SheetList => sheets;

        public MemoryWorksheet ActiveWorksheet { get; internal set; }

        /// <summary>A workbook of one sheet per CSV file, named after the first file; with no file, "Book1" with "Sheet1".</summary>
        public static MemoryWorkbook Open(params string[] csvPaths)
        {
            if (csvPaths == null || csvPaths.Length == 0)
            {
                var empty = new MemoryWorkbook("Book1");
                empty.ActiveWorksheet = empty.InsertSheet(0, "Sheet1");
                return empty;
            }
            var book = new MemoryWorkbook(Path.GetFileName(csvPaths[0]));
            foreach (var path in csvPaths)
                book.LoadCsv(path);
            book.ActiveWorksheet = book.sheets[0];
            return book;
        }

        /// <summary>Adds a sheet at the end, named after the file, holding the CSV's text.</summary>
        public MemoryWorksheet LoadCsv(string path)
        {
            var name = Path.GetFileNameWithoutExtension(path);
            if (name.Length > 31)
                name = name.Substring(0, 31);
            var unique = name;
            for (var n = 2; Find(unique) != null; n++)
                unique = string.Format("{0} ({1})", name, n);
            var sheet = InsertSheet(sheets.Count, unique);
            sheet.LoadCsv(path);
            if (ActiveWorksheet == null)
                ActiveWorksheet = sheet;
            return sheet;
        }

        public MemoryWorksheet Find(string name)
        {
            return sheets.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal int IndexOf(object sheet)
        {
            return sheets.FindIndex(s => ReferenceEquals(s, sheet));
        }

        internal MemoryWorksheet InsertSheet(int index, string name)
        {
            if (name == null)
            {
                var n = sheets.Count + 1;
                while (Find("Sheet" + n) != null)
                    n++;
                name = "Sheet" + n;
            }
            var sheet = MemoryWorksheet.Create(this, name);
            sheets.Insert(index, sheet);
            return sheet;
        }
    }

    internal sealed class MemorySheets : Sheets
    {
        private readonly MemoryWorkbook book;

        internal MemorySheets(MemoryWorkbook book)
        {
            this.book = book;
        }

        public int Count => book.SheetList.Count;

        public object this[object index]
        {
            get
            {
                MemoryWorksheet sheet = null;
                if (index is string name)
                    sheet = book.Find(name);
                else if (index != null && !(index is Missing))
                {
                    var i = Convert.ToInt32(index, CultureInfo.InvariantCulture);
                    if (i >= 1 && i <= Count)
                        sheet = book.SheetList[i - 1];
                }
                if (sheet == null)
                    throw new COMException("Invalid index. (Exception from HRESULT: 0x8002000B (DISP_E_BADINDEX))", unchecked((int)0x8002000B));
                return MemoryWorksheet.Out(sheet);
            }
        }

        /// <summary>New empty sheets named "Sheet&lt;n&gt;", before Before, after After, or else after the active sheet; the last one becomes active.</summary>
        public object Add(object Before = null, object After = null, object Count = null, object Type = null)
        {
            int index;
            if (Given(Before))
                index = book.IndexOf(Before);
            else if (Given(After))
                index = book.IndexOf(After) + 1;
            else
                index = book.IndexOf(book.ActiveWorksheet) + 1;
            if (index < 0 || (Given(After) && index == 0))
                throw new COMException("Add method of Sheets class failed", unchecked((int)0x800A03EC));
            var count = Given(Count) ? Convert.ToInt32(Count, CultureInfo.InvariantCulture) : 1;
            MemoryWorksheet sheet = null;
            for (var i = 0; i < count; i++)
                sheet = book.InsertSheet(index + i, null);
            book.ActiveWorksheet = sheet;
            return MemoryWorksheet.Out(sheet);
        }

        public IEnumerator GetEnumerator()
        {
            foreach (var sheet in new List<MemoryWorksheet>(book.SheetList))
                yield return MemoryWorksheet.Out(sheet);
        }

        private static bool Given(object arg)
        {
            return arg != null && !(arg is Missing);
        }
    }

    public class MemoryWorksheet : ComObject, Worksheet
    {
        public const int MaxRows = 1048576;
        public const int MaxColumns = 16384;

        private static FieldInfo refCount;
        private readonly List<List<string>> rows = new List<List<string>>();
        private int lastRow;
        private int lastColumn;
        private bool extentDirty;
        private string name;
        private MemoryWorksheet self;
        private Range selection;

        static MemoryWorksheet()
        {
            ExtensibleClassFactory.RegisterObjectCreationCallback(p => Marshal.GetIUnknownForObject(new object()));
        }

        private MemoryWorksheet(MemoryWorkbook book, string name)
        {
            Workbook = book;
            this.name = name;
        }

        internal static MemoryWorksheet Create(MemoryWorkbook book, string name)
        {
            var sheet = new MemoryWorksheet(book, name);
            sheet.SetSelf(sheet);
            AddRef(sheet, -1);
            return sheet;
        }

        /// <summary>Hands a sheet to the add-in: as with Excel's interop, each hand-out adds one to the COM reference count.</summary>
        internal static object Out(MemoryWorksheet sheet)
        {
            AddRef(sheet, 1);
            return sheet;
        }

        private static void AddRef(MemoryWorksheet sheet, int delta)
        {
            if (sheet == null || !RemotingServices.IsTransparentProxy(sheet))
                return;
            var proxy = RemotingServices.GetRealProxy(sheet);
            refCount = refCount ?? proxy.GetType().GetField("ref_count", BindingFlags.Instance | BindingFlags.NonPublic);
            refCount?.SetValue(proxy, (int)refCount.GetValue(proxy) + delta);
        }

        private void SetSelf(MemoryWorksheet proxy)
        {
            self = proxy;
        }

        public virtual MemoryWorkbook Workbook { get; }

        public virtual string Name
        {
            get => name;
            set
            {
                var other = Workbook.Find(value);
                if (other != null && !ReferenceEquals(other, self))
                    throw new COMException("That name is already taken.", unchecked((int)0x800A03EC));
                name = value;
            }
        }

        public virtual Range UsedRange => GetRange(1, 1, Math.Max(LastRow, 1), Math.Max(LastColumn, 1));

        public virtual Range Cells => GetRange(1, 1, MaxRows, MaxColumns);

        public virtual void Activate()
        {
            Workbook.ActiveWorksheet = self;
        }

        /// <summary>The sheet's selected range (A1 until the host sets one); _Application.Selection of the active sheet.</summary>
        public virtual Range Selection
        {
            get => selection ?? GetRange(1, 1, 1, 1);
            set => selection = value;
        }

        public virtual Range GetRange(int row1, int column1, int row2, int column2)
        {
            return new MemoryRange(self, row1, column1, row2, column2);
        }

        /// <summary>Last row holding a value (0 when the sheet is empty).</summary>
        public virtual int LastRow
        {
            get
            {
                UpdateExtent();
                return lastRow;
            }
        }

        public virtual int LastColumn
        {
            get
            {
                UpdateExtent();
                return lastColumn;
            }
        }

        public virtual string GetCell(int row, int column)
        {
            if (row < 1 || row > rows.Count)
                return null;
            var cells = rows[row - 1];
            return column >= 1 && column <= cells.Count ? cells[column - 1] : null;
        }

        /// <summary>Sets a cell's text; null or "" empties it.</summary>
        public virtual void SetCell(int row, int column, string value)
        {
            if (row < 1 || row > MaxRows || column < 1 || column > MaxColumns)
                throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));
            if (string.IsNullOrEmpty(value))
            {
                if (GetCell(row, column) == null)
                    return;
                value = null;
                extentDirty = true;
            }
            else
            {
                lastRow = Math.Max(lastRow, row);
                lastColumn = Math.Max(lastColumn, column);
            }
            while (rows.Count < row)
                rows.Add(new List<string>());
            var cells = rows[row - 1];
            while (cells.Count < column)
                cells.Add(null);
            cells[column - 1] = value;
        }

        private void UpdateExtent()
        {
            if (!extentDirty)
                return;
            lastRow = lastColumn = 0;
            for (var r = 0; r < rows.Count; r++)
            {
                var c = rows[r].FindLastIndex(v => v != null) + 1;
                if (c > 0)
                {
                    lastRow = r + 1;
                    lastColumn = Math.Max(lastColumn, c);
                }
            }
            extentDirty = false;
        }

        /// <summary>Replaces the sheet's cells with a CSV file's text (UTF-8, UTF-16 with BOM, else CP949).</summary>
        public virtual void LoadCsv(string path)
        {
            var bytes = File.ReadAllBytes(path);
            string text;
            if (bytes.Length >= 2 && ((bytes[0] == 0xFF && bytes[1] == 0xFE) || (bytes[0] == 0xFE && bytes[1] == 0xFF)))
                text = new StreamReader(new MemoryStream(bytes), true).ReadToEnd();
            else
            {
                try
                {
                    text = new UTF8Encoding(false, true).GetString(bytes);
                }
                catch (DecoderFallbackException)
                {
                    text = Encoding.GetEncoding(949).GetString(bytes);
                }
                text = text.TrimStart('\uFEFF');
            }
            rows.Clear();
            lastRow = lastColumn = 0;
            var row = 1;
            foreach (var fields in ParseCsv(text))
            {
                for (var c = 0; c < fields.Count; c++)
                    SetCell(row, c + 1, fields[c]);
                row++;
            }
        }

        /// <summary>Writes A1 to the last used cell as UTF-8 CSV (with BOM, as Excel does).</summary>
        public virtual void SaveCsv(string path)
        {
            var sb = new StringBuilder();
            for (var r = 1; r <= LastRow; r++)
            {
                for (var c = 1; c <= LastColumn; c++)
                {
                    var v = GetCell(r, c) ?? "";
                    if (c > 1)
                        sb.Append(',');
                    if (v.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
                        v = "\"" + v.Replace("\"", "\"\"") + "\"";
                    sb.Append(v);
                }
                sb.Append("\r\n");
            }
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(true));
        }

        private static List<List<string>> ParseCsv(string text)
        {
            var result = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            var pending = false;
            for (var i = 0; i < text.Length; i++)
            {
                var ch = text[i];
                if (quoted)
                {
                    if (ch != '"')
                        field.Append(ch);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else
                        quoted = false;
                }
                else if (ch == '"')
                {
                    quoted = pending = true;
                }
                else if (ch == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                    pending = true;
                }
                else if (ch == '\r' || ch == '\n')
                {
                    if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    result.Add(row);
                    row = new List<string>();
                    pending = false;
                }
                else
                {
                    field.Append(ch);
                    pending = true;
                }
            }
            if (pending)
            {
                row.Add(field.ToString());
                result.Add(row);
            }
            return result;
        }
    }

    /// <summary>A block of cells; Rows/Columns views count and enumerate rows/columns instead of cells.</summary>
    internal sealed class MemoryRange : Range
    {
        internal enum Kind { Cells, Rows, Columns }

        private readonly MemoryWorksheet sheet;
        private readonly int row1, column1, row2, column2;
        private readonly Kind kind;

        internal MemoryRange(MemoryWorksheet sheet, int row1, int column1, int row2, int column2, Kind kind = Kind.Cells)
        {
            this.sheet = sheet;
            this.row1 = row1;
            this.column1 = column1;
            this.row2 = row2;
            this.column2 = column2;
            this.kind = kind;
        }

        public int Row => row1;

        public int Column => column1;

        public Range Rows => new MemoryRange(sheet, row1, column1, row2, column2, Kind.Rows);

        public Range Columns => new MemoryRange(sheet, row1, column1, row2, column2, Kind.Columns);

        public int Count => kind == Kind.Rows ? row2 - row1 + 1 : kind == Kind.Columns ? column2 - column1 + 1 : checked((row2 - row1 + 1) * (column2 - column1 + 1));

        public Worksheet Worksheet => (Worksheet)MemoryWorksheet.Out(sheet);

        public Range this[object row, object column] => Cell(row1 + ToIndex(row, false) - 1, column1 + ToIndex(column, true) - 1);

        /// <summary>Get: text or null for one cell, else object[,] from [1,1]. Set: a 2-D array writes its block from the top-left cell; anything else fills the range.</summary>
        public object Value2
        {
            get
            {
                if (row1 == row2 && column1 == column2)
                    return sheet.GetCell(row1, column1);
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { row2 - row1 + 1, column2 - column1 + 1 }, new[] { 1, 1 });
                for (var r = row1; r <= row2; r++)
                    for (var c = column1; c <= column2; c++)
                        values[r - row1 + 1, c - column1 + 1] = sheet.GetCell(r, c);
                return values;
            }
            set
            {
                if (value is Array block && block.Rank == 2)
                {
                    int lr = block.GetLowerBound(0), lc = block.GetLowerBound(1);
                    for (var r = 0; r < block.GetLength(0); r++)
                        for (var c = 0; c < block.GetLength(1); c++)
                            sheet.SetCell(row1 + r, column1 + c, Text(block.GetValue(lr + r, lc + c)));
                    return;
                }
                var text = Text(value);
                var lastRow = text == null ? Math.Min(row2, sheet.LastRow) : row2;
                var lastColumn = text == null ? Math.Min(column2, sheet.LastColumn) : column2;
                for (var r = row1; r <= lastRow; r++)
                    for (var c = column1; c <= lastColumn; c++)
                        sheet.SetCell(r, c, text);
            }
        }

        public IEnumerator GetEnumerator()
        {
            if (kind == Kind.Rows)
            {
                for (var r = row1; r <= row2; r++)
                    yield return new MemoryRange(sheet, r, column1, r, column2);
            }
            else if (kind == Kind.Columns)
            {
                for (var c = column1; c <= column2; c++)
                    yield return new MemoryRange(sheet, row1, c, row2, c);
            }
            else
            {
                for (var r = row1; r <= row2; r++)
                    for (var c = column1; c <= column2; c++)
                        yield return Cell(r, c);
            }
        }

        private Range Cell(int row, int column)
        {
            if (row < 1 || row > MemoryWorksheet.MaxRows || column < 1 || column > MemoryWorksheet.MaxColumns)
                throw new COMException("Exception from HRESULT: 0x800A03EC", unchecked((int)0x800A03EC));
            return new MemoryRange(sheet, row, column, row, column);
        }

        private static int ToIndex(object index, bool column)
        {
            if (column && index is string letters && letters.Length > 0 && !char.IsDigit(letters[0]))
                return CellAddress.ColumnNumber(letters);
            return Convert.ToInt32(index, CultureInfo.InvariantCulture);
        }

        private static string Text(object value)
        {
            var text = value as string ?? Convert.ToString(value, CultureInfo.InvariantCulture);
            return string.IsNullOrEmpty(text) ? null : text;
        }
    }

    public static class CellAddress
    {
        /// <summary>1 → "A", 27 → "AA".</summary>
        public static string ColumnName(int column)
        {
            var name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        /// <summary>"A" → 1, "AA" → 27.</summary>
        public static int ColumnNumber(string name)
        {
            var n = 0;
            foreach (var ch in name.ToUpperInvariant())
                n = n * 26 + (ch - 'A' + 1);
            return n;
        }
    }
}
