using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Client;
using App.Responses;
using Bririnor;
using Xunit;

namespace Tests
{
    // Image editor (job 13) under Xvfb. Modal boxes and file dialogs are answered by a timer that
    // records them and cancels them, as a user pressing Escape would.
    public class ImageEditorTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "imgedit_" + Guid.NewGuid().ToString("N"));
        private readonly List<string> dialogs = new List<string>();

        public ImageEditorTests()
        {
            Directory.CreateDirectory(dir);
            AppState.ClientOptions = new BririnorOptions();
            AppState.User = new LoginSession();
            AppState.User.Login("tester", "pw", new LoginResponseData { MmsFee = 100, Mms2Fee = 150, Mms3Fee = 200 });
        }

        public void Dispose() => Directory.Delete(dir, true);

        [Fact]
        public void EditorLoadsEditsReordersAndReturnsPictures()
        {
            string png = Picture("redblue.png", 40, 20, (x, y) => x < 20 ? Color.Red : Color.Blue);
            string green = Picture("green.png", 30, 30, (x, y) => Color.Lime);
            string yellow = Picture("yellow.png", 10, 10, (x, y) => Color.Yellow);
            RunUi(() =>
            {
                var slots = new List<TempImage> { new TempImage(png, false), new TempImage(null, false), new TempImage(null, false) };
                var form = new ImageEditorForm(-1, slots);
                var images = Get<TempImage[]>(form, "images");
                form.Show();
                // Index -1 asks for a new picture: the file dialog opens; cancelling shows slot 0.
                Assert.Contains("이미지 열기", dialogs);
                Assert.Equal(0, Get<int>(form, "selectedIndex"));
                Assert.Equal(new Size(40, 20), images[0].Picture.Size);

                Click(form, "ImageRotateRightPB");
                Assert.Equal(new Size(20, 40), images[0].Picture.Size);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)images[0].Picture).GetPixel(10, 5).ToArgb());
                Click(form, "ImageFlipVerticalPB");
                Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)images[0].Picture).GetPixel(10, 5).ToArgb());
                Invoke(form, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.Z));
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)images[0].Picture).GetPixel(10, 5).ToArgb());
                Assert.True(images[0].IsEdited);

                Click(form, "ZoomInBtn");
                Assert.Equal("110%", Get<Label>(form, "PercentLabel").Text);
                var combo = Get<ComboBox>(form, "ZoomCombo");
                combo.SelectedIndex = combo.Items.Count - 1;
                Assert.Equal("300%", Get<Label>(form, "PercentLabel").Text);

                // Crop: drag a band over the top half of the 60x120 view (300 %).
                Click(form, "ImageRegionPB");
                Assert.False(Get<Button>(form, "OKBtn").Enabled);
                var box = Get<ZoomablePanel>(form, "PicturePanel").Controls.OfType<ImageBox>().Single();
                Invoke(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Invoke(box, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 30, 30, 0));
                Invoke(box, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 60, 60, 0));
                Assert.Equal(new Size(20, 20), images[0].Picture.Size);
                Assert.Equal(Color.Red.ToArgb(), ((Bitmap)images[0].Picture).GetPixel(19, 19).ToArgb());
                Assert.True(Get<Button>(form, "OKBtn").Enabled);

                Invoke(form, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { green, yellow }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.Equal(new Size(30, 30), images[1].Picture.Size);
                Assert.Equal(new Size(10, 10), images[2].Picture.Size);
                Assert.True(images[1].IsTemp && images[1].Path.EndsWith(".jpg"));

                Click(form, "Down1Btn"); // first two swap places; the edited picture, now second, is selected
                Assert.Equal(new Size(30, 30), images[0].Picture.Size);
                Click(form, "ImageRollbackPB");
                Assert.Equal(new Size(40, 20), images[1].Picture.Size);
                Assert.False(images[1].IsEdited);
                Click(form, "ImageRotateLeftPB");
                Click(form, "Delete3Btn");
                Assert.True(string.IsNullOrEmpty(images[2].OriginalPath));
                Assert.False(Get<Button>(form, "Delete3Btn").Enabled);

                string greenTemp = images[0].Path;
                Get<Button>(form, "OKBtn").PerformClick();
                Assert.Equal(DialogResult.OK, form.DialogResult);
                Assert.Equal(2, form.SavedImages.Count);
                Assert.Equal(greenTemp, form.SavedImages[0].Path); // unedited temp copy handed over
                Assert.NotEqual(png, form.SavedImages[1].Path);    // edited picture written anew
                using (var saved = (Bitmap)ImageUtil.LoadImage(form.SavedImages[1].Path))
                {
                    Assert.Equal(new Size(20, 40), saved.Size);
                    Assert.True(saved.GetPixel(10, 35).R > 200 && saved.GetPixel(10, 5).B > 200); // rotated left: red below
                }
                form.Dispose();
            });
            Assert.Single(dialogs);
        }

        [Fact]
        public void UnreadablePictureIsRefusedAndTheOthersKeepTheirSlots()
        {
            string bad = Path.Combine(dir, "bad.png");
            File.WriteAllText(bad, "not a picture");
            string good = Picture("good.png", 8, 8, (x, y) => Color.Lime);
            Func<string, DragEventArgs> drop = file => new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { file }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
            RunUi(() =>
            {
                // The second picture was clicked; the first can no longer be read.
                var form = new ImageEditorForm(1, new List<TempImage> { new TempImage(bad, false), new TempImage(good, false), new TempImage(null, false) });
                Assert.StartsWith("원본 이미지를 가져오지 못했습니다.\n" + bad, dialogs[0]);
                var images = Get<TempImage[]>(form, "images");
                Assert.True(string.IsNullOrEmpty(images[0].OriginalPath));
                Assert.Equal(good, images[1].OriginalPath);
                form.Show();
                Assert.Equal(1, Get<int>(form, "selectedIndex"));
                // A dropped file that is no picture is refused and the shown picture stays.
                Invoke(form, "OnDragDrop", drop(bad));
                Assert.Equal(1, Get<int>(form, "selectedIndex"));
                Assert.True(string.IsNullOrEmpty(images[0].OriginalPath));
                form.Dispose();

                // An editor opened without pictures deletes the one dropped into it.
                var blank = new ImageEditorForm();
                Invoke(blank, "OnDragDrop", drop(good));
                blank.Show();
                Click(blank, "Delete1Btn");
                Assert.All(Get<TempImage[]>(blank, "images"), i => Assert.True(string.IsNullOrEmpty(i.OriginalPath)));
                blank.Dispose();
            });
            Assert.Null(ImageUtil.LoadAsTempFile(bad, false));
        }

        [Fact]
        public void TempFilesAreJpegWithinTheAttachmentLimit()
        {
            var random = new Random(1);
            string noisy = Picture("noise.png", 800, 600, (x, y) => Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
            using (var image = ImageUtil.LoadImage(noisy))
            {
                foreach (var temp in new[] { ImageUtil.SaveToTempFileCompact(image, false), ImageUtil.LoadAsTempFile(noisy, false) })
                {
                    byte[] data = File.ReadAllBytes(temp.Path);
                    Assert.InRange(data.Length, 1000, AppState.MaxAttachmentBytes);
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, data.Take(2));
                    using (var back = ImageUtil.LoadImage(temp.Path)) Assert.InRange(back.Width * 3.0 / back.Height, 3.9, 4.1);
                    File.Delete(temp.Path);
                }
            }
        }

        private string Picture(string name, int w, int h, Func<int, int, Color> color)
        {
            string path = Path.Combine(dir, name);
            using (var bitmap = new Bitmap(w, h))
            {
                for (int x = 0; x < w; x++) for (int y = 0; y < h; y++) bitmap.SetPixel(x, y, color(x, y));
                bitmap.Save(path, ImageFormat.Png);
            }
            return path;
        }

        private void RunUi(Action body)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                var closer = new System.Windows.Forms.Timer { Interval = 100 };
                closer.Tick += (s, e) =>
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        var text = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                        dialogs.Add((string)text ?? f.Text);
                        f.DialogResult = DialogResult.Cancel;
                    }
                };
                closer.Start();
                try { body(); } catch (Exception ex) { error = ex; }
                closer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000), "UI thread hung");
            if (error != null) throw new Exception("UI failure", error);
        }

        private static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(o);

        private static void Invoke(object o, string method, EventArgs e)
        {
            o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null).Invoke(o, new object[] { e });
            Application.DoEvents();
        }

        // A click as the user makes it: only on an enabled, visible control.
        private static void Click(Form form, string name)
        {
            var control = Get<Control>(form, name);
            Assert.True(control.Enabled && control.Visible, name + " is not clickable");
            Invoke(control, "OnClick", EventArgs.Empty);
        }
    }
}
