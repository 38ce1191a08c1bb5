using App.Client;
using App.Responses;
using Contacts;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Addins.Excel
{
    /// <summary>
    /// The send window: the sheet's rows, the side menu, the composer and the preview. Normal sends,
    /// Warning registers the rows as an address-book group, Critical opens the account page first.
    /// </summary>
    public class SendMessageForm : Form, IMessageSender
    {
        private readonly StatusLevel mode;
        private readonly PhoneRepository repository;
        private readonly SideMenuPanel sideMenu = new SideMenuPanel();
        private readonly MessageComposerPanel composer = new MessageComposerPanel();
        private readonly MessagePreviewPanel preview;
        private readonly ListView rowList = new ListView();
        private readonly ListViewItemComparer sorter = new ListViewItemComparer();
        private readonly TextBox groupNameBox = new TextBox();
        private readonly Label countLabel = new Label();

        public SendMessageForm(Worksheet sheet, AddinState appState, bool isTest, StatusLevel mode, bool isUpload)
        {
            this.mode = mode;
            Text = mode == StatusLevel.Warning ? "주소록 등록" : "문자 전송";
            Font = new System.Drawing.Font("굴림", 9F);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(126 + 473 + 229 + 300, 560);
            repository = ReadSheet(sheet, isUpload);

            sideMenu.Location = new Point(0, 0);
            composer.Location = new Point(126, 0);
            preview = new MessagePreviewPanel(this) { Location = new Point(599, 0) };
            rowList.SetBounds(828, 0, 300, 526);
            rowList.View = View.Details;
            rowList.CheckBoxes = true;
            rowList.FullRowSelect = true;
            rowList.ListViewItemSorter = sorter;
            rowList.Columns.Add("행", 40);
            foreach (ColumnInfo column in repository.GetColumns())
                rowList.Columns.Add(column.Header, 90);
            foreach (RequestData row in repository.Rows)
            {
                var item = new ListViewItem(row.Row.ToString()) { Tag = row, Checked = row.Selected };
                item.SubItems.AddRange(row.Cells);
                if (row.IsOverseas)
                    item.ForeColor = Color.Gray;
                rowList.Items.Add(item);
            }
            rowList.ItemChecked += (s, e) => { ((RequestData)e.Item.Tag).Selected = e.Item.Checked; ShowCount(); };
            rowList.ColumnClick += OnRowColumnClick;
            rowList.SelectedIndexChanged += (s, e) => ShowRow(rowList.SelectedItems.Count > 0 ? (RequestData)rowList.SelectedItems[0].Tag : null);
            countLabel.SetBounds(828, 530, 200, 24);
            var reportLink = new LinkLabel { Text = "오류 보고", Bounds = new System.Drawing.Rectangle(1050, 530, 70, 24) };
            reportLink.LinkClicked += (s, e) => ReportError();
            Controls.AddRange(new Control[] { sideMenu, preview, rowList, countLabel, reportLink });

            if (mode == StatusLevel.Warning)
            {
                var groupPanel = new Panel { Bounds = composer.Bounds, BorderStyle = BorderStyle.FixedSingle };
                var groupLabel = new Label { Text = "그룹명", Bounds = new System.Drawing.Rectangle(20, 40, 60, 24) };
                groupNameBox.SetBounds(90, 38, 220, 24);
                var registerButton = new Button { Text = "주소록 등록", Bounds = new System.Drawing.Rectangle(320, 36, 110, 28) };
                registerButton.Click += (s, e) => RegisterAddressBook();
                groupPanel.Controls.AddRange(new Control[] { groupLabel, groupNameBox, registerButton });
                Controls.Add(groupPanel);
                preview.Visible = false;
            }
            else
            {
                Controls.Add(composer);
            }
            sideMenu.SetActionHandler(OnMenuAction);
            preview.SetActionHandler(OnMenuAction);
            composer.SetHandlers(this, OnMenuAction);
            ShowCount();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            sideMenu.RefreshUserInfo();
            sideMenu.ApplyToolTipSettings();
            if (mode != StatusLevel.Warning)
            {
                composer.ApplyColumnSource(repository);
                preview.ShowItem(new SelectionEventArgs(repository.Rows.Count, repository.Rows.FirstOrDefault()));
            }
            if (mode == StatusLevel.Critical)
                sideMenu.ShowDepositWindow();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (mode != StatusLevel.Warning)
                composer.SaveState();
            AppState.SaveOptions();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Row 1 of the used range holds the headers; the phone column is the one with the most valid
        /// numbers. With onlySelection, only the rows of the current selection are taken.
        /// </summary>
        private static PhoneRepository ReadSheet(Worksheet sheet, bool onlySelection)
        {
            Range used = sheet.UsedRange;
            object value = used.Value2;
            int rowCount = used.Rows.Count, columnCount = used.Columns.Count;
            Func<int, int, string> cell = (r, c) => Convert.ToString(value is object[,] block ? block[r, c] : (r == 1 && c == 1 ? value : null))?.Trim() ?? "";
            var columns = new List<ColumnInfo>();
            for (int c = 1; c <= columnCount; c++)
            {
                string letter = ColumnLetter(used.Column + c - 1);
                string header = cell(1, c);
                columns.Add(new ColumnInfo { Number = used.Column + c - 1, Header = header.Length > 0 ? header : letter, Letter = letter });
            }
            int first = 2, last = rowCount;
            if (onlySelection && (SheetAddinModule.CurrentInstance?.HostApplication as _Application)?.Selection is Range selection)
            {
                first = Math.Max(2, selection.Row - used.Row + 1);
                last = Math.Min(rowCount, selection.Row + selection.Rows.Count - used.Row);
            }
            int phoneColumn = 0, best = 0;
            for (int c = 1; c <= columnCount; c++)
            {
                int valid = 0;
                for (int r = 2; r <= rowCount; r++)
                {
                    string phone = cell(r, c);
                    if (PhoneUtil.TryNormalize(ref phone, true, true))
                        valid++;
                }
                if (valid > best)
                {
                    best = valid;
                    phoneColumn = c;
                }
            }
            var rows = new List<RequestData>();
            for (int r = first; r <= last; r++)
            {
                string[] cells = Enumerable.Range(1, columnCount).Select(c => cell(r, c)).ToArray();
                if (cells.All(string.IsNullOrEmpty))
                    continue;
                string phone = phoneColumn > 0 ? cells[phoneColumn - 1] : "";
                string check = phone;
                bool valid = PhoneUtil.TryNormalize(ref check, true, true);
                rows.Add(new RequestData { Row = used.Row + r - 1, Cells = cells, PhoneNumber = phone, Selected = valid, IsOverseas = !valid });
            }
            return new PhoneRepository(columns, rows);
        }

        private static string ColumnLetter(int column)
        {
            string letter = "";
            for (; column > 0; column = (column - 1) / 26)
                letter = (char)('A' + (column - 1) % 26) + letter;
            return letter;
        }

        private void ShowCount()
        {
            countLabel.Text = string.Format("선택 {0}건 / 전체 {1}건", repository.Rows.Count(r => r.Selected), repository.Rows.Count);
        }

        private void OnRowColumnClick(object sender, ColumnClickEventArgs e)
        {
            sorter.Order = sorter.SortColumn == e.Column && sorter.Order == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
            sorter.SortColumn = e.Column;
            rowList.Sort();
        }

        private void ShowRow(RequestData row)
        {
            if (row != null && preview.Visible)
                preview.SelectItem(new SelectionEventArgs(repository.Rows.IndexOf(row), row));
        }

        /// <summary>
        /// The panels call this from the UI thread, except Exit, which comes from the composer's
        /// text worker.
        /// </summary>
        private void OnMenuAction(MenuAction action, object info)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MenuActionHandler(OnMenuAction), action, info);
                return;
            }
            switch (action)
            {
                case MenuAction.Logout:
                    System.Threading.Tasks.Task.Run(AppState.LogoutAsync).GetAwaiter().GetResult();
                    DialogResult = DialogResult.Abort;
                    Close();
                    break;
                case MenuAction.SettingsChanged:
                    sideMenu.ApplyToolTipSettings();
                    composer.ApplyFontSettings();
                    preview.ApplyFontSettings();
                    break;
                case MenuAction.Notice:
                    preview.SetContentVisible(!preview.Visible);
                    break;
                case MenuAction.Options:
                    int index = (int)info;
                    if (index >= 0 && index < repository.Rows.Count)
                        preview.SelectItem(new SelectionEventArgs(index, repository.Rows[index]));
                    break;
                case MenuAction.Exit:
                    ShowRow(rowList.SelectedItems.Count > 0 ? (RequestData)rowList.SelectedItems[0].Tag : repository.Rows.FirstOrDefault());
                    break;
                case MenuAction.Reset:
                    preview.SetImages(info as List<Image>);
                    break;
            }
        }

        /// <summary>
        /// Fills each 《column》 of text (null: the composer's text) with the row's cell. EmptyCellReplaced tells that
        /// a placeholder met an empty cell, ColumnsReplaced that a placeholder was filled.
        /// </summary>
        public ConvertedMessage ConvertMessage(string text, RequestData data, bool adjust)
        {
            var converted = new ConvertedMessage { Text = text ?? composer.GetMessageText(false), Recipient = data };
            if (data == null)
                return converted;
            List<ColumnInfo> columns = repository.GetColumns();
            for (int c = 0; c < columns.Count; c++)
            {
                string token = "《" + columns[c].Header + "》";
                if (converted.Text.IndexOf(token, StringComparison.Ordinal) < 0)
                    continue;
                string value = c < data.Cells.Length ? data.Cells[c] : "";
                converted.Text = converted.Text.Replace(token, value);
                converted.ColumnsReplaced = true;
                if (value.Length == 0)
                    converted.EmptyCellReplaced = true;
            }
            return converted;
        }

        private FeeCalculator Calculate(string text, out OptionFlags flags)
        {
            var calculator = new FeeCalculator(text, composer.GetImageCount(), true, repository.Rows, ConvertMessage);
            flags = calculator.Calculate();
            return calculator;
        }

        private static string Warnings(FeeCalculator calculator, OptionFlags flags)
        {
            var text = new StringBuilder();
            if (flags.HasFlag(OptionFlags.Option1))
                text.AppendLine("잔액이 부족합니다.");
            if (flags.HasFlag(OptionFlags.Option2))
                text.AppendLine("2000바이트를 넘는 메시지가 있습니다.");
            if (flags.HasFlag(OptionFlags.Option3))
                text.AppendLine("빈 칸으로 치환된 항목이 있습니다.");
            if (calculator.FlaggedCount > 0)
                text.AppendLine(string.Format("해외 또는 알 수 없는 번호 {0}건은 보내지 않습니다.", calculator.FlaggedCount));
            return text.ToString();
        }

        /// <summary>
        /// Cost: counts by kind, fees, the balance after, and the warnings.
        /// </summary>
        public void ShowCost()
        {
            FeeCalculator calculator = Calculate(composer.GetMessageText(true), out OptionFlags flags);
            MessageBox.Show(this, string.Format("선택 {0}건 / 전체 {1}건\r\n단문 {2}건 (무료 {3}건) {4:N0}원\r\n장문 {5}건 {6:N0}원\r\n그림 {7}건 {8:N0}원\r\n합계 {9:N0}원\r\n잔액 {10:N0}원 → {11:N0}원\r\n\r\n{12}",
                calculator.ProcessedCount, calculator.TotalCount, calculator.FreeSmsCount + calculator.ChargedSmsCount, calculator.FreeSmsCount, calculator.SmsCharge,
                calculator.LongCount, calculator.LmsCharge, calculator.MmsCount, calculator.MmsCharge, calculator.TotalFee, calculator.Balance, calculator.BalanceAfterFees,
                Warnings(calculator, flags)), "금액계산", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Sends one message per selected row, by kind, without the service's reject numbers.
        /// </summary>
        public void Send()
        {
            string text = composer.GetMessageText(true);
            if (text.Trim().Length == 0 && composer.GetImageCount() == 0)
            {
                MessageBox.Show(this, "보낼 내용을 입력해 주세요.", "문자 전송", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (composer.HasAutoReplaceTokens(text))
            {
                text = composer.RemoveUnknownAutoReplace(text);
                composer.SetMessageText(text);
            }
            string sender = composer.GetSenderPhone();
            if (string.IsNullOrEmpty(sender))
            {
                MessageBox.Show(this, "보내는 번호를 선택해 주세요.", "문자 전송", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            FeeCalculator calculator = Calculate(text, out OptionFlags flags);
            if (calculator.ProcessedCount == 0 || flags.HasFlag(OptionFlags.Option1) || flags.HasFlag(OptionFlags.Option2))
            {
                MessageBox.Show(this, calculator.ProcessedCount == 0 ? "받는 사람이 없습니다." : Warnings(calculator, flags), "문자 전송", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (MessageBox.Show(this, string.Format("{0}건, {1:N0}원을 보냅니다.\r\n{2}", calculator.ProcessedCount, calculator.TotalFee, Warnings(calculator, flags)), "문자 전송", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
                return;
            DateTime reserve = composer.GetReserveTime();
            string sendTime = reserve == DateTime.MinValue ? "" : reserve.ToString("yyyyMMddHHmm00");
            int sent = 0, rejected = 0;
            string message = TextHelper.EscapeXml(text);
            try
            {
                using (new ProgressScope())
                {
                    if (sendTime.Length > 0)
                        AppState.SetSendTime(reserve);
                    foreach (var batch in calculator.Details.GroupBy(record => record.Kind))
                    {
                        SyncOption kind = batch.Key == MessageKind.Mms ? SyncOption.Forced : batch.Key == MessageKind.Lms ? SyncOption.Enabled : SyncOption.Disabled;
                        HashSet<string> rejects = AppState.LoadRejectPhones(kind);
                        List<MessageRecord> records = batch.Where(record => !rejects.Contains(record.NormalizedNumber)).ToList();
                        rejected += batch.Count() - records.Count;
                        if (records.Count == 0)
                            continue;
                        string listFile = WriteListFile(records.Select(record => new XElement("ITEM", new XElement("PHONE", record.NormalizedNumber), new XElement("MSG", record.Text))));
                        var result = AppState.SendSms(kind, listFile, records.Count, sendTime, message, sender, records[0].NormalizedNumber, message,
                            kind == SyncOption.Forced ? composer.GetImageFilePaths() : null);
                        if (result?.Data != null)
                        {
                            AppState.User.LoginData.SaveMoney = result.Data.SaveMoney;
                            AppState.User.LoginData.FreeCount = result.Data.FreeCount;
                        }
                        sent += records.Count;
                    }
                }
            }
            catch (Exception ex)
            {
                AppState.LogError("Send : " + ex);
                MessageBox.Show(this, ex.Message, "문자 전송", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            sideMenu.RefreshUserInfo();
            if (sent > 0)
                MessageBox.Show(this, string.Format("{0}건을 {1}했습니다.{2}", sent, sendTime.Length > 0 ? reserve.ToString("yyyy-MM-dd HH:mm") + "에 예약" : "전송",
                    rejected > 0 ? string.Format("\r\n수신거부 번호 {0}건은 보내지 않았습니다.", rejected) : ""), "문자 전송", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else if (rejected > 0)
                MessageBox.Show(this, "모든 번호가 수신거부 번호입니다.", "문자 전송", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The list the service reads: gzip of &lt;SMSLIST&gt;&lt;ITEM&gt;&lt;PHONE/&gt;&lt;NAME/&gt;&lt;MSG/&gt;&lt;/ITEM&gt;…, in UTF-8.
        /// </summary>
        internal static string WriteListFile(IEnumerable<XElement> items)
        {
            string path = Path.Combine(Path.GetTempPath(), "smslist_" + Guid.NewGuid().ToString("N") + ".xml.gz");
            using (var gzip = new GZipStream(File.Create(path), CompressionMode.Compress))
                new XDocument(new XElement("SMSLIST", items)).Save(gzip);
            AppState.RegisterTempFile(path);
            return path;
        }

        private void RegisterAddressBook()
        {
            string group = groupNameBox.Text.Trim();
            List<RequestData> rows = repository.Rows.Where(r => r.Selected).ToList();
            if (group.Length == 0 || rows.Count == 0)
            {
                MessageBox.Show(this, group.Length == 0 ? "그룹명을 입력해 주세요." : "등록할 번호가 없습니다.", "주소록 등록", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            int nameColumn = repository.GetColumns().FindIndex(c => c.Header.Contains("이름") || c.Header.IndexOf("name", StringComparison.OrdinalIgnoreCase) >= 0);
            try
            {
                using (new ProgressScope())
                {
                    string escapedGroup = TextHelper.EscapeXml(group);
                    AppState.CheckGroup(escapedGroup, rows.Count);
                    string listFile = WriteListFile(rows.Select(r => new XElement("ITEM", new XElement("PHONE", r.PhoneNumber.Replace("-", "")),
                        new XElement("NAME", nameColumn >= 0 ? r.Cells[nameColumn] : ""))));
                    AppState.SaveAddress(escapedGroup, rows.Count, listFile);
                }
                MessageBox.Show(this, string.Format("'{0}' 그룹에 {1}건을 등록했습니다.", group, rows.Count), "주소록 등록", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "주소록 등록", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ReportError()
        {
            using (var form = new App.Responses.ErrorReportForm())
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;
                bool ok;
                using (new ProgressScope())
                    ok = AppState.SendErrorReport(form.reporterId, form.reporterPhone, form.errorContent, form.attachedImagePath, form.includeLog);
                AppState.SaveOptions();
                MessageBox.Show(this, ok ? "오류 보고를 보냈습니다." : "오류 보고를 보내지 못했습니다.", "오류 보고");
            }
        }
    }
}
