using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Addins.Excel;
using App.Client;
using Contacts;
using Xunit;

namespace Tests
{
    public class DialogTests
    {
        // Shows the form modal and clicks the button with that caption once it is up.
        static DialogResult ShowAndClick(Form form, string caption)
        {
            form.Shown += (s, e) => form.Controls.OfType<Button>().First(b => b.Text == caption).PerformClick();
            return form.ShowDialog();
        }

        static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true)[0];

        [Fact]
        public void SettingsOkSavesOptionsThatLoadReadsBack()
        {
            var saved = (AppState.RegistryKeyPath, AppState.Browsers, AppState.SelectedBrowser, AppState.ClientOptions, AppState.OptionsLoaded);
            try { SettingsOkSaves(); }
            finally { (AppState.RegistryKeyPath, AppState.Browsers, AppState.SelectedBrowser, AppState.ClientOptions, AppState.OptionsLoaded) = saved; }
        }

        void SettingsOkSaves()
        {
            AppState.RegistryKeyPath = @"Software\Bririnor\DialogTests";
            AppState.Browsers = new List<BrowserLauncher.BrowserInfo> { new BrowserLauncher.BrowserInfo { IsDefault = true, Name = "기본 브라우저" }, new BrowserLauncher.BrowserInfo { Name = "Firefox" } };
            AppState.SelectedBrowser = AppState.Browsers[0];
            AppState.ClientOptions = new BririnorOptions();
            using (SettingsForm form = new SettingsForm())
            {
                Find<CheckBox>(form, "toolTipCheck").Checked = false;
                Find<ComboBox>(form, "fontSizeCombo").SelectedIndex = 2;
                Find<NumericUpDown>(form, "idleLogoutUpDown").Value = 15;
                Find<ComboBox>(form, "browserCombo").SelectedIndex = 1;
                Find<CheckBox>(form, "allCharsCheck").Checked = true;
                Find<CheckBox>(form, "savePwCheck").Checked = true;
                Assert.Equal(DialogResult.OK, ShowAndClick(form, "확인"));
            }

            AppState.ClientOptions = null;
            AppState.OptionsLoaded = false;
            AppState.SelectedBrowser = null;
            try
            {
                AppState.LoadOptions(null);
            }
            catch (NullReferenceException)
            {
                // its last step, TryConnect, needs the client that only Initialize makes
            }
            BririnorOptions options = AppState.ClientOptions;
            Assert.False(options.ShowToolTip);
            Assert.Equal(2, options.FontSize);
            Assert.Equal(15, options.IdleLogoutTime);
            Assert.True(options.AllowAllCharacters);
            Assert.True(options.IsSavePW);
            Assert.Equal("Firefox", AppState.SelectedBrowser.Name);
        }

        [Fact]
        public void ReserveDateButtonsGiveTheirResults()
        {
            using (ReserveDateForm form = new ReserveDateForm())
            {
                form.SetTime(new DateTime(2031, 5, 6, 14, 35, 27));
                Assert.Equal(DialogResult.OK, ShowAndClick(form, "확인"));
                Assert.Equal(new DateTime(2031, 5, 6, 14, 35, 0), form.ReserveTime);
            }
            using (ReserveDateForm form = new ReserveDateForm())
            {
                form.SetTime(DateTime.MinValue);
                Assert.Equal(DialogResult.Abort, ShowAndClick(form, "예약취소"));
                Assert.Equal(DateTime.MinValue, form.ReserveTime);
            }
            using (ReserveDateForm form = new ReserveDateForm())
            {
                Assert.Equal(DialogResult.Cancel, ShowAndClick(form, "취소"));
            }
        }

        [Fact]
        public void PickedSpecialCharMovesToFrontOfRecent()
        {
            List<string> inserted = new List<string>();
            bool closed = false;
            SpecialCharForm form = new SpecialCharForm();
            form.SetSelectedHandler((action, text) => inserted.Add(action + text));
            form.SetRecentChars("☆○●◎◇◆□■△▲▽▼→←↑↓↔〓◁★");
            form.ShowWithClosedHandler(() => closed = true);
            form.Controls.OfType<Button>().First(b => b.Text == "★").PerformClick();
            Assert.Equal("★☆○●◎◇◆□■△▲▽▼→←↑↓↔〓◁", form.GetRecentChars());
            form.Controls.OfType<Button>().First(b => b.Text == "※").PerformClick();
            Assert.Equal("※★☆○●◎◇◆□■△▲▽▼→←↑↓↔〓", form.GetRecentChars());
            Assert.Equal(new[] { "Insert★", "Insert※" }, inserted);
            form.Close();
            Assert.True(closed);
        }
    }
}
