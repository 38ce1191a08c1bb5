using System;
using System.Drawing;
using System.Windows.Forms;
using App.Client;

namespace Contacts
{
    public delegate void SpecialCharHandler(PasteAction action, string text);

    /// <summary>
    /// Pages of symbols a phone can show, plus a row of the recently picked ones. Modeless: the
    /// close callback is the last thing the caller sets, so setting it shows the form.
    /// </summary>
    public class SpecialCharForm : Form
    {
        private const int Columns = 10;
        private const int CellSize = 30;
        private const int MaxRecent = 20;
        private static readonly string[] Pages =
        {
            "※☆★○●◎◇◆□■△▲▽▼→←↑↓↔〓◁◀▷▶♤♠♡♥♧♣⊙◈▣◐◑▒▤▥▨▧▦▩♨☏☎☜☞¶†‡↕↗↙↖↘♭♩♪♬§",
            "㉿㈜№㏇™㏂㏘℡®ªº《》「」『』【】〔〕〈〉＃＆＊＠±×÷≠≤≥∞∴°′″℃￠￡￥♂♀∠⊥⌒∂∇≡≒≪≫√∽∵∫∬∪∩",
            "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮㉠㉡㉢㉣㉤㉥㉦㉧㉨㉩㉪㉫㉬㉭ⅰⅱⅲⅳⅴⅵⅶⅷⅸⅹⅠⅡⅢⅣⅤⅥⅦⅧⅨⅩ½⅓⅔¼¾⅛⅜⅝⅞㉮㉯",
        };
        private readonly Button[] pageButtons = new Button[60];
        private readonly Button[] recentButtons = new Button[MaxRecent];
        private readonly Label pageLabel = new Label();
        private SpecialCharHandler selectedHandler;
        private Callback closedHandler;
        private string recent = "";
        private int currentPage;

        public SpecialCharForm()
        {
            Text = "특수문자";
            Font = new Font("굴림", 12F, FontStyle.Regular, GraphicsUnit.Point, 129);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            int width = Columns * CellSize;
            ClientSize = new Size(width + 20, 318);

            Label recentLabel = new Label { Text = "최근 사용한 문자", Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129), Location = new Point(10, 8), AutoSize = true };
            Controls.Add(recentLabel);
            for (int i = 0; i < MaxRecent; i++)
            {
                recentButtons[i] = AddCell(10 + i % Columns * CellSize, 26 + i / Columns * CellSize);
            }
            for (int i = 0; i < pageButtons.Length; i++)
            {
                pageButtons[i] = AddCell(10 + i % Columns * CellSize, 96 + i / Columns * CellSize);
            }

            Font smallFont = recentLabel.Font;
            Button prevButton = new Button { Text = "◀", Font = smallFont, Bounds = new Rectangle(10, 283, 40, 25) };
            prevButton.Click += delegate { CurrentPage = (currentPage + Pages.Length - 1) % Pages.Length; };
            pageLabel.Font = smallFont;
            pageLabel.TextAlign = ContentAlignment.MiddleCenter;
            pageLabel.Bounds = new Rectangle(55, 283, 50, 25);
            Button nextButton = new Button { Text = "▶", Font = smallFont, Bounds = new Rectangle(110, 283, 40, 25) };
            nextButton.Click += delegate { CurrentPage = (currentPage + 1) % Pages.Length; };
            Button closeButton = new Button { Text = "닫기", Font = smallFont, Bounds = new Rectangle(width - 70, 283, 80, 25) };
            closeButton.Click += delegate { Close(); };
            Controls.AddRange(new Control[] { prevButton, pageLabel, nextButton, closeButton });
            CancelButton = closeButton;
            ShowPage();
        }

        public int CurrentPage
        {
            get => currentPage;
            set
            {
                currentPage = Math.Max(0, Math.Min(Pages.Length - 1, value));
                ShowPage();
            }
        }

        public void SetSelectedHandler(SpecialCharHandler onSelected)
        {
            selectedHandler = onSelected;
        }

        /// <summary>
        /// Recently picked characters, most recent first.
        /// </summary>
        public void SetRecentChars(string recentChars)
        {
            recent = recentChars ?? "";
            ShowRecent();
        }

        public string GetRecentChars()
        {
            return recent;
        }

        public void ShowWithClosedHandler(Callback onClosed)
        {
            closedHandler = onClosed;
            Show(ActiveForm);
        }

        private Button AddCell(int x, int y)
        {
            Button button = new Button { Bounds = new Rectangle(x, y, CellSize, CellSize), FlatStyle = FlatStyle.Flat, BackColor = Color.White, Padding = Padding.Empty };
            button.FlatAppearance.BorderColor = Color.FromArgb(210, 210, 210);
            button.Click += OnCellClick;
            Controls.Add(button);
            return button;
        }

        private void ShowPage()
        {
            string page = Pages[currentPage];
            for (int i = 0; i < pageButtons.Length; i++)
            {
                pageButtons[i].Text = i < page.Length ? page[i].ToString() : "";
                pageButtons[i].Enabled = i < page.Length;
            }
            pageLabel.Text = (currentPage + 1) + " / " + Pages.Length;
        }

        private void ShowRecent()
        {
            for (int i = 0; i < recentButtons.Length; i++)
            {
                recentButtons[i].Text = i < recent.Length ? recent[i].ToString() : "";
                recentButtons[i].Enabled = i < recent.Length;
            }
        }

        /// <summary>
        /// The picked character moves to the front of the recent list, which keeps MaxRecent.
        /// </summary>
        private void OnCellClick(object sender, EventArgs e)
        {
            string text = ((Button)sender).Text;
            if (text.Length == 0)
            {
                return;
            }
            recent = text + recent.Replace(text, "");
            if (recent.Length > MaxRecent)
            {
                recent = recent.Substring(0, MaxRecent);
            }
            ShowRecent();
            selectedHandler?.Invoke(PasteAction.Insert, text);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            closedHandler?.Invoke();
        }
    }
}
