using System;
using System.Drawing;
using System.Windows.Forms;
using App.Client;

namespace Addins.Excel
{
    /// <summary>
    /// Edits AppState.ClientOptions. OK applies and saves them; Cancel changes nothing.
    /// </summary>
    public class SettingsForm : Form
    {
        private readonly CheckBox toolTipCheck = new CheckBox { Name = "toolTipCheck", Text = "풍선 도움말 보기" };
        private readonly ComboBox fontSizeCombo = new ComboBox { Name = "fontSizeCombo", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly NumericUpDown idleLogoutUpDown = new NumericUpDown { Name = "idleLogoutUpDown", Maximum = 1440 };
        private readonly ComboBox browserCombo = new ComboBox { Name = "browserCombo", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly CheckBox allCharsCheck = new CheckBox { Name = "allCharsCheck", Text = "표기 확인이 필요한 문자도 경고 없이 사용" };
        private readonly CheckBox positionCheck = new CheckBox { Name = "positionCheck", Text = "모든 창의 위치 기억" };
        private readonly CheckBox savePwCheck = new CheckBox { Name = "savePwCheck", Text = "비밀번호 저장" };

        public SettingsForm()
        {
            Text = "환경설정";
            Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(340, 265);

            fontSizeCombo.Items.AddRange(new object[] { "작게", "보통", "크게" });
            foreach (var browser in AppState.Browsers)
            {
                browserCombo.Items.Add(browser.Name);
            }
            toolTipCheck.SetBounds(15, 12, 310, 20);
            fontSizeCombo.SetBounds(120, 40, 205, 20);
            idleLogoutUpDown.SetBounds(120, 70, 60, 21);
            browserCombo.SetBounds(120, 100, 205, 20);
            allCharsCheck.SetBounds(15, 130, 310, 20);
            positionCheck.SetBounds(15, 155, 310, 20);
            savePwCheck.SetBounds(15, 180, 310, 20);
            Button okButton = new Button { Text = "확인", Bounds = new Rectangle(160, 225, 80, 25) };
            okButton.Click += OnOkClick;
            Button cancelButton = new Button { Text = "취소", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(245, 225, 80, 25) };
            Controls.AddRange(new Control[] {
                toolTipCheck, new Label { Text = "글자 크기", Location = new Point(15, 44), AutoSize = true }, fontSizeCombo,
                new Label { Text = "자동 로그아웃", Location = new Point(15, 74), AutoSize = true }, idleLogoutUpDown,
                new Label { Text = "분 (0 = 사용 안 함)", Location = new Point(185, 74), AutoSize = true },
                new Label { Text = "브라우저", Location = new Point(15, 104), AutoSize = true }, browserCombo,
                allCharsCheck, positionCheck, savePwCheck, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;

            var options = AppState.ClientOptions;
            toolTipCheck.Checked = options.ShowToolTip;
            fontSizeCombo.SelectedIndex = options.FontSize == 0 || options.FontSize == 2 ? options.FontSize : 1;
            idleLogoutUpDown.Value = Math.Max(0, Math.Min(idleLogoutUpDown.Maximum, options.IdleLogoutTime));
            browserCombo.SelectedIndex = Math.Max(0, AppState.Browsers.IndexOf(AppState.SelectedBrowser));
            allCharsCheck.Checked = options.AllowAllCharacters;
            positionCheck.Checked = options.SaveAllWindowsPosition;
            savePwCheck.Checked = options.IsSavePW;
            if (options.SaveAllWindowsPosition)
            {
                Rectangle bounds = options.GetPosition(Text);
                if ((bounds.Width > 0) && (bounds.Height > 0))
                {
                    Location = bounds.Location;
                    StartPosition = FormStartPosition.Manual;
                }
            }
        }

        private void OnOkClick(object sender, EventArgs e)
        {
            var options = AppState.ClientOptions;
            options.ShowToolTip = toolTipCheck.Checked;
            options.FontSize = fontSizeCombo.SelectedIndex;
            options.IdleLogoutTime = (int)idleLogoutUpDown.Value;
            AppState.SelectedBrowser = AppState.Browsers[browserCombo.SelectedIndex];
            options.UseBrowserName = AppState.SelectedBrowser.Name;
            options.AllowAllCharacters = allCharsCheck.Checked;
            options.SaveAllWindowsPosition = positionCheck.Checked;
            options.IsSavePW = savePwCheck.Checked;
            AppState.SaveOptions();
            DialogResult = DialogResult.OK;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (AppState.ClientOptions.SaveAllWindowsPosition)
            {
                AppState.ClientOptions.SavePosition(Text, new Rectangle(Location, Size));
            }
        }
    }
}
