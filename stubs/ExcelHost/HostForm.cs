// Stand-in for Excel as a program (with Add-in Express loading the add-in into it): a window over an in-memory
// workbook of CSV files. It creates the add-in's modules the way the framework does, shows their ribbon tabs and
// their Cell/Row/Column context-menu items, and raises the buttons' events when they are clicked.
// Start: mono ExcelHost.exe <workbook.csv> [more.csv...]
namespace ExcelHost
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using AddinExpress.MSO;
    using ExcelStub;
    using Range = Microsoft.Office.Interop.Excel.Range;

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            using (var host = new HostForm())
            {
                try
                {
                    host.OpenWorkbook(args);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Excel", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    host.OpenWorkbook();
                }
                Application.Run(host);
            }
        }
    }

    public class HostForm : Form
    {
        private const int GroupHeight = 98;
        private readonly List<ADXAddinModule> modules = new List<ADXAddinModule>();
        private readonly List<string> loadErrors = new List<string>();
        private readonly TabControl ribbon = new TabControl();
        private readonly DataGridView grid = new SheetGrid();
        private readonly ToolStrip sheetTabs = new ToolStrip();
        private readonly ToolStripLabel addressLabel = new ToolStripLabel { Alignment = ToolStripItemAlignment.Right };
        private readonly ToolTip toolTip = new ToolTip();
        private ContextMenuStrip contextMenu;
        private MemoryWorksheet shownSheet;
        private bool updating;

        /// <summary>Loads the add-in modules of <paramref name="addinAssembly"/> (default: the assembly "Bririnor.Addin").</summary>
        public HostForm(Assembly addinAssembly = null)
        {
            Excel = new ExcelApplication { IsEditing = () => grid.IsCurrentCellInEditMode };
            BuildWindow();
            try
            {
                LoadAddins(addinAssembly ?? Assembly.Load("Bririnor.Addin"));
            }
            catch (Exception ex)
            {
                loadErrors.Add(ex.ToString());
                Console.Error.WriteLine(ex);
            }
            BuildRibbon();
            RefreshView();
        }

        /// <summary>The Excel application object the add-in modules are handed.</summary>
        public ExcelApplication Excel { get; }

        public MemoryWorkbook Workbook => Excel.ActiveWorkbook;

        public IReadOnlyList<ADXAddinModule> Modules => modules;

        /// <summary>Errors met while loading add-in modules (type name and exception).</summary>
        public IReadOnlyList<string> LoadErrors => loadErrors;

        public IEnumerable<ADXRibbonButton> RibbonButtons => Components<ADXRibbonTab>().SelectMany(t => t.Controls).SelectMany(g => g.Controls);

        /// <summary>The items the add-in puts in Excel's context menu "Cell", "Row" or "Column".</summary>
        public IEnumerable<ADXCommandBarButton> ContextMenuItems(string commandBarName)
        {
            return Components<ADXContextMenu>().Where(m => string.Equals(m.CommandBarName, commandBarName, StringComparison.OrdinalIgnoreCase)).SelectMany(m => m.Controls);
        }

        /// <summary>Opens the CSV files as one workbook, a sheet per file (no file: an empty "Book1").</summary>
        public void OpenWorkbook(params string[] csvPaths)
        {
            OnUi(() =>
            {
                var book = MemoryWorkbook.Open(csvPaths);
                CloseWorkbook();
                Excel.ActiveWorkbook = book;
                RefreshView();
            });
        }

        public void ActivateSheet(string name)
        {
            OnUi(() =>
            {
                FindSheet(name).Activate();
                RefreshView();
            });
        }

        /// <summary>Selects on the active sheet "B2", "A2:C5", rows "3:5" or columns "B:C" (rows and columns as far as the sheet is used).</summary>
        public void Select(string address)
        {
            OnUi(() =>
            {
                if (shownSheet == null)
                    throw new InvalidOperationException("No workbook is open");
                var parts = address.ToUpperInvariant().Split(':').Select(p => Regex.Match(p.Trim().Replace("$", ""), "^([A-Z]*)([0-9]*)$")).ToArray();
                if (parts.Length > 2 || parts.Any(m => !m.Success || m.Length == 0))
                    throw new ArgumentException("Bad address: " + address);
                var first = parts[0];
                var last = parts[parts.Length - 1];
                int Column(Match m) => m.Groups[1].Length > 0 ? CellAddress.ColumnNumber(m.Groups[1].Value) : 0;
                int Row(Match m) => m.Groups[2].Length > 0 ? int.Parse(m.Groups[2].Value) : 0;
                int r1 = Row(first), r2 = Row(last), c1 = Column(first), c2 = Column(last);
                if (c1 == 0 && c2 == 0)
                {
                    c1 = 1;
                    c2 = Math.Max(shownSheet.LastColumn, 1);
                }
                if (r1 == 0 && r2 == 0)
                {
                    r1 = 1;
                    r2 = Math.Max(shownSheet.LastRow, 1);
                }
                if (r1 == 0 || r2 == 0 || c1 == 0 || c2 == 0)
                    throw new ArgumentException("Bad address: " + address);
                SelectCells(Math.Min(r1, r2), Math.Min(c1, c2), Math.Max(r1, r2), Math.Max(c1, c2));
            });
        }

        /// <summary>Clicks the ribbon button with this Id or caption, as the user does.</summary>
        public void ClickRibbonButton(string idOrCaption)
        {
            var button = RibbonButtons.FirstOrDefault(b => b.Id == idOrCaption) ?? RibbonButtons.FirstOrDefault(b => b.Caption == idOrCaption);
            if (button == null)
                throw new ArgumentException("No ribbon button " + idOrCaption);
            OnUi(() => RunAddin(button.PerformClick));
        }

        /// <summary>Clicks an add-in item of the context menu "Cell", "Row" or "Column" (on the current selection).</summary>
        public void ClickContextMenuItem(string commandBarName, string caption)
        {
            var item = ContextMenuItems(commandBarName).FirstOrDefault(b => b.Caption == caption);
            if (item == null)
                throw new ArgumentException(string.Format("No item {0} in the {1} menu", caption, commandBarName));
            OnUi(() => RunAddin(item.PerformClick));
        }

        /// <summary>A sheet's cells from A1 to its last used cell, [row - 1][column - 1]; null for empty cells.</summary>
        public string[][] ReadSheet(string sheetName = null)
        {
            var sheet = sheetName == null ? Workbook.ActiveWorksheet : FindSheet(sheetName);
            return Enumerable.Range(1, sheet.LastRow).Select(r => Enumerable.Range(1, sheet.LastColumn).Select(c => sheet.GetCell(r, c)).ToArray()).ToArray();
        }

        public void SaveSheetAsCsv(string path)
        {
            OnUi(() => Workbook.ActiveWorksheet.SaveCsv(path));
        }

        /// <summary>Shows the workbook as it is now: sheet tabs, the active sheet and its selection.</summary>
        public void RefreshView()
        {
            OnUi(() =>
            {
                var book = Workbook;
                Text = (book == null ? "" : book.Name + " - ") + "Excel";
                sheetTabs.Items.Clear();
                foreach (var sheet in book?.SheetList ?? new MemoryWorksheet[0])
                {
                    var tab = new ToolStripButton(sheet.Name) { Checked = ReferenceEquals(sheet, book.ActiveWorksheet) };
                    tab.Click += (s, e) => ActivateSheet(sheet.Name);
                    sheetTabs.Items.Add(tab);
                }
                sheetTabs.Items.Add(addressLabel);
                var active = book?.ActiveWorksheet;
                updating = true;
                try
                {
                    if (!ReferenceEquals(active, shownSheet))
                    {
                        shownSheet = active;
                        grid.RowCount = 0;
                        grid.ColumnCount = 0;
                        if (active != null)
                        {
                            var selection = active.Selection;
                            SelectCells(selection.Row, selection.Column, selection.Row + selection.Rows.Count - 1, selection.Column + selection.Columns.Count - 1);
                        }
                    }
                    else if (active != null)
                    {
                        FitGrid(active.LastRow, active.LastColumn);
                    }
                }
                finally
                {
                    updating = false;
                }
                ShowAddress();
                grid.Invalidate();
            });
        }

        private void BuildWindow()
        {
            Size = new Size(1000, 700);
            StartPosition = FormStartPosition.CenterScreen;
            var menu = new MenuStrip();
            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open…", null, (s, e) => OpenFromDialog());
            file.DropDownItems.Add("Save sheet as CSV…", null, (s, e) => SaveFromDialog());
            file.DropDownItems.Add(new ToolStripSeparator());
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            menu.Items.Add(file);
            ribbon.Dock = DockStyle.Top;
            ribbon.Height = GroupHeight + 30;
            sheetTabs.Dock = DockStyle.Bottom;
            sheetTabs.GripStyle = ToolStripGripStyle.Hidden;
            grid.Dock = DockStyle.Fill;
            grid.VirtualMode = true;
            grid.AllowUserToAddRows = false;
            grid.AllowUserToDeleteRows = false;
            grid.AllowUserToResizeRows = false;
            grid.SelectionMode = DataGridViewSelectionMode.CellSelect;
            grid.RowHeadersWidth = 60;
            grid.BackgroundColor = SystemColors.Window;
            grid.CellValueNeeded += (s, e) => e.Value = shownSheet?.GetCell(e.RowIndex + 1, e.ColumnIndex + 1);
            grid.CellValuePushed += (s, e) => shownSheet?.SetCell(e.RowIndex + 1, e.ColumnIndex + 1, Convert.ToString(e.Value));
            grid.SelectionChanged += (s, e) => StoreGridSelection();
            grid.MouseDown += Grid_MouseDown;
            grid.ColumnHeaderMouseClick += (s, e) => { if (e.Button == MouseButtons.Left) SelectHeaders(0, e.ColumnIndex + 1); };
            grid.MouseUp += Grid_MouseUp;
            Controls.Add(grid);
            Controls.Add(sheetTabs);
            Controls.Add(ribbon);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        private void LoadAddins(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            foreach (var type in types.Where(t => t.IsPublic && !t.IsAbstract && typeof(ADXAddinModule).IsAssignableFrom(t)))
            {
                try
                {
                    var module = (ADXAddinModule)Activator.CreateInstance(type);
                    module.HostApplication = Excel;
                    modules.Add(module);
                }
                catch (Exception ex)
                {
                    loadErrors.Add(type.FullName + ": " + (ex.InnerException ?? ex));
                    Console.Error.WriteLine("Add-in {0} not loaded: {1}", type.FullName, ex.InnerException ?? ex);
                }
            }
        }

        private IEnumerable<T> Components<T>()
        {
            return modules.SelectMany(m => m.GetContainer()?.Components.OfType<T>() ?? Enumerable.Empty<T>());
        }

        private void BuildRibbon()
        {
            foreach (var tab in Components<ADXRibbonTab>())
            {
                var page = new TabPage(tab.Caption) { Name = tab.Id, BackColor = SystemColors.Control };
                var x = 0;
                foreach (var group in tab.Controls)
                {
                    var panel = BuildGroup(group);
                    panel.Location = new Point(x, 0);
                    page.Controls.Add(panel);
                    x += panel.Width;
                }
                ribbon.TabPages.Add(page);
            }
            ribbon.Visible = ribbon.TabPages.Count > 0;
        }

        /// <summary>A ribbon group: large buttons side by side, small ones three to a column, the caption below.</summary>
        private Control BuildGroup(ADXRibbonGroup group)
        {
            var panel = new Panel { Height = GroupHeight };
            int x = 4, smallRow = 0, smallWidth = 0;
            foreach (var button in group.Controls)
            {
                var view = new Button { FlatStyle = FlatStyle.Flat, Text = button.Caption, Name = button.Id, Tag = button };
                view.FlatAppearance.BorderSize = 0;
                if (button.Size == ADXRibbonXControlSize.ADXRibbonXControlSizeLarge)
                {
                    x += smallRow > 0 ? smallWidth + 4 : 0;
                    smallRow = smallWidth = 0;
                    view.Image = Picture(button.Glyph, button.ImageTransparentColor, 32);
                    view.TextImageRelation = TextImageRelation.ImageAboveText;
                    view.SetBounds(x, 2, Math.Max(56, TextWidth(button.Caption) + 12), 76);
                    x += view.Width + 4;
                }
                else
                {
                    view.Image = Picture(button.Glyph, button.ImageTransparentColor, 16);
                    view.TextImageRelation = TextImageRelation.ImageBeforeText;
                    view.ImageAlign = view.TextAlign = ContentAlignment.MiddleLeft;
                    view.SetBounds(x, 2 + smallRow * 25, TextWidth(button.Caption) + 32, 24);
                    smallWidth = Math.Max(smallWidth, view.Width);
                    if (++smallRow == 3)
                    {
                        x += smallWidth + 4;
                        smallRow = smallWidth = 0;
                    }
                }
                view.Click += (s, e) => RunFromUi(button.PerformClick);
                toolTip.SetToolTip(view, button.SuperTip);
                panel.Controls.Add(view);
            }
            x += smallRow > 0 ? smallWidth + 4 : 0;
            var width = Math.Max(x, TextWidth(group.Caption) + 8);
            var caption = new Label { Text = group.Caption, TextAlign = ContentAlignment.MiddleCenter, ForeColor = SystemColors.GrayText };
            caption.SetBounds(0, GroupHeight - 18, width, 16);
            panel.Controls.Add(caption);
            panel.Width = width + 2;
            panel.Paint += (s, e) => e.Graphics.DrawLine(SystemPens.ControlDark, panel.Width - 1, 4, panel.Width - 1, GroupHeight - 4);
            return panel;
        }

        private int TextWidth(string text)
        {
            return TextRenderer.MeasureText(text ?? "", Font).Width;
        }

        private static Image Picture(Image image, Color transparent, int size)
        {
            if (image == null)
                return null;
            var bitmap = size > 0 && image.Width != size ? new Bitmap(image, size, size) : new Bitmap(image);
            if (transparent.A != 0)
                bitmap.MakeTransparent(transparent);
            return bitmap;
        }

        /// <summary>A left press on a row header selects the row: Mono's grid raises no RowHeaderMouseClick (and rows can't be resized here).</summary>
        private void Grid_MouseDown(object sender, MouseEventArgs e)
        {
            var hit = grid.HitTest(e.X, e.Y);
            if (e.Button == MouseButtons.Left && hit.Type == DataGridViewHitTestType.RowHeader)
                SelectHeaders(hit.RowIndex + 1, 0);
        }

        /// <summary>Selects the clicked row (or column); with Shift, from the selection's first row (or column) to it.</summary>
        private void SelectHeaders(int row, int column)
        {
            var from = (ModifierKeys & Keys.Shift) != 0 ? shownSheet?.Selection : null;
            if (row > 0)
                Select((from?.Row ?? row) + ":" + row);
            else
                Select(CellAddress.ColumnName(from?.Column ?? column) + ":" + CellAddress.ColumnName(column));
        }

        private void Grid_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || shownSheet == null)
                return;
            var hit = grid.HitTest(e.X, e.Y);
            int row = hit.RowIndex + 1, column = hit.ColumnIndex + 1;
            var selection = shownSheet.Selection;
            bool rowsSelected = row >= selection.Row && row < selection.Row + selection.Rows.Count;
            bool columnsSelected = column >= selection.Column && column < selection.Column + selection.Columns.Count;
            string menuName;
            if (hit.Type == DataGridViewHitTestType.Cell)
            {
                menuName = "Cell";
                if (!rowsSelected || !columnsSelected)
                    SelectCells(row, column, row, column);
            }
            else if (hit.Type == DataGridViewHitTestType.RowHeader)
            {
                menuName = "Row";
                if (!rowsSelected || selection.Column != 1 || selection.Columns.Count < Math.Max(shownSheet.LastColumn, 1))
                    Select(row.ToString());
            }
            else if (hit.Type == DataGridViewHitTestType.ColumnHeader)
            {
                menuName = "Column";
                if (!columnsSelected || selection.Row != 1 || selection.Rows.Count < Math.Max(shownSheet.LastRow, 1))
                    Select(CellAddress.ColumnName(column));
            }
            else
                return;
            contextMenu?.Dispose();
            var menu = contextMenu = new ContextMenuStrip();
            foreach (var item in ContextMenuItems(menuName))
            {
                var menuItem = new ToolStripMenuItem(item.Caption, ItemImage(item));
                menuItem.Click += (s, a) => BeginInvoke(new Action(() => RunFromUi(item.PerformClick)));
                menu.Items.Add(menuItem);
            }
            if (menu.Items.Count > 0)
                menu.Show(grid, e.Location);
        }

        /// <summary>The sheet's grid. A right-click leaves the selection to Grid_MouseUp, which keeps it when the click falls inside, as Excel does (Mono's grid would move it to the clicked cell).</summary>
        private sealed class SheetGrid : DataGridView
        {
            protected override void OnMouseDown(MouseEventArgs e)
            {
                if (e.Button != MouseButtons.Right)
                    base.OnMouseDown(e);
            }
        }

        private static Image ItemImage(ADXCommandBarButton item)
        {
            var images = item.ImageList?.Images;
            return images != null && item.Image >= 0 && item.Image < images.Count ? Picture(images[item.Image], item.ImageTransparentColor, 0) : null;
        }

        /// <summary>Selects the block in the grid and makes it the sheet's Selection.</summary>
        private void SelectCells(int row1, int column1, int row2, int column2)
        {
            if (shownSheet == null)
                return;
            var wasUpdating = updating;
            updating = true;
            try
            {
                FitGrid(row2, column2);
                grid.CurrentCell = grid[column1 - 1, row1 - 1];
                grid.ClearSelection();
                for (var r = row1; r <= row2; r++)
                    for (var c = column1; c <= column2; c++)
                        grid[c - 1, r - 1].Selected = true;
            }
            finally
            {
                updating = wasUpdating;
            }
            shownSheet.Selection = shownSheet.GetRange(row1, column1, row2, column2);
            ShowAddress();
        }

        private void StoreGridSelection()
        {
            if (updating || shownSheet == null)
                return;
            var cells = grid.SelectedCells.Cast<DataGridViewCell>().ToList();
            if (cells.Count == 0 && grid.CurrentCell != null)
                cells.Add(grid.CurrentCell);
            if (cells.Count == 0)
                return;
            shownSheet.Selection = shownSheet.GetRange(cells.Min(c => c.RowIndex) + 1, cells.Min(c => c.ColumnIndex) + 1, cells.Max(c => c.RowIndex) + 1, cells.Max(c => c.ColumnIndex) + 1);
            ShowAddress();
        }

        /// <summary>Grows the grid to show the used cells and the given cell, with room to type below and to the right.</summary>
        private void FitGrid(int row, int column)
        {
            var rows = Math.Min(Math.Max(Math.Max(shownSheet.LastRow, row) + 50, 100), MemoryWorksheet.MaxRows);
            var columns = Math.Min(Math.Max(Math.Max(shownSheet.LastColumn, column) + 5, 26), MemoryWorksheet.MaxColumns);
            for (var c = grid.ColumnCount; c < columns; c++)
            {
                var added = grid.Columns.Add(CellAddress.ColumnName(c + 1), CellAddress.ColumnName(c + 1));
                grid.Columns[added].SortMode = DataGridViewColumnSortMode.NotSortable;
                grid.Columns[added].Width = 90;
            }
            if (grid.RowCount < rows)
            {
                var first = grid.RowCount;
                grid.RowCount = rows;
                for (var r = first; r < rows; r++)
                    grid.Rows[r].HeaderCell.Value = (r + 1).ToString();
            }
        }

        private void ShowAddress()
        {
            var selection = shownSheet?.Selection;
            addressLabel.Text = selection == null ? "" : Address(selection);
        }

        private static string Address(Range range)
        {
            string Cell(int r, int c) => CellAddress.ColumnName(c) + r;
            var topLeft = Cell(range.Row, range.Column);
            return range.Count == 1 ? topLeft : topLeft + ":" + Cell(range.Row + range.Rows.Count - 1, range.Column + range.Columns.Count - 1);
        }

        private MemoryWorksheet FindSheet(string name)
        {
            return Workbook?.Find(name) ?? throw new ArgumentException("No sheet " + name);
        }

        /// <summary>Runs an add-in event handler, then shows what it changed in the workbook.</summary>
        private void RunAddin(Action action)
        {
            try
            {
                action();
            }
            finally
            {
                RefreshView();
            }
        }

        private void RunFromUi(Action action)
        {
            try
            {
                RunAddin(action);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.ToString(), "Add-in error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void OpenFromDialog()
        {
            using (var dialog = new OpenFileDialog { Filter = "CSV (*.csv)|*.csv|All files|*.*", Multiselect = true })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    RunFromUi(() => OpenWorkbook(dialog.FileNames));
            }
        }

        private void SaveFromDialog()
        {
            if (Workbook == null)
                return;
            using (var dialog = new SaveFileDialog { Filter = "CSV (*.csv)|*.csv", FileName = Workbook.ActiveWorksheet.Name + ".csv" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    RunFromUi(() => SaveSheetAsCsv(dialog.FileName));
            }
        }

        private void CloseWorkbook()
        {
            if (Workbook == null)
                return;
            foreach (var events in Components<ADXExcelAppEvents>())
                events.RaiseWorkbookBeforeClose();
            Excel.ActiveWorkbook = null;
        }

        private void OnUi(Action action)
        {
            if (InvokeRequired)
                Invoke(action);
            else
                action();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel)
                CloseWorkbook();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var module in modules)
                    module.Dispose();
                modules.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
