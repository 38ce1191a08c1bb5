using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Addins.Excel;
using App.Client;
using Bririnor;
using Contacts;
using Xunit;

namespace Tests
{
    [Collection("AppState")]
    public class ComposerTests
    {
        static void LogIn(int free, int money)
        {
            AppState.User = new LoginSession();
            AppState.User.Login("tester", null, new LoginResponseData
            {
                Key = "K", FreeCount = free, SaveMoney = money,
                SmsFee = 20, LmsFee = 50, MmsFee = 100, Mms2Fee = 150, Mms3Fee = 200
            });
        }

        static RequestData Row(string phone, bool selected, bool flagged = false)
        {
            return new RequestData { PhoneNumber = phone, Selected = selected, IsOverseas = flagged };
        }

        [Fact]
        public void FeeCalculator_KindsByBytesAndFreeCount()
        {
            LogIn(2, 10000);
            var texts = new Dictionary<string, string>
            {
                ["010-1111-2222"] = new string('a', 90), ["010-1111-3333"] = "hi", ["010-1111-4444"] = new string('c', 91),
                ["010-1111-5555"] = new string('d', 2001), ["010-1111-6666"] = "x", ["010-1111-7777"] = new string('가', 45) + "\r\n"
            };
            var rows = new List<RequestData>
            {
                Row("010-1111-2222", true), Row("010-1111-3333", true), Row("010-1111-4444", true),
                Row("010-1111-5555", true), Row("010-1111-6666", false, true), Row("010-1111-7777", true, true)
            };
            var calc = new FeeCalculator("", 0, true, rows, (t, d, a) => new ConvertedMessage { Text = texts[d.PhoneNumber], Recipient = d });

            Assert.Equal(OptionFlags.Option2, calc.Calculate());
            Assert.Equal(new[] { 6, 5, 2 }, new[] { calc.TotalCount, calc.ProcessedCount, calc.FlaggedCount });
            Assert.Equal(new[] { 2, 1, 2 }, new[] { calc.FreeSmsCount, calc.ChargedSmsCount, calc.LongCount });
            Assert.Equal(new[] { 20, 100, 0, 120, 9880 }, new[] { calc.SmsCharge, calc.LmsCharge, calc.MmsCharge, calc.TotalFee, calc.BalanceAfterFees });
            Assert.Equal(new[] { MessageKind.Sms, MessageKind.Sms, MessageKind.Lms, MessageKind.Lms, MessageKind.Sms }, calc.Details.Select(r => r.Kind).ToArray());
            Assert.Equal("01011112222", calc.Details[0].NormalizedNumber);
            Assert.Equal(90, calc.Details[4].Bytes.Length);
        }

        [Fact]
        public void FeeCalculator_PictureMessagesUseTheFeeOfTheirPictureCount()
        {
            LogIn(5, 10000);
            int[] expected = { 200, 300, 400 };
            for (int pictures = 1; pictures <= 3; pictures++)
            {
                var rows = new List<RequestData> { Row("010-1", true), Row("010-2", true) };
                var calc = new FeeCalculator("", pictures, false, rows, (t, d, a) => new ConvertedMessage { Text = "short" });
                Assert.Equal(OptionFlags.None, calc.Calculate());
                Assert.Equal(new[] { 2, 0, expected[pictures - 1] }, new[] { calc.MmsCount, calc.FreeSmsCount, calc.MmsCharge });
                Assert.Null(calc.Details);
            }
        }

        [Fact]
        public void FeeCalculator_ShortBalanceAndConversionFlags()
        {
            LogIn(0, 30);
            var adjusts = new List<bool>();
            int call = 0;
            var rows = new List<RequestData> { Row("1", true), Row("2", true), Row("3", true), Row("4", true) };
            var calc = new FeeCalculator("tbl", 0, false, rows, (t, d, a) =>
            {
                Assert.Equal("tbl", t);
                adjusts.Add(a);
                call++;
                return call == 3 ? null : new ConvertedMessage { Text = "m", EmptyCellReplaced = call == 1, ColumnsReplaced = call == 2 };
            });

            Assert.Equal(OptionFlags.Option1 | OptionFlags.Option3, calc.Calculate());
            Assert.Equal(new[] { false, true, true, true }, adjusts);
            Assert.True(calc.IsColumnReplace);
            Assert.Equal(new[] { 3, 60, -30 }, new[] { calc.ChargedSmsCount, calc.TotalFee, calc.BalanceAfterFees });
        }

        [Fact]
        public void TextFormatter_NormalisesLineBreaksCharactersAndPopupText()
        {
            Assert.Equal("a\nb\nc\n", TextFormatter.NormalizeLineBreaks("a\r\nb\rc\n"));
            Assert.Equal(TextFormatter.NormalizeLineBreaks("a\r\nb\rc"), TextFormatter.NormalizeLineBreaks(TextFormatter.NormalizeLineBreaks("a\r\nb\rc")));
            Assert.Equal("", TextFormatter.NormalizeLineBreaks(null));
            Assert.Equal("a b\tc\r\nd", TextFormatter.RemoveUnprintable("a\u00A0b\tc\r\n\u0001\u200Bd\uFEFF"));
            Assert.Equal("x < y & z\r\nnext", TextFormatter.DecodePopupText("x &lt; y &amp; z<BR />next\0\0"));
        }

        [Fact]
        public void BorderedControlsAndIconButtonPaintTheWholeControlWhateverPartIsRepainted()
        {
            var button = new IconButton { Text = "확인", Size = new Size(60, 30), FlatStyle = FlatStyle.Flat };
            var controls = new Control[] { new BorderedLabel { BorderColor = Color.Red, Size = new Size(60, 30) }, new BorderedPanel { BorderColor = Color.Red, Size = new Size(60, 30) }, button };
            var part = new Rectangle(30, 0, 30, 30);
            foreach (Control control in controls)
                using (Bitmap whole = Paint(control, control.ClientRectangle), half = Paint(control, part))
                    for (int x = part.Left; x < part.Right; x++)
                        for (int y = part.Top; y < part.Bottom; y++)
                            Assert.True(whole.GetPixel(x, y) == half.GetPixel(x, y), control.GetType().Name + " differs at " + x + "," + y);
            int changed = 0;
            button.TextChanged += (s, e) => changed++;
            button.Text = "취소";
            Assert.Equal(1, changed);
        }

        static Bitmap Paint(Control control, Rectangle clip)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new PaintEventArgs(graphics, clip) });
            }
            return bitmap;
        }

        [Fact]
        public void PhoneNormalizer_AcceptsKoreanSenderNumbersOnly()
        {
            string[,] valid = { { "01012345678", "010-1234-5678" }, { "02-123-4567", "02-123-4567" }, { "0311234567", "031-123-4567" }, { "15881234", "1588-1234" }, { "1600-1234", "1600-1234" } };
            for (int i = 0; i < valid.GetLength(0); i++)
            {
                string phone = valid[i, 0];
                Assert.True(PhoneNormalizer.TryNormalize(ref phone), valid[i, 0]);
                Assert.Equal(valid[i, 1], phone);
            }
            foreach (string bad in new[] { null, "", "0101234567", "12345678", "010-1234-567a", "09912345678", "1234-5678" })
            {
                string phone = bad;
                Assert.False(PhoneNormalizer.TryNormalize(ref phone), bad);
                Assert.Equal(bad, phone);
            }
        }
    }
}
