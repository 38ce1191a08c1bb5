using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using App.Client;
using Microsoft.Office.Interop.Excel;

namespace Addins.Excel
{
    /// <summary>
    /// Copies the sheet's used range into a new sheet, leaving out every row whose phone number
    /// (compared without '-') already appeared in an earlier row.
    /// </summary>
    public class DuplicateRemoverForm : TitledForm, IDisposable
    {
        private readonly Worksheet sheet;
        private readonly object[,] cells;
        private readonly int firstRow, firstColumn;
        private readonly ComboBox columnCombo = new ComboBox { Name = "columnCombo", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Label countLabel = new Label { Name = "countLabel", AutoSize = true };
        private readonly Button runButton = new Button { Name = "runButton", Text = "정리", BackColor = Color.White, FlatStyle = FlatStyle.Flat };

        public DuplicateRemoverForm(Worksheet sheet)
        {
            this.sheet = sheet;
            Text = "중복 정리";
            ClientSize = new Size(340, 190);

            columnCombo.SetBounds(100, 47, 220, 20);
            columnCombo.SelectedIndexChanged += (s, e) => ShowCounts();
            countLabel.Location = new Point(20, 82);
            runButton.SetBounds(160, 145, 75, 28);
            runButton.FlatAppearance.BorderColor = Color.Silver;
            runButton.Click += OnRunClick;
            var cancelButton = new Button { Text = "취소", DialogResult = DialogResult.Cancel, BackColor = Color.White, FlatStyle = FlatStyle.Flat, Bounds = new Rectangle(245, 145, 75, 28) };
            cancelButton.FlatAppearance.BorderColor = Color.Silver;
            Controls.AddRange(new Control[] {
                new Label { Text = "전화번호 열", Location = new Point(20, 51), AutoSize = true }, columnCombo,
                countLabel, runButton, cancelButton, new CloseButton { Location = new Point(ClientSize.Width - 30, 8) } });
            AcceptButton = runButton;
            CancelButton = cancelButton;

            Range used = sheet.UsedRange;
            firstRow = used.Row;
            firstColumn = used.Column;
            object value = used.Value2;
            cells = value as object[,];
            if (cells == null)
            {
                cells = (object[,])Array.CreateInstance(typeof(object), new[] { 1, 1 }, new[] { 1, 1 });
                cells[1, 1] = value;
            }

            // A phone column has more numbers than other entries; the first row is left out of
            // that count as it may be a header. The column with the most numbers is preselected.
            int best = 0;
            for (int c = 1; c <= cells.GetLength(1); c++)
            {
                int phones = 0, others = 0;
                for (int r = 1; r <= cells.GetLength(0); r++)
                {
                    if (KeyOf(cells[r, c]) != null) phones++;
                    else if (r > 1 && !string.IsNullOrWhiteSpace(TextOf(cells[r, c]))) others++;
                }
                if (phones <= others)
                    continue;
                int index = columnCombo.Items.Add(new PhoneColumn(c, ColumnName(firstColumn + c - 1), TextOf(cells[1, c])));
                if (phones > best)
                {
                    best = phones;
                    columnCombo.SelectedIndex = index;
                }
            }
            if (columnCombo.Items.Count == 0)
            {
                countLabel.Text = "현재 시트에서 전화번호 열을 찾을 수 없습니다.";
                columnCombo.Enabled = false;
                runButton.Enabled = false;
            }
        }

        private sealed class PhoneColumn
        {
            internal readonly int Index;
            private readonly string label;

            internal PhoneColumn(int index, string letter, string header)
            {
                Index = index;
                label = letter + "열" + (KeyOf(header) == null && !string.IsNullOrWhiteSpace(header) ? " (" + header.Trim() + ")" : "");
            }

            public override string ToString() => label;
        }

        private static string TextOf(object value) => value == null ? null : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);

        // The number without '-', or null when the cell holds no phone number.
        private static string KeyOf(object value)
        {
            string text = TextOf(value)?.Trim();
            if (string.IsNullOrEmpty(text) || !PhoneUtil.TryNormalize(ref text, true, true))
                return null;
            return text.Replace("-", "");
        }

        private static string ColumnName(int column)
        {
            string name = "";
            for (; column > 0; column = (column - 1) / 26)
                name = (char)('A' + (column - 1) % 26) + name;
            return name;
        }

        // The rows to copy (1-based within the used range), header first; removed = rows left out.
        private List<int> KeptRows(int column, out int dataRows, out int removed)
        {
            var rows = new List<int>();
            var seen = new HashSet<string>();
            int start = KeyOf(cells[1, column]) == null ? 2 : 1;
            if (start == 2) rows.Add(1);
            dataRows = cells.GetLength(0) - start + 1;
            removed = 0;
            for (int r = start; r <= cells.GetLength(0); r++)
            {
                string key = KeyOf(cells[r, column]);
                if (key != null && !seen.Add(key)) removed++;
                else rows.Add(r);
            }
            return rows;
        }

        private void ShowCounts()
        {
            var column = (PhoneColumn)columnCombo.SelectedItem;
            KeptRows(column.Index, out int dataRows, out int removed);
            countLabel.Text = string.Format("전체 {0}행 중 중복된 전화번호가 {1}개 있습니다.\r\n'정리'를 누르면 중복을 뺀 {2}행을 새 시트에 저장합니다.", dataRows, removed, dataRows - removed);
        }

        private void OnRunClick(object sender, EventArgs e)
        {
            var column = (PhoneColumn)columnCombo.SelectedItem;
            List<int> rows = KeptRows(column.Index, out int dataRows, out int removed);
            try
            {
                Workbook workbook = SheetAddinModule.CurrentInstance.ExcelApp.ActiveWorkbook;
                var target = (Worksheet)workbook.Worksheets.Add();
                var names = new HashSet<string>();
                foreach (Worksheet item in workbook.Worksheets)
                    names.Add(item.Name);
                string name = sheet.Name + "_중복정리";
                for (int i = 2; names.Contains(name); i++)
                    name = sheet.Name + "_중복정리" + i;
                if (name.Length <= 31)
                    target.Name = name;
                // Cell by cell, at the same place as in the original sheet.
                Range targetCells = target.Cells;
                for (int i = 0; i < rows.Count; i++)
                    for (int c = 1; c <= cells.GetLength(1); c++)
                        if (cells[rows[i], c] != null)
                            targetCells[firstRow + i, firstColumn + c - 1].Value2 = cells[rows[i], c];
                MessageBox.Show(this, string.Format("중복된 전화번호 {0}개를 제외한 {1}행을 '{2}' 시트에 저장하였습니다.", removed, dataRows - removed, target.Name), Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                AppState.LogError("DuplicateRemoverForm : " + ex);
                MessageBox.Show(this, "새 시트에 저장하지 못하였습니다.\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
