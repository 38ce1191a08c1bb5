/*
 * A fixed-size side panel showing the logged-in user's name, money and point balances, a logout
 * button, and link labels that open web pages, a notice popup or the settings dialog. Logout and a
 * confirmed settings dialog are reported upward through the handler stored by SetActionHandler;
 * the other links act directly through App.Client state, the browser launcher or a modal
 * WebPopupForm. RefreshUserInfo reloads the balances from the login data, marshalling to the UI
 * thread when needed.
 */
namespace Contacts
{
    public class SideMenuPanel : System.Windows.Forms.Panel
    {
        /// <summary>
        /// Null until SetActionHandler is called; both invocations use ?. so actions are dropped
        /// without a handler.
        /// </summary>
        private Addins.Excel.MenuActionHandler actionHandler;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PictureBox UserLogoBox;
        private System.Windows.Forms.Label UserNameLabel;
        private System.Windows.Forms.PictureBox MoneyIconBox;
        private System.Windows.Forms.PictureBox PointIconBox;
        private System.Windows.Forms.Label MoneyLabel;
        private System.Windows.Forms.Label PointLabel;
        private System.Windows.Forms.Label MoneyEndLabel;
        private System.Windows.Forms.Label PointEndLabel;
        private System.Windows.Forms.Button LogoutBtn;
        private System.Windows.Forms.LinkLabel HomepageBtn;
        private System.Windows.Forms.LinkLabel BankBtn;
        private System.Windows.Forms.LinkLabel RejectManBtn;
        private System.Windows.Forms.LinkLabel HelpBtn;
        private System.Windows.Forms.LinkLabel NoticeBtn;
        private System.Windows.Forms.LinkLabel OptionsBtn;
        private System.Windows.Forms.ToolTip ToolTips;
        public SideMenuPanel()
        {
            this.InitializeComponent();
        }
        public void SetActionHandler(Addins.Excel.MenuActionHandler handler)
        {
            actionHandler = handler;
        }
        internal void ClearState()
        {
        }
        internal void ApplyToolTipSettings()
        {
            // Activates or silences every tooltip set in InitializeComponent at once, following
            // the ShowToolTip option.
            ToolTips.Active = App.Client.AppState.ClientOptions.ShowToolTip;
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // Separators at y 170 and 480 bound the link group; icons at x 17 sit just left of the
            // labels at x 32, each within two pixels of its label's top.
            using (System.Drawing.Pen solidPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(210, 210, 210)))
            {
                e.Graphics.DrawLine(solidPen, 15, 170, 114, 170);
                e.Graphics.DrawLine(solidPen, 15, 480, 114, 480);
            }
            e.Graphics.DrawImage(Addins.Excel.ImageResources.home_icon, new System.Drawing.Point(17, 192));
            e.Graphics.DrawImage(Addins.Excel.ImageResources.bank_icon, new System.Drawing.Point(17, 223));
            e.Graphics.DrawImage(Addins.Excel.ImageResources.refusal_icon, new System.Drawing.Point(17, 253));
            e.Graphics.DrawImage(Addins.Excel.ImageResources.question_icon, new System.Drawing.Point(17, 280));
            e.Graphics.DrawImage(Addins.Excel.ImageResources.notice_icon, new System.Drawing.Point(17, 311));
            e.Graphics.DrawImage(Addins.Excel.ImageResources.setting_icon, new System.Drawing.Point(17, 495));
        }
        /// <summary>
        /// With login data, shows the user ID and formats both balances with N0, so 1234567 becomes
        /// 1,234,567 under a comma-grouping culture; without it, blanks the name and shows 0 for
        /// both.
        /// </summary>
        private void LoadUserInfo()
        {
            Bririnor.LoginResponseData user_info = App.Client.AppState.GetLoginData();
            if (user_info != null)
            {
                UserNameLabel.Text = App.Client.AppState.User.UserID;
                MoneyLabel.Text = user_info.SaveMoney.ToString("N0");
                PointLabel.Text = user_info.Point.ToString("N0");
                return;
            }
            UserNameLabel.Text = "";
            MoneyLabel.Text = "0";
            PointLabel.Text = "0";
        }
        internal void RefreshUserInfo()
        {
            // Before the handle exists nothing happens, so the labels keep their previous values
            // until a later call.
            if (this.IsHandleCreated)
            {
                if (this.InvokeRequired)
                {
                    // Invoke blocks the calling thread until LoadUserInfo has run on the UI
                    // thread.
                    this.Invoke(new System.Action(UpdateUserInfo));
                }
                else
                {
                    LoadUserInfo();
                }
            }
        }
        private void UserLogoBox_Click(object _, System.EventArgs e)
        {
        }
        private void LogoutBtn_Click(object sender, System.EventArgs e)
        {
            // Logout is passed upward rather than handled here, with null info.
            actionHandler?.Invoke(Addins.Excel.MenuAction.Logout, null);
        }
        private void LHomepageBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            App.Client.BrowserLauncher.Launch(App.Client.AppState.SelectedBrowser, App.Client.AppState.AppConfig.HomePage);
        }
        internal void ShowDepositWindow()
        {
            // With no current user both values are null and interpolate as empty query values.
            string userid = App.Client.AppState.User?.UserID;
            string key = App.Client.AppState.User?.Key;
            // The address is the configured host and base path plus the deposit page, with the
            // user's key and ID as query parameters.
            string url = "https://" + App.Client.AppState.AppConfig.MainHostName + App.Client.AppState.AppConfig.BasePath + $"/html/webMenu.htm?menu=deposit&KEY={key}&UID={userid}";
            // ShowDialog blocks until the popup closes, and using disposes it afterwards.
            using (Addins.Excel.WebPopupForm form = new Addins.Excel.WebPopupForm(false))
            {
                form.Open("", url);
                form.ShowDialog();
            }
        }
        private void LBankBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            ShowDepositWindow();
        }
        private void LRejectManBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            string userid = App.Client.AppState.User?.UserID;
            string key = App.Client.AppState.User?.Key;
            // Same construction as ShowDepositWindow, pointing at the reject-list page.
            string url = "https://" + App.Client.AppState.AppConfig.MainHostName + App.Client.AppState.AppConfig.BasePath + $"/html/editrejectphone.htm?KEY={key}&UID={userid}";
            using (Addins.Excel.WebPopupForm form = new Addins.Excel.WebPopupForm(false))
            {
                form.Open("", url);
                form.ShowDialog();
            }
        }
        private void LHelpBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            App.Client.BrowserLauncher.Launch(App.Client.AppState.SelectedBrowser, App.Client.AppState.AppConfig.HelpUrl);
        }
        private void LNoticeBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            using (Addins.Excel.WebPopupForm form = new Addins.Excel.WebPopupForm(false))
            {
                // The notice popup is made 40 pixels taller than its default size before it opens
                // with a title.
                form.SetSize(form.Size.Width, form.Size.Height + 40);
                form.Open("공지사항", App.Client.AppState.AppConfig.NoticeUrl);
                form.ShowDialog();
            }
        }
        internal void ShowOptionsDialog()
        {
            using (Addins.Excel.SettingsForm form = new Addins.Excel.SettingsForm())
            {
                // SettingsChanged is raised only when the dialog returns OK; cancelling reports
                // nothing.
                if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    actionHandler?.Invoke(Addins.Excel.MenuAction.SettingsChanged, null);
                }
            }
        }
        private void LOptionsBtn_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            ShowOptionsDialog();
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds the child controls; ToolTips is created with the components container, so Dispose
        /// releases it with the panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.UserLogoBox = new System.Windows.Forms.PictureBox();
            this.UserNameLabel = new System.Windows.Forms.Label();
            this.MoneyIconBox = new System.Windows.Forms.PictureBox();
            this.PointIconBox = new System.Windows.Forms.PictureBox();
            this.MoneyLabel = new System.Windows.Forms.Label();
            this.PointLabel = new System.Windows.Forms.Label();
            this.LogoutBtn = new System.Windows.Forms.Button();
            this.HomepageBtn = new System.Windows.Forms.LinkLabel();
            this.BankBtn = new System.Windows.Forms.LinkLabel();
            this.RejectManBtn = new System.Windows.Forms.LinkLabel();
            this.HelpBtn = new System.Windows.Forms.LinkLabel();
            this.NoticeBtn = new System.Windows.Forms.LinkLabel();
            this.OptionsBtn = new System.Windows.Forms.LinkLabel();
            this.MoneyEndLabel = new System.Windows.Forms.Label();
            this.PointEndLabel = new System.Windows.Forms.Label();
            this.ToolTips = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.UserLogoBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.MoneyIconBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointIconBox)).BeginInit();
            this.SuspendLayout();
            // 
            // UserLogoBox
            // 
            this.UserLogoBox.Image = global::Addins.Excel.ImageResources.login_icon;
            this.UserLogoBox.Location = new System.Drawing.Point(48, 16);
            this.UserLogoBox.Name = "UserLogoBox";
            this.UserLogoBox.Size = new System.Drawing.Size(23, 23);
            this.UserLogoBox.TabIndex = 0;
            this.UserLogoBox.TabStop = false;
            this.UserLogoBox.Click += new System.EventHandler(this.UserLogoBox_Click);
            // 
            // UserNameLabel
            // 
            this.UserNameLabel.BackColor = System.Drawing.Color.Transparent;
            this.UserNameLabel.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.UserNameLabel.Location = new System.Drawing.Point(3, 41);
            this.UserNameLabel.Margin = new System.Windows.Forms.Padding(0);
            this.UserNameLabel.Name = "UserNameLabel";
            this.UserNameLabel.Size = new System.Drawing.Size(120, 23);
            this.UserNameLabel.TabIndex = 0;
            this.UserNameLabel.Text = "Name";
            this.UserNameLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // MoneyIconBox
            // 
            this.MoneyIconBox.BackColor = System.Drawing.Color.Transparent;
            this.MoneyIconBox.Image = global::Addins.Excel.ImageResources.money_icon;
            this.MoneyIconBox.Location = new System.Drawing.Point(22, 71);
            this.MoneyIconBox.Name = "MoneyIconBox";
            this.MoneyIconBox.Size = new System.Drawing.Size(15, 15);
            this.MoneyIconBox.TabIndex = 0;
            this.MoneyIconBox.TabStop = false;
            // 
            // PointIconBox
            // 
            this.PointIconBox.BackColor = System.Drawing.Color.Transparent;
            this.PointIconBox.Image = global::Addins.Excel.ImageResources.point_icon;
            this.PointIconBox.Location = new System.Drawing.Point(22, 96);
            this.PointIconBox.Name = "PointIconBox";
            this.PointIconBox.Size = new System.Drawing.Size(15, 15);
            this.PointIconBox.TabIndex = 0;
            this.PointIconBox.TabStop = false;
            // 
            // MoneyLabel
            // 
            this.MoneyLabel.BackColor = System.Drawing.Color.Transparent;
            this.MoneyLabel.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.MoneyLabel.ForeColor = System.Drawing.Color.FromArgb(79, 123, 228);
            this.MoneyLabel.Location = new System.Drawing.Point(42, 67);
            this.MoneyLabel.Name = "MoneyLabel";
            this.MoneyLabel.Size = new System.Drawing.Size(56, 23);
            this.MoneyLabel.TabIndex = 0;
            this.MoneyLabel.Text = "0";
            this.MoneyLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // PointLabel
            // 
            this.PointLabel.BackColor = System.Drawing.Color.Transparent;
            this.PointLabel.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.PointLabel.ForeColor = System.Drawing.Color.FromArgb(79, 123, 228);
            this.PointLabel.Location = new System.Drawing.Point(42, 92);
            this.PointLabel.Name = "PointLabel";
            this.PointLabel.Size = new System.Drawing.Size(56, 23);
            this.PointLabel.TabIndex = 0;
            this.PointLabel.Text = "0";
            this.PointLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // LogoutBtn
            // 
            this.LogoutBtn.BackColor = System.Drawing.Color.FromArgb(162, 165, 172);
            this.LogoutBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.LogoutBtn.FlatAppearance.BorderSize = 0;
            this.LogoutBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.LogoutBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.LogoutBtn.ForeColor = System.Drawing.Color.White;
            this.LogoutBtn.Location = new System.Drawing.Point(20, 122);
            this.LogoutBtn.Name = "LogoutBtn";
            this.LogoutBtn.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.LogoutBtn.Size = new System.Drawing.Size(87, 31);
            this.LogoutBtn.TabIndex = 0;
            this.LogoutBtn.Text = "로그아웃";
            this.ToolTips.SetToolTip(this.LogoutBtn, "로그아웃 하고 로그인 화면으로 갑니다.");
            this.LogoutBtn.UseVisualStyleBackColor = false;
            this.LogoutBtn.Click += new System.EventHandler(this.LogoutBtn_Click);
            // 
            // HomepageBtn
            // 
            this.HomepageBtn.ActiveLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HomepageBtn.BackColor = System.Drawing.Color.Transparent;
            this.HomepageBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.HomepageBtn.ForeColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HomepageBtn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.HomepageBtn.LinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HomepageBtn.Location = new System.Drawing.Point(32, 190);
            this.HomepageBtn.Name = "HomepageBtn";
            this.HomepageBtn.Size = new System.Drawing.Size(100, 23);
            this.HomepageBtn.TabIndex = 0;
            this.HomepageBtn.TabStop = true;
            this.HomepageBtn.Text = "홈페이지";
            this.HomepageBtn.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ToolTips.SetToolTip(this.HomepageBtn, "누리샘 홈페이지로 갑니다.");
            this.HomepageBtn.VisitedLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HomepageBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LHomepageBtn_LinkClicked);
            // 
            // BankBtn
            // 
            this.BankBtn.ActiveLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.BankBtn.BackColor = System.Drawing.Color.Transparent;
            this.BankBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.BankBtn.ForeColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.BankBtn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.BankBtn.LinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.BankBtn.Location = new System.Drawing.Point(32, 225);
            this.BankBtn.Name = "BankBtn";
            this.BankBtn.Size = new System.Drawing.Size(100, 23);
            this.BankBtn.TabIndex = 0;
            this.BankBtn.TabStop = true;
            this.BankBtn.Text = "전용계좌";
            this.ToolTips.SetToolTip(this.BankBtn, "고객님의 전용계좌 정보입니다.");
            this.BankBtn.VisitedLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.BankBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LBankBtn_LinkClicked);
            // 
            // RejectManBtn
            // 
            this.RejectManBtn.ActiveLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.RejectManBtn.BackColor = System.Drawing.Color.Transparent;
            this.RejectManBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.RejectManBtn.ForeColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.RejectManBtn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.RejectManBtn.LinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.RejectManBtn.Location = new System.Drawing.Point(32, 255);
            this.RejectManBtn.Name = "RejectManBtn";
            this.RejectManBtn.Size = new System.Drawing.Size(100, 23);
            this.RejectManBtn.TabIndex = 0;
            this.RejectManBtn.TabStop = true;
            this.RejectManBtn.Text = "수신거부관리";
            this.ToolTips.SetToolTip(this.RejectManBtn, "홈페이지에서 수신 거부 관리를 합니다.");
            this.RejectManBtn.VisitedLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.RejectManBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LRejectManBtn_LinkClicked);
            // 
            // HelpBtn
            // 
            this.HelpBtn.ActiveLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HelpBtn.BackColor = System.Drawing.Color.Transparent;
            this.HelpBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.HelpBtn.ForeColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HelpBtn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.HelpBtn.LinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HelpBtn.Location = new System.Drawing.Point(32, 282);
            this.HelpBtn.Name = "HelpBtn";
            this.HelpBtn.Size = new System.Drawing.Size(100, 23);
            this.HelpBtn.TabIndex = 0;
            this.HelpBtn.TabStop = true;
            this.HelpBtn.Text = "도움말";
            this.ToolTips.SetToolTip(this.HelpBtn, "홈페이지에서 상세한 도움말을 봅니다.");
            this.HelpBtn.VisitedLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.HelpBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LHelpBtn_LinkClicked);
            // 
            // NoticeBtn
            // 
            this.NoticeBtn.ActiveLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.NoticeBtn.BackColor = System.Drawing.Color.Transparent;
            this.NoticeBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.NoticeBtn.ForeColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.NoticeBtn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.NoticeBtn.LinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.NoticeBtn.Location = new System.Drawing.Point(32, 312);
            this.NoticeBtn.Name = "NoticeBtn";
            this.NoticeBtn.Size = new System.Drawing.Size(100, 23);
            this.NoticeBtn.TabIndex = 0;
            this.NoticeBtn.TabStop = true;
            this.NoticeBtn.Text = "공지사항";
            this.ToolTips.SetToolTip(this.NoticeBtn, "공지사항을 확인합니다.");
            this.NoticeBtn.VisitedLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.NoticeBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LNoticeBtn_LinkClicked);
            // 
            // OptionsBtn
            // 
            this.OptionsBtn.ActiveLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.OptionsBtn.BackColor = System.Drawing.Color.Transparent;
            this.OptionsBtn.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.OptionsBtn.ForeColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.OptionsBtn.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.OptionsBtn.LinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.OptionsBtn.Location = new System.Drawing.Point(32, 496);
            this.OptionsBtn.Name = "OptionsBtn";
            this.OptionsBtn.Size = new System.Drawing.Size(100, 23);
            this.OptionsBtn.TabIndex = 0;
            this.OptionsBtn.TabStop = true;
            this.OptionsBtn.Text = "환경설정";
            this.ToolTips.SetToolTip(this.OptionsBtn, "여러가지 설정을 변경 합니다.");
            this.OptionsBtn.VisitedLinkColor = System.Drawing.Color.FromArgb(81, 81, 81);
            this.OptionsBtn.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LOptionsBtn_LinkClicked);
            // 
            // MoneyEndLabel
            // 
            this.MoneyEndLabel.BackColor = System.Drawing.Color.Transparent;
            this.MoneyEndLabel.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.MoneyEndLabel.ForeColor = System.Drawing.Color.Black;
            this.MoneyEndLabel.Location = new System.Drawing.Point(98, 67);
            this.MoneyEndLabel.Name = "MoneyEndLabel";
            this.MoneyEndLabel.Size = new System.Drawing.Size(23, 23);
            this.MoneyEndLabel.TabIndex = 0;
            this.MoneyEndLabel.Text = "원";
            this.MoneyEndLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // PointEndLabel
            // 
            this.PointEndLabel.BackColor = System.Drawing.Color.Transparent;
            this.PointEndLabel.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.PointEndLabel.ForeColor = System.Drawing.Color.Black;
            this.PointEndLabel.Location = new System.Drawing.Point(98, 91);
            this.PointEndLabel.Name = "PointEndLabel";
            this.PointEndLabel.Size = new System.Drawing.Size(23, 26);
            this.PointEndLabel.TabIndex = 0;
            this.PointEndLabel.Text = "점";
            this.PointEndLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // SideMenuPanel
            // 
            this.BackColor = System.Drawing.Color.FromArgb(246, 246, 246);
            this.Controls.Add(this.UserLogoBox);
            this.Controls.Add(this.UserNameLabel);
            this.Controls.Add(this.MoneyIconBox);
            this.Controls.Add(this.MoneyLabel);
            this.Controls.Add(this.MoneyEndLabel);
            this.Controls.Add(this.PointIconBox);
            this.Controls.Add(this.PointLabel);
            this.Controls.Add(this.PointEndLabel);
            this.Controls.Add(this.LogoutBtn);
            this.Controls.Add(this.HomepageBtn);
            this.Controls.Add(this.BankBtn);
            this.Controls.Add(this.RejectManBtn);
            this.Controls.Add(this.HelpBtn);
            this.Controls.Add(this.NoticeBtn);
            this.Controls.Add(this.OptionsBtn);
            this.Font = new System.Drawing.Font("굴림", 9.0F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, (System.Byte)129);
            this.Size = new System.Drawing.Size(126, 526);
            ((System.ComponentModel.ISupportInitialize)(this.UserLogoBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.MoneyIconBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.PointIconBox)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Parameterless wrapper used as the Action target when RefreshUserInfo marshals through
        /// Invoke.
        /// </summary>
        private void UpdateUserInfo()
        {
            LoadUserInfo();
        }
    }
}
