using System;
using System.Drawing;
using System.Windows.Forms;
using App.Client;

namespace Addins.Excel
{
    /// <summary>
    /// Logs in through AppState.LoginAsync; closes with OK once logged in, Cancel otherwise.
    /// </summary>
    public class LoginForm : TitledForm
    {
        private readonly TextBox idTextBox = new TextBox { Name = "idTextBox" };
        private readonly TextBox pwTextBox = new TextBox { Name = "pwTextBox", UseSystemPasswordChar = true };
        private readonly CheckBox savePwCheck = new CheckBox { Name = "savePwCheck", Text = "비밀번호 저장", AutoSize = true };
        private readonly Button loginButton = new Button { Name = "loginButton", Text = "로그인", BackColor = Color.White, FlatStyle = FlatStyle.Flat };

        public LoginForm()
        {
            Text = "로그인";
            ClientSize = new Size(300, 215);

            idTextBox.SetBounds(90, 47, 190, 21);
            pwTextBox.SetBounds(90, 77, 190, 21);
            savePwCheck.Location = new Point(90, 106);
            loginButton.SetBounds(90, 132, 190, 32);
            loginButton.FlatAppearance.BorderColor = Color.Silver;
            loginButton.Click += OnLoginClick;
            Controls.AddRange(new Control[] {
                new Label { Text = "아이디", Location = new Point(20, 51), AutoSize = true }, idTextBox,
                new Label { Text = "비밀번호", Location = new Point(20, 81), AutoSize = true }, pwTextBox,
                savePwCheck, loginButton,
                NewLink("회원가입", 28, () => AppState.AppConfig.RegisterUrl),
                NewLink("아이디 찾기", 113, () => AppState.AppConfig.FindIDUrl),
                NewLink("비밀번호 찾기", 198, () => AppState.AppConfig.FindPWUrl),
                new CloseButton { Location = new Point(ClientSize.Width - 30, 8) } });
            AcceptButton = loginButton;

            if (AppState.IsSavePW)
            {
                savePwCheck.Checked = true;
                idTextBox.Text = AppState.ClientOptions.SavedID;
                pwTextBox.Text = AppState.ClientOptions.SavedPassword;
            }
        }

        private LinkLabel NewLink(string text, int x, Func<string> url)
        {
            var link = new LinkLabel { Text = text, Location = new Point(x, 184), AutoSize = true, LinkColor = Color.DimGray };
            link.LinkClicked += (s, e) => BrowserLauncher.Launch(AppState.SelectedBrowser, url());
            return link;
        }

        private async void OnLoginClick(object sender, EventArgs e)
        {
            string id = idTextBox.Text.Trim();
            string password = pwTextBox.Text;
            // Disabled while waiting, so the form can be neither closed nor submitted twice.
            Enabled = false;
            try
            {
                ItemSetting result = await AppState.LoginAsync(id, password);
                if (result.Success)
                {
                    var options = AppState.ClientOptions;
                    if (options != null)
                    {
                        options.IsSavePW = savePwCheck.Checked;
                        options.SavedID = savePwCheck.Checked ? id : null;
                        options.SavedPassword = savePwCheck.Checked ? password : null;
                        AppState.SaveOptions();
                    }
                    DialogResult = DialogResult.OK;
                    return;
                }
                MessageBox.Show(this, result.Message ?? string.Format("로그인에 실패하였습니다. ({0})", result.Code), Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception ex)
            {
                AppState.LogError("LoginForm : " + ex);
                MessageBox.Show(this, "로그인 중 오류가 발생하였습니다.\r\n" + ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Enabled = true;
            pwTextBox.Focus();
            pwTextBox.SelectAll();
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape && Enabled)
            {
                DialogResult = DialogResult.Cancel;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            (idTextBox.TextLength == 0 ? idTextBox : pwTextBox).Focus();
        }
    }
}
