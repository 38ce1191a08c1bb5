/*
 * Collects up to three pictures in fixed slots, lets the user edit the selected one on a zoomable
 * panel (rotate, flip, crop, undo, revert), reorder or delete slots, and returns the results as
 * TempImage objects in SavedImages. The images array holds the slot data, previewBoxes hold cloned
 * thumbnails, and PicturePanel shows the selected slot's working image. Each edit pushes a clone
 * onto rollbackStack, changes the panel, then copies the panel's working image into both the
 * preview and the slot. SelectImage clears the undo history and recounts imageCount from the
 * previews, so previews must be updated before it runs. OKBtn_Click fills SavedImages before
 * setting DialogResult, and FormClosed disposes what remains.
 */
using App.Client;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace App.Responses
{
    public class ImageEditorForm : ScalableForm
    {
        /// <summary>
        /// Guards rollbackStack; CleanupRollback, ReinforceRollback and GetRollback each take it
        /// before touching the stack.
        /// </summary>
        private readonly object rollbackLock = new object();
        /// <summary>
        /// Clones of the working image taken before each edit, newest on top; Ctrl+Z pops one, and
        /// CleanupRollback disposes whatever is left when a slot is selected or the form closes.
        /// </summary>
        private readonly Stack<Image> rollbackStack = new Stack<Image>();
        /// <summary>
        /// The three slots, in display order. A slot counts as empty when it is null or its
        /// OriginalPath is empty (see IsEmptyImage); index i lines up with previewBoxes[i] and
        /// backBoxes[i].
        /// </summary>
        private readonly TempImage[] images = new TempImage[3];
        /// <summary>
        /// Thumbnail boxes; the number of them holding an image is what CountImages stores in
        /// imageCount.
        /// </summary>
        private readonly PictureBox[] previewBoxes = new PictureBox[3];
        /// <summary>
        /// Frame boxes behind the thumbnails; the selected slot's frame shows BackActiveBitmap, the
        /// others BackBitmap.
        /// </summary>
        private readonly PictureBox[] backBoxes = new PictureBox[3];
        /// <summary>
        /// Drawn by OnPaint in the 30-pixel header bar, since the form has no system border.
        /// </summary>
        private readonly string title = "사진 편집/불러오기";
        /// <summary>
        /// Filled only by OKBtn_Click; stays null if the form is closed any other way.
        /// </summary>
        public List<TempImage> SavedImages;
        public Bitmap BackActiveBitmap;
        public Bitmap BackBitmap;
        /// <summary>
        /// -1 means no slot is selected.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Set by CountImages from the previews; the constructor also raises it once per picture it
        /// loads, before SelectImage recounts.
        /// </summary>
        private int imageCount;
        private IContainer components;
        private Button OKBtn;
        private Button CancelBtn;
        private ZoomablePanel PicturePanel;
        private Label PercentLabel;
        private Button ZoomInBtn;
        private Button ZoomOutBtn;
        private ComboBox ZoomCombo;
        private MultiColorLabel PictureInfoLabel;
        private PictureBox PictureBox1;
        private PictureBox PictureBox2;
        private PictureBox PictureBox3;
        private MultiColorLabel label1;
        private Button Down1Btn;
        private Button Up1Btn;
        private Button Delete1Btn;
        private Button Down2Btn;
        private Button Up2Btn;
        private Button Delete2Btn;
        private Button Down3Btn;
        private Button Up3Btn;
        private Button Delete3Btn;
        private Panel ZoomPanel;
        private PictureBox ImageLoadPB;
        private PictureBox ImageRotateLeftPB;
        private PictureBox ImageRotateRightPB;
        private PictureBox ImageFlipHorizontalPB;
        private PictureBox ImageFlipVerticalPB;
        private PictureBox ImageRegionPB;
        private PictureBox ImageRollbackPB;
        private PictureBox BackPictureBox1;
        private PictureBox BackPictureBox2;
        private PictureBox BackPictureBox3;

        /// <summary>
        /// Starts with all three slots empty, so the Load handler opens the file dialog on slot 0.
        /// </summary>
        public ImageEditorForm()
        {
            InitializeComponent();

            // Placed 30 pixels from the right edge so it sits inside the header bar that OnPaint
            // draws.
            Controls.Add(new CloseButton
            {
                Location = new Point(ClientRectangle.Width - 30, 8)
            });

            Initialize();

            RefreshDpi();
        }

        /// <summary>
        /// Copies the caller's entries into the slots in list order and loads each picture from its
        /// OriginalPath; p_Index is the preferred slot to select once the form loads.
        /// </summary>
        public ImageEditorForm(int p_Index, List<TempImage> p_List)
        {
            InitializeComponent();

            Initialize();

            Controls.Add(new CloseButton
            {
                Location = new Point(ClientRectangle.Width - 30, 8)
            });

            selectedIndex = p_Index;

            if (p_List != null)
            {
                var i = 0;

                foreach (var item in p_List)
                {
                    // A null or pathless entry gets a fresh empty TempImage, so the slot reads as
                    // empty to IsEmptyImage.
                    if ((item == null) ||
                        string.IsNullOrEmpty(item.OriginalPath))
                    {
                        images[i] = new TempImage(null, false);

                        i += 1;

                        continue;
                    }

                    Image original;

                    try
                    {
                        // The slot is written only after this load succeeds, so a failed entry
                        // keeps the empty TempImage that Initialize put there.
                        original = ImageUtil.LoadImage(item.OriginalPath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "원본 이미지를 가져오지 못했습니다.\n" + item.OriginalPath + "\n" + ex.Message, "오류");

                        // Its slot stays empty, as for a pathless entry.
                        i += 1;

                        continue;
                    }

                    // The slot holds the result of Duplicate, not the caller's item itself.
                    images[i] = item.Duplicate();

                    if (string.IsNullOrEmpty(images[i].OriginalPath) == false)
                    {
                        // The preview receives its own clone inside UpdatePreview, while the slot
                        // keeps the loaded image as its picture with the edited flag false.
                        UpdatePreview(i, original);

                        images[i].SetPicture(original, false);

                        imageCount += 1;
                    }

                    i += 1;
                }
            }

            // Picks the starting slot. Example: slots 0 and 1 loaded and p_Index -1 gives
            // imageCount 2, so selectedIndex becomes 2, the first empty slot; with all three
            // loaded it is 0. A p_Index that names an empty slot is redirected to the first empty
            // slot, which the Load handler then fills through the file dialog.
            if (p_Index < 0)
            {
                if (imageCount < 3)
                {
                    selectedIndex = FindEmptyImage();
                }
                else
                {
                    selectedIndex = 0;
                }
            }
            else
            {
                if (IsEmptyImage(p_Index))
                {
                    selectedIndex = FindEmptyImage();
                }
                else
                {
                    selectedIndex = p_Index;
                }
            }

            RefreshDpi();
        }

        /// <summary>
        /// Shared setup for both constructors; it uses the designer controls, so
        /// InitializeComponent must run first.
        /// </summary>
        private void Initialize()
        {
            for (var i = 0; i < 3; i++) images[i] = new TempImage(null, false);
            // A stored position is applied only when its width and height are positive; otherwise
            // the CenterParent start position set by InitializeComponent stays.
            if (AppState.ClientOptions.SaveAllWindowsPosition)
            {
                // Keyed by Text, the same key ImageEditorForm_FormClosing saves under.
                var s_Point = AppState.ClientOptions.GetPosition(Text);

                if ((s_Point.Width > 0) && (s_Point.Height > 0))
                {
                    Location = s_Point.Location;
                    StartPosition = FormStartPosition.Manual;
                }
            }

            // The entry with Percent -1 is the labelled fit entry; SetComboBoxIndexValue(-1)
            // selects it, and the other entries display as "N%" through ZoomItem.ToString.
            ZoomCombo.Items.Add(new ZoomItem(-1, "맞춤"));
            ZoomCombo.Items.Add(new ZoomItem(10));
            ZoomCombo.Items.Add(new ZoomItem(20));
            ZoomCombo.Items.Add(new ZoomItem(30));
            ZoomCombo.Items.Add(new ZoomItem(40));
            ZoomCombo.Items.Add(new ZoomItem(50));
            ZoomCombo.Items.Add(new ZoomItem(60));
            ZoomCombo.Items.Add(new ZoomItem(70));
            ZoomCombo.Items.Add(new ZoomItem(80));
            ZoomCombo.Items.Add(new ZoomItem(90));
            ZoomCombo.Items.Add(new ZoomItem(100));
            ZoomCombo.Items.Add(new ZoomItem(110));
            ZoomCombo.Items.Add(new ZoomItem(120));
            ZoomCombo.Items.Add(new ZoomItem(130));
            ZoomCombo.Items.Add(new ZoomItem(140));
            ZoomCombo.Items.Add(new ZoomItem(150));
            ZoomCombo.Items.Add(new ZoomItem(200));
            ZoomCombo.Items.Add(new ZoomItem(250));
            ZoomCombo.Items.Add(new ZoomItem(300));

            previewBoxes[0] = PictureBox1;
            previewBoxes[1] = PictureBox2;
            previewBoxes[2] = PictureBox3;

            BackActiveBitmap = new Bitmap(ImageResources.image_control_back_active);
            BackBitmap = new Bitmap(ImageResources.image_control_back);

            backBoxes[0] = BackPictureBox1;
            backBoxes[1] = BackPictureBox2;
            backBoxes[2] = BackPictureBox3;
            // The frames are 97x103 at x 614 while the thumbnails are 95x69 at x 615, so sending
            // the frames back lets them show as a one-pixel border around each thumbnail and fill
            // the button row below it.
            backBoxes[0].SendToBack();
            backBoxes[1].SendToBack();
            backBoxes[2].SendToBack();

            // Four segments; SelectImage later rewrites only segment 0 (the count) and segment 2
            // (the fee).
            PictureInfoLabel.AddSegment("0", true, Color.Blue);
            PictureInfoLabel.AddSegment("장", false, Color.Black);
            PictureInfoLabel.AddSegment("0", false, Color.Red);
            PictureInfoLabel.AddSegment("원", false, Color.Black);

            // Clears the panel and the info label and, through StopEditing and
            // DeleteButtonEnabled, leaves the edit and reorder buttons disabled.
            SelectImage(-1);

            // The panel calls OnRegionSelected when a crop finishes and OnZoomChanged on a
            // mouse-wheel zoom, which keeps the percent label and combo in step.
            PicturePanel.SetScaleChangedCallback(new Callback(OnRegionSelected));
            PicturePanel.SetMouseWheelHandler(new Action(OnZoomChanged));

            label1.AddSegment("최대 3장", true, Color.Black);
            label1.AddSegment("까지 추가해서 한번에 전송할 수 있습니다", false, Color.Black);
            label1.SetSpacing(0);
        }

        /// <summary>
        /// Returns all three slots, empty ones included, in display order.
        /// </summary>
        public List<TempImage> GetImages()
        {
            return images.ToList();
        }

        /// <summary>
        /// With no picture yet, the file dialog opens on slot 0 and cancelling it closes the form
        /// with Cancel. Otherwise an empty selected slot also opens the dialog, falling back to
        /// slot 0 if nothing is chosen, and a filled one is simply shown.
        /// </summary>
        private void ImageEditorForm_Load(object sender, EventArgs e)
        {
            if (imageCount < 1)
            {
                if (HandleImage(0) == false)
                {
                    DialogResult = DialogResult.Cancel;
                    Close();
                }
            }
            else
            {
                if (IsEmptyImage(selectedIndex))
                {
                    if (HandleImage(selectedIndex) == false)
                    {
                        SelectImage(0);
                    }
                }
                else
                {
                    SelectImage(selectedIndex);
                }
            }
        }

        /// <summary>
        /// Releases the undo clones, the panel's images, every slot picture still held and every
        /// thumbnail clone; this also runs after OKBtn_Click, which is why that method takes the
        /// pictures first.
        /// </summary>
        private void ImageEditorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            CleanupRollback();

            PicturePanel.ClearImages();

            for (var i = 0; i < 3; i++)
            {
                if (images[i] != null &&
                    images[i].Picture != null)
                {
                    images[i].Picture.Dispose();
                    images[i].Picture = null;
                }

                if (previewBoxes[i].Image != null)
                {
                    previewBoxes[i].Image.Dispose();
                }

                previewBoxes[i].Image = null;
            }
        }

        /// <summary>
        /// Paints the header bar, the title, a separator line and a one-pixel border over the
        /// form's white background.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (var s_Brush = new SolidBrush(Color.FromArgb(117, 143, 201)))
            {
                e.Graphics.FillRectangle(s_Brush, new RectangleF(0, 0, ClientRectangle.Width, 30));
            }

            var s_Top = 30;

            using (var s_Font = new Font("굴림", 9, FontStyle.Regular))
            {
                var s_Size = TextRenderer.MeasureText(title, s_Font,
                    new Size(int.MaxValue, int.MaxValue), TextFormatFlags.SingleLine | TextFormatFlags.NoPadding);

                // Centres the title vertically in the bar: for a measured height of 12 the text
                // starts at y = (30 - 12) / 2 = 9.
                TextRenderer.DrawText(e.Graphics, title, s_Font, new Point(10, (s_Top - s_Size.Height) / 2), Color.White);
            }

            using (var s_LinePen = new Pen(Color.FromArgb(210, 210, 210)))
            {
                // The line at y 477 lies between the bottom of PicturePanel (44 + 423 = 467) and
                // the top of the OK and Cancel buttons at 489.
                e.Graphics.DrawLine(s_LinePen, 115, 477, 710, 477);
            }

            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, Color.FromArgb(117, 143, 201), ButtonBorderStyle.Solid);
        }

        /// <summary>
        /// Stores location and size under Text so Initialize can restore them next time.
        /// </summary>
        private void ImageEditorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (AppState.ClientOptions.SaveAllWindowsPosition)
            {
                AppState.ClientOptions.SavePosition(Text, new Rectangle(Location, Size));
            }
        }

        /// <summary>
        /// A left-button press on the form body starts a window drag, since the borderless form has
        /// no title bar.
        /// </summary>
        private void ImageEditorForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                WindowDragger.StartDrag(Handle);
            }
        }

        /// <summary>
        /// Steps the zoom to the next mark: +1 below 10, next multiple of 5 below 50, of 10 below
        /// 150, otherwise of 50, capped at 300. Examples: 37 gives (42 / 5) * 5 = 40, 40 gives 45,
        /// 120 gives 130, 175 gives (225 / 50) * 50 = 200. At 300 the step yields 350, the cap
        /// brings it back to 300, and the unchanged value returns early.
        /// </summary>
        private void ZoomInBtn_Click(object sender, EventArgs e)
        {
            // Ends any pending crop and re-enables the UI before the zoom changes.
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            var currSize = PicturePanel.GetZoomLevel();
            var s_Size = currSize;

            if (s_Size < 10)
            {
                s_Size += 1;
            }
            else if (s_Size < 50)
            {
                s_Size = ((s_Size + 5) / 5) * 5;
            }
            else if (s_Size < 150)
            {
                s_Size = ((s_Size + 10) / 10) * 10;
            }
            else
            {
                s_Size = ((s_Size + 50) / 50) * 50;
            }

            if (s_Size > 300)
            {
                s_Size = 300;
            }

            if (currSize == s_Size)
            {
                return;
            }

            PicturePanel.SetZoom(s_Size);

            SynchroUI();
        }

        /// <summary>
        /// Steps the zoom to the previous mark with integer division, floored at 10. Examples: 37
        /// gives (32 / 5) * 5 = 30, 40 gives 35, 120 gives 110, 175 gives (125 / 50) * 50 = 100. At
        /// 10 the step yields 9, the floor restores 10 and nothing happens.
        /// </summary>
        private void ZoomOutBtn_Click(object sender, EventArgs e)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            var currSize = PicturePanel.GetZoomLevel();
            var s_Size = currSize;

            if (s_Size <= 10)
            {
                s_Size -= 1;
            }
            else if (s_Size <= 50)
            {
                s_Size = ((s_Size - 5) / 5) * 5;
            }
            else if (s_Size <= 150)
            {
                s_Size = ((s_Size - 10) / 10) * 10;
            }
            else
            {
                s_Size = ((s_Size - 50) / 50) * 50;
            }

            if (s_Size < 10)
            {
                s_Size = 10;
            }

            if (currSize == s_Size)
            {
                return;
            }

            PicturePanel.SetZoom(s_Size);

            SynchroUI();
        }

        /// <summary>
        /// The label shows the exact level while the combo gets that level rounded down to its
        /// step. Example: 137 becomes 130 and selects "130%", 175 becomes 150, but 37 becomes 35,
        /// which has no entry, so the combo shows no selection.
        /// </summary>
        private void SynchroUI()
        {
            var s_Zoom = PicturePanel.GetZoomLevel();
            var s_ZoomUI = s_Zoom;

            if (s_ZoomUI <= 50)
            {
                s_ZoomUI = s_ZoomUI / 5 * 5;
            }
            else if (s_ZoomUI <= 150)
            {
                s_ZoomUI = s_ZoomUI / 10 * 10;
            }
            else
            {
                s_ZoomUI = s_ZoomUI / 50 * 50;
            }

            PercentLabel.Text = $"{s_Zoom}%";

            SetComboBoxIndexValue(s_ZoomUI);
        }

        /// <summary>
        /// Applies the chosen entry's Percent and reads the level back from the panel rather than
        /// echoing Percent, so the label matches what the panel actually uses.
        /// </summary>
        private void ZoomCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            if (ZoomCombo.SelectedIndex >= 0)
            {
                if (ZoomCombo.SelectedItem is ZoomItem s_Item)
                {
                    PicturePanel.SetZoom(s_Item.Percent);

                    PercentLabel.Text = $"{PicturePanel.GetZoomLevel()}%";
                }
            }
        }


        /// <summary>
        /// Selects the entry whose Percent equals value, or clears the selection when none matches.
        /// Like the zoom handlers it first runs StopEditing, and with no image it leaves the combo
        /// untouched.
        /// </summary>
        private void SetComboBoxIndexValue(int value)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            var s_SelectedIndex = -1;

            for (var i = 0; i < ZoomCombo.Items.Count; i++)
            {
                if (ZoomCombo.Items[i] is ZoomItem s_Item)
                {
                    if (s_Item.Percent == value)
                    {
                        s_SelectedIndex = i;

                        break;
                    }
                }
            }

            // The handler is detached while the index is set so this programmatic change does not
            // call SetZoom again; it is reattached right after.
            ZoomCombo.SelectedIndexChanged -= ZoomCombo_SelectedIndexChanged;
            ZoomCombo.SelectedIndex = s_SelectedIndex;
            ZoomCombo.SelectedIndexChanged += ZoomCombo_SelectedIndexChanged;
        }

        /// <summary>
        /// Loads into the lowest empty slot; with all three filled it only shows an error.
        /// </summary>
        private void LoadBtn_Click(object sender, EventArgs e)
        {
            StopEditing();

            var index = FindEmptyImage();

            if (index < 0)
            {
                MessageBox.Show(this, "이미 이미지 " + 3 + "개를 추가했습니다.\n이미지를 삭제한 후 추가하시기 바랍니다.", "이미지 추가 오류",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);

                return;
            }

            HandleImage(index);
        }

        /// <summary>
        /// The clone is pushed before rotating so Ctrl+Z restores the unrotated picture; afterwards
        /// the preview and the slot both take the panel's working image, and the slot is marked
        /// edited.
        /// </summary>
        private void RotateLeftPB_Click(object sender, EventArgs e)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            ReinforceRollback(PicturePanel.GetWorkingImage());

            PicturePanel.RotateLeft();

            UpdatePreview(selectedIndex, PicturePanel.GetWorkingImage());
            images[selectedIndex].SetPicture(PicturePanel.GetWorkingImage(), true);
        }

        /// <summary>
        /// Same sequence as RotateLeftPB_Click: push a clone, change the panel, copy the result
        /// into the preview and the slot.
        /// </summary>
        private void RotateRightPB_Click(object sender, EventArgs e)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            ReinforceRollback(PicturePanel.GetWorkingImage());

            PicturePanel.RotateRight();

            UpdatePreview(selectedIndex, PicturePanel.GetWorkingImage());
            images[selectedIndex].SetPicture(PicturePanel.GetWorkingImage(), true);
        }

        /// <summary>
        /// Same sequence as the rotate handlers, with a horizontal flip on the panel.
        /// </summary>
        private void FlipHorizontalBtn_Click(object sender, EventArgs e)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            ReinforceRollback(PicturePanel.GetWorkingImage());

            PicturePanel.FlipHorizontal();

            UpdatePreview(selectedIndex, PicturePanel.GetWorkingImage());
            images[selectedIndex].SetPicture(PicturePanel.GetWorkingImage(), true);
        }

        /// <summary>
        /// Same sequence as the rotate handlers, with a vertical flip on the panel.
        /// </summary>
        private void FlipVerticalBtn_Click(object sender, EventArgs e)
        {
            StopEditing();

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            ReinforceRollback(PicturePanel.GetWorkingImage());

            PicturePanel.FlipVertical();

            UpdatePreview(selectedIndex, PicturePanel.GetWorkingImage());
            images[selectedIndex].SetPicture(PicturePanel.GetWorkingImage(), true);
        }

        /// <summary>
        /// The undo clone is pushed now, before the crop, and every control is disabled until the
        /// panel reports the region through OnRegionSelected and Complete re-enables them. Unlike
        /// the other edits it does not run StopEditing first.
        /// </summary>
        private void RegionBtn_Click(object sender, EventArgs e)
        {
            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            ReinforceRollback(PicturePanel.GetWorkingImage());

            SetUIBusy(true);

            PicturePanel.BeginCrop();
        }

        /// <summary>
        /// Reloads the slot from its Path, discarding all edits. IsEdited is cleared, and
        /// SelectImage also drops the undo history.
        /// </summary>
        private void RepairBtn_Click(object sender, EventArgs e)
        {
            StopEditing();

            if (selectedIndex < 0)
            {
                return;
            }

            if (PicturePanel.HasImage() == false)
            {
                return;
            }

            var slot = images[selectedIndex];
            // Nothing to revert to when the slot has no Path.
            if (string.IsNullOrEmpty(slot.Path)) return;

            Image back;

            try
            {
                back = ImageUtil.LoadImage(slot.Path);
            }
            catch (Exception ex)
            {
                // On a load failure the current edits and undo history are kept.
                MessageBox.Show(this, "원본 이미지를 가져오지 못했습니다.\n" + slot.Path + "\n" + ex.Message, "오류");

                return;
            }

            if (string.IsNullOrEmpty(slot.Path) == false)
            {
                UpdatePreview(selectedIndex, back);

                // OriginalPath is reset to Path so the slot stays non-empty and points at the
                // reloaded file.
                slot.OriginalPath = slot.Path;
                slot.IsEdited = false;

                slot.SetPicture(back, false);

                // Re-shows the slot, which also drops the undo history and recounts the pictures.
                SelectImage(selectedIndex);
            }
        }

        private void PictureBox1_Click(object sender, EventArgs e)
        {
            ChangeImageIndex(0);
        }

        private void PictureBox2_Click(object sender, EventArgs e)
        {
            ChangeImageIndex(1);
        }

        private void PictureBox3_Click(object sender, EventArgs e)
        {
            ChangeImageIndex(2);
        }

        /// <summary>
        /// Clicking an empty thumbnail opens the file dialog for the lowest empty slot rather than
        /// the clicked one. Example: with only slot 0 filled, clicking the third box loads into
        /// slot 1. Clicking the already selected thumbnail does nothing.
        /// </summary>
        private void ChangeImageIndex(int index)
        {
            StopEditing();

            if (IsEmptyImage(index))
            {
                var s_Empty = FindEmptyImage();

                if ((s_Empty >= 0) &&
                    (s_Empty <= 2))
                {
                    HandleImage(s_Empty);

                    return;
                }
            }
            else
            {
                if (selectedIndex == index)
                {
                    return;
                }

                SelectImage(index);
            }
        }

        /// <summary>
        /// Swaps slots 0 and 1. The previews are swapped first because SelectImage recounts from
        /// them, and the selection follows the moved picture to slot 1.
        /// </summary>
        private void Down1Btn_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(0, images[1].Picture);
            UpdatePreview(1, images[0].Picture);

            (images[0], images[1]) = 
                (images[1], images[0]);

            SelectImage(1);
        }

        /// <summary>
        /// Rotates the three slots so 0 takes 1, 1 takes 2 and the first picture moves to slot 2,
        /// where it is then selected.
        /// </summary>
        private void Up1Btn_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(0, images[1].Picture);
            UpdatePreview(1, images[2].Picture);
            UpdatePreview(2, images[0].Picture);

            var t = images[0];
            images[0] = images[1];
            images[1] = images[2];
            images[2] = t;

            SelectImage(2);
        }

        /// <summary>
        /// Swaps slots 1 and 2 and selects slot 2, where the moved picture now sits.
        /// </summary>
        private void Down2Btn_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(1, images[2].Picture);
            UpdatePreview(2, images[1].Picture);

            (images[1], images[2]) = 
                (images[2], images[1]);

            SelectImage(2);
        }

        /// <summary>
        /// Swaps slots 0 and 1 and selects slot 0, where the moved picture now sits.
        /// </summary>
        private void Up2Btn_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(0, images[1].Picture);
            UpdatePreview(1, images[0].Picture);

            (images[0], images[1]) = 
                (images[1], images[0]);

            SelectImage(0);
        }

        /// <summary>
        /// Swaps slots 1 and 2 and selects slot 1, where the moved picture now sits.
        /// </summary>
        private void Up3Btn_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(1, images[2].Picture);
            UpdatePreview(2, images[1].Picture);

            (images[1], images[2]) = 
                (images[2], images[1]);

            SelectImage(1);
        }

        /// <summary>
        /// Rotates the other way: the last picture moves to slot 0, the others shift down by one,
        /// and slot 0 is selected.
        /// </summary>
        private void Down3Btn_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(0, images[2].Picture);
            UpdatePreview(1, images[0].Picture);
            UpdatePreview(2, images[1].Picture);

            var t = images[2];
            images[2] = images[1];
            images[1] = images[0];
            images[0] = t;

            SelectImage(0);
        }

        /// <summary>
        /// Removes slot 0 and shifts slots 1 and 2 up, putting a new empty slot at the end, so
        /// filled slots stay packed at the front. The previews are shifted the same way.
        /// </summary>
        private void DeleteButton1_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(0, images[1].Picture);
            UpdatePreview(1, images[2].Picture);
            UpdatePreview(2, null);

            // The removed slot is reset before its reference is overwritten.
            images[0].Reset();

            images[0] = images[1];
            images[1] = images[2];
            images[2] = new TempImage(null, false);

            DeleteImageAfter();
        }

        /// <summary>
        /// Removes slot 1, moves slot 2 up and leaves a new empty slot at the end.
        /// </summary>
        private void DeleteButton2_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(1, images[2].Picture);
            UpdatePreview(2, null);

            images[1].Reset();

            images[1] = images[2];
            images[2] = new TempImage(null, false);

            DeleteImageAfter();
        }

        /// <summary>
        /// Removes the last slot; nothing needs shifting.
        /// </summary>
        private void DeleteButton3_Click(object sender, EventArgs e)
        {
            StopEditing();

            UpdatePreview(2, null);

            images[2].Reset();

            DeleteImageAfter();
        }

        private void OKBtn_Click(object sender, EventArgs e)
        {
            StopEditing();

            // A new list on each click; slots are read in display order, so SavedImages keeps the
            // on-screen order.
            SavedImages = new List<TempImage>();

            try
            {
                for (var i = 0; i < 3; i++)
                {
                    // Empty slots and slots without a loaded picture add nothing.
                    if (IsEmptyImage(i) ||
                        (images[i].Picture == null))
                    {
                        continue;
                    }

                    // Pictures that are not temp files, or that were edited, are written to
                    // a new compact temp file. A temp file that is still unedited is handed over as
                    // a duplicate.
                    if ((images[i].IsTemp == false) ||
                        images[i].IsEdited)
                    {
                        // A null result adds nothing for this slot and leaves it as it was.
                        var saved = ImageUtil.SaveToTempFileCompact(images[i].Picture, true);

                        if (saved != null)
                        {
                            SavedImages.Add(saved);

                            images[i].Reset();
                        }
                    }
                    else
                    {
                        SavedImages.Add(images[i].Duplicate());

                        images[i].Reset();
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the pictures not yet taken are added as duplicates of their filled
                // slots, so the caller still gets every picture, the rest without re-saving.
                for (var i = 0; i < 3; i++)
                {
                    if (IsEmptyImage(i))
                    {
                        continue;
                    }

                    SavedImages.Add(images[i].Duplicate());

                    images[i].Reset();
                }

                MessageBox.Show(this, $"이미지 저장에 실패하였습니다.\n{ex}", "저장 오류", MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            // Set after the pictures are taken: Mono closes a modal form, and FormClosed disposes
            // them, as soon as DialogResult is set.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Disables everything while a region is being selected. When enabling, the edit and
        /// reorder buttons also require the panel's HasImage() check and enough pictures.
        /// DeleteButtonEnabled may override the reorder buttons afterwards.
        /// </summary>
        private void SetUIBusy(bool busy)
        {
            var enabled = !busy;

            OKBtn.Enabled = enabled;
            CancelBtn.Enabled = enabled;
            PercentLabel.Enabled = enabled;
            ZoomInBtn.Enabled = enabled && PicturePanel.HasImage();
            ZoomOutBtn.Enabled = enabled && PicturePanel.HasImage();
            ZoomCombo.Enabled = enabled && PicturePanel.HasImage();
            PictureInfoLabel.Enabled = enabled;
            Down1Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 1);
            Up1Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 2);
            Delete1Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 0);
            Down2Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 2);
            Up2Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 1);
            Delete2Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 1);
            Down3Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 2);
            Up3Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 2);
            Delete3Btn.Enabled = enabled && PicturePanel.HasImage() && (imageCount > 2);
            SetControlEnable(PictureBox1, enabled);
            SetControlEnable(PictureBox2, enabled);
            SetControlEnable(PictureBox3, enabled);
            SetControlEnable(ImageLoadPB, enabled);
            ImageLoadPB.Enabled = enabled;
            ImageRotateLeftPB.Enabled = enabled && PicturePanel.HasImage();
            ImageRotateRightPB.Enabled = enabled && PicturePanel.HasImage();
            ImageFlipHorizontalPB.Enabled = enabled && PicturePanel.HasImage();
            ImageFlipVerticalPB.Enabled = enabled && PicturePanel.HasImage();
            ImageRegionPB.Enabled = enabled && PicturePanel.HasImage();
            ImageRollbackPB.Enabled = enabled && PicturePanel.HasImage();
        }

        /// <summary>
        /// Once the control has a handle the assignment goes through Invoke; before that Invoke
        /// cannot be used, so the property is set directly.
        /// </summary>
        private void SetControlEnable(Control control, bool enabled)
        {
            if (control.IsHandleCreated)
            {
                control.Invoke((MethodInvoker)delegate { control.Enabled = enabled; });
            }
            else
            {
                control.Enabled = enabled;
            }
        }

        /// <summary>
        /// The thumbnail always receives its own clone, and a null image clears it. Invoke is used
        /// only once the box has a handle, because the constructor calls this before the form is
        /// shown.
        /// </summary>
        private void UpdatePreview(int index, Image image)
        {
            var old = previewBoxes[index].Image;
            if (previewBoxes[index].IsHandleCreated)
            {
                previewBoxes[index].Invoke((MethodInvoker) delegate { previewBoxes[index].Image = (Image)image?.Clone(); });
            }
            else
            {
                previewBoxes[index].Image = image?.Clone() as Image;
            }

            // The clone it replaced belongs to the preview alone.
            old?.Dispose();
        }

        /// <summary>
        /// Re-enables the UI, then ends any crop in progress; every action that calls it therefore
        /// cancels a pending region selection.
        /// </summary>
        private void StopEditing()
        {
            SetUIBusy(false);

            PicturePanel.EndCrop();
        }

        /// <summary>
        /// Called by the panel when a crop finishes; Invoke runs Complete on the form's UI thread.
        /// </summary>
        private void OnRegionSelected()
        {
            Invoke((Action)Complete);
        }

        /// <summary>
        /// Returns the lowest empty slot index, or -1 when all three are filled.
        /// </summary>
        private int FindEmptyImage()
        {
            for (var i = 0; i < 3; i++)
            {
                if (IsEmptyImage(i))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Judges emptiness by OriginalPath only; whether Picture is loaded does not matter here.
        /// </summary>
        private bool IsEmptyImage(int index)
        {
            if ((images[index] == null) ||
                string.IsNullOrEmpty(images[index].OriginalPath))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Shows the open dialog for slot index and reports whether the form now has any picture.
        /// Multiple selection is offered only while fewer than two slots are filled. Cancelling
        /// returns false.
        /// </summary>
        private bool HandleImage(int index)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = "이미지 열기";
                dialog.Filter = ImageUtil.GetImageFileFilter();
                dialog.RestoreDirectory = true;

                if (imageCount < 2)
                {
                    dialog.Multiselect = true;
                }
                else
                {
                    dialog.Multiselect = false;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    if (dialog.Multiselect)
                    {
                        // Files fill index first, then each next empty slot, stopping at the first
                        // failure or when all three are full. Example: one slot filled and three
                        // files chosen loads two, then FindEmptyImage returns -1 and the third is
                        // ignored.
                        var nextIndex = index;

                        foreach (var file in dialog.FileNames)
                        {
                            if (imageCount < 3)
                            {
                                if (SetImage(nextIndex, file) == false)
                                {
                                    break;
                                }

                                nextIndex = FindEmptyImage();

                                if (nextIndex < 0)
                                {
                                    break;
                                }
                            }
                        }

                        // True when any picture is present afterwards, even if none of the chosen
                        // files loaded.
                        if (imageCount > 0)
                        {
                            return true;
                        }

                        return false;
                    }

                    if (SetImage(index, dialog.FileName))
                    {
                        return true;
                    }

                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns false when the file is missing or cannot be turned into a TempImage or loaded.
        /// On success the slot holds the new TempImage with its picture, the preview is updated and
        /// the slot is selected.
        /// </summary>
        private bool SetImage(int index, string fileName)
        {
            if (File.Exists(fileName))
            {
                var tempImage = ImageUtil.LoadAsTempFile(fileName, true);

                if (tempImage != null)
                {
                    Image original;

                    try
                    {
                        // The slot is assigned only after this load succeeds, so a failure leaves
                        // the slot unchanged.
                        original = ImageUtil.LoadImage(tempImage.OriginalPath);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, "이미지를 가져오지 못했습니다.\n" + tempImage.OriginalPath + "\n" + ex.Message, "오류");

                        return false;
                    }

                    UpdatePreview(index, original);

                    images[index] = tempImage;

                    images[index].SetPicture(original, false);
                }
                else
                {
                    // A file that could not be copied leaves the slot as it was.
                    return false;
                }

                SelectImage(index);

                return true;
            }

            return false;
        }

        /// <summary>
        /// After a delete, selects the lowest filled slot, or clears the selection when every slot
        /// is empty.
        /// </summary>
        private void DeleteImageAfter()
        {
            for (var i = 0; i < 3; i++)
            {
                if (string.IsNullOrEmpty(images[i].OriginalPath) == false)
                {
                    SelectImage(i);

                    return;
                }
            }

            SelectImage(-1);
        }

        /// <summary>
        /// Shows slot index, or clears the panel for -1. Selecting always drops the undo history
        /// and recounts imageCount, ends any crop, and resets the enabled state of the reorder and
        /// delete buttons.
        /// </summary>
        private void SelectImage(int index)
        {
            CleanupRollback();

            CountImages();

            if (index >= 0)
            {
                var item = images[index];

                // A slot without a loaded picture is shown by loading its OriginalPath file into
                // the panel.
                if (item.Picture != null)
                {
                    PicturePanel.SetImage(item.Picture);
                }
                else
                {
                    PicturePanel.LoadImageFile(item.OriginalPath);
                }

                PercentLabel.Text = $"{PicturePanel.GetZoomLevel()}%";

                // Selects the fit entry in the zoom combo whenever a slot is shown.
                SetComboBoxIndexValue(-1);

                selectedIndex = index;

                for (var i = 0; i < 3; i++)
                {
                    if (i != index)
                    {
                        backBoxes[i].Image = BackBitmap;
                    }
                    else
                    {
                        backBoxes[i].Image = BackActiveBitmap;
                    }
                }

                // This count uses slot paths through IsEmptyImage, while imageCount comes from the
                // previews.
                var s_count = 0;

                for (var i = 0; i < 3; i++)
                {
                    if (IsEmptyImage(i) == false)
                    {
                        s_count += 1;
                    }
                }

                // The fee shown depends on the count: 1, 2 or 3 pictures read MmsFee, Mms2Fee or
                // Mms3Fee from the login data, and 0 leaves it at 0.
                var s_Fee = 0;

                if (s_count == 1)
                {
                    s_Fee = AppState.User.LoginData.MmsFee;
                }

                if (s_count == 2)
                {
                    s_Fee = AppState.User.LoginData.Mms2Fee;
                }

                if (s_count == 3)
                {
                    s_Fee = AppState.User.LoginData.Mms3Fee;
                }

                PictureInfoLabel.SetSegmentText(0, s_count.ToString());
                PictureInfoLabel.SetSegmentText(2, s_Fee.ToString());
                PictureInfoLabel.Invalidate();
            }
            else
            {
                for (var i = 0; i < 3; i++)
                {
                    backBoxes[i].Image = BackBitmap;
                }

                PictureInfoLabel.SetSegmentText(0, "0");
                PictureInfoLabel.SetSegmentText(2, "0");
                PictureInfoLabel.Invalidate();

                PicturePanel.SetImage(null);
                PicturePanel.GetZoomLevel();
                PercentLabel.Text = $"{PicturePanel.GetZoomLevel()}%";
            }

            // DeleteButtonEnabled runs last because SetUIBusy inside StopEditing also sets the
            // reorder buttons, and the count-based table must be what sticks.
            StopEditing();
            DeleteButtonEnabled();
        }

        /// <summary>
        /// Counts thumbnails, not slots, so a caller must update the previews before calling
        /// SelectImage.
        /// </summary>
        private void CountImages()
        {
            var l_Count = 0;

            for (var i = 0; i < 3; i++)
            {
                if (previewBoxes[i].Image != null)
                {
                    l_Count += 1;
                }
            }

            imageCount = l_Count;
        }

        /// <summary>
        /// Enables only the moves that make sense for the current count. Example: with two
        /// pictures, slot 1 can move down or be deleted and slot 2 can move up or be deleted, while
        /// the third row stays disabled. These match the thresholds in SetUIBusy.
        /// </summary>
        private void DeleteButtonEnabled()
        {
            if (imageCount == 0)
            {
                Down1Btn.Enabled = false;
                Up1Btn.Enabled = false;
                Delete1Btn.Enabled = false;
                Down2Btn.Enabled = false;
                Up2Btn.Enabled = false;
                Delete2Btn.Enabled = false;
                Down3Btn.Enabled = false;
                Up3Btn.Enabled = false;
                Delete3Btn.Enabled = false;

                return;
            }

            if (imageCount == 1)
            {
                Down1Btn.Enabled = false;
                Up1Btn.Enabled = false;
                Delete1Btn.Enabled = true;
                Down2Btn.Enabled = false;
                Up2Btn.Enabled = false;
                Delete2Btn.Enabled = false;
                Down3Btn.Enabled = false;
                Up3Btn.Enabled = false;
                Delete3Btn.Enabled = false;

                return;
            }

            if (imageCount == 2)
            {
                Down1Btn.Enabled = true;
                Up1Btn.Enabled = false;
                Delete1Btn.Enabled = true;
                Down2Btn.Enabled = false;
                Up2Btn.Enabled = true;
                Delete2Btn.Enabled = true;
                Down3Btn.Enabled = false;
                Up3Btn.Enabled = false;
                Delete3Btn.Enabled = false;

                return;
            }

            if (imageCount == 3)
            {
                Down1Btn.Enabled = true;
                Up1Btn.Enabled = true;
                Delete1Btn.Enabled = true;
                Down2Btn.Enabled = true;
                Up2Btn.Enabled = true;
                Delete2Btn.Enabled = true;
                Down3Btn.Enabled = true;
                Up3Btn.Enabled = true;
                Delete3Btn.Enabled = true;
            }
        }

        /// <summary>
        /// Ctrl+Z undo, received here because KeyPreview is set; it needs a selected slot and at
        /// least one picture. The popped clone becomes the preview source, the slot's picture
        /// (marked edited) and the panel's image, and it is no longer on the stack for
        /// CleanupRollback.
        /// </summary>
        private void ImageEditorForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (((selectedIndex < 0) || (imageCount < 1)) ||
                (e.Control == false) ||
                (e.KeyCode != Keys.Z))
            {
                return;
            }

            var s_image = GetRollback();

            if (s_image == null)
            {
                return;
            }

            UpdatePreview(selectedIndex, s_image);

            images[selectedIndex].SetPicture(s_image, true);

            PicturePanel.SetImage(s_image);
            PercentLabel.Text = $"{PicturePanel.GetZoomLevel()}%";

            // Resets the zoom combo to the fit entry after the picture is replaced.
            SetComboBoxIndexValue(-1);
        }

        /// <summary>
        /// Disposes every stored clone. If a Dispose throws, the loop stops through the empty catch
        /// and Clear still empties the stack of the remaining entries.
        /// </summary>
        private void CleanupRollback()
        {
            lock (rollbackLock)
            {
                try
                {
                    while (rollbackStack.Count() > 0)
                    {
                        rollbackStack.Pop()?.Dispose();
                    }
                }
                catch
                {
                }

                rollbackStack.Clear();
            }
        }

        /// <summary>
        /// Stores a clone, so later changes to the panel's working image do not change the saved
        /// state.
        /// </summary>
        private void ReinforceRollback(Image image)
        {
            lock (rollbackLock)
            {
                rollbackStack.Push(image.Clone() as Image);
            }
        }

        /// <summary>
        /// Returns the most recent clone, or null when the stack is empty; the caller then owns the
        /// returned image.
        /// </summary>
        private Image GetRollback()
        {
            lock (rollbackLock)
            {
                try
                {
                    if (rollbackStack.Count() > 0)
                    {
                        return rollbackStack.Pop();
                    }
                }
                catch
                {
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the Copy effect only for files or bitmap data, and only while fewer than three
        /// pictures are loaded.
        /// </summary>
        private void PictureEditorForm_DragEnter(object sender, DragEventArgs e)
        {
            if (imageCount < 3)
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop) ||
                    e.Data.GetDataPresent(DataFormats.Bitmap) ||
                    e.Data.GetDataPresent(DataFormats.Dib))
                {
                    e.Effect = DragDropEffects.Copy;
                }
            }
        }

        /// <summary>
        /// Dropped files fill empty slots in order, the same way as a multiple selection in
        /// HandleImage, stopping at the first failure or when full. Dropped bitmap data is first
        /// saved to a temp file through SaveToTempFileCompact and then loaded back from that file.
        /// Errors are logged rather than shown.
        /// </summary>
        private void PictureEditorForm_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (e.Data.GetDataPresent(DataFormats.FileDrop))
                {
                    if (e.Data.GetData(DataFormats.FileDrop) is string[] files)
                    {
                        if (files.Length > 0)
                        {
                            var s_EmptyImageIndex = FindEmptyImage();

                            foreach (var file in files)
                            {
                                if (imageCount < 3)
                                {
                                    if (SetImage(s_EmptyImageIndex, file) == false)
                                    {
                                        break;
                                    }

                                    s_EmptyImageIndex = FindEmptyImage();

                                    if (s_EmptyImageIndex < 0)
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (e.Data.GetDataPresent(DataFormats.Bitmap) ||
                         e.Data.GetDataPresent(DataFormats.Dib))
                {
                    if (e.Data.GetData(DataFormats.Bitmap, true) is Image image)
                    {
                        if (imageCount < 3)
                        {
                            var s_EmptyImageIndex = FindEmptyImage();

                            if ((s_EmptyImageIndex >= 0) &&
                                (s_EmptyImageIndex < 3))
                            {
                                var tempImage = ImageUtil.SaveToTempFileCompact(image, false);

                                if (tempImage != null)
                                {
                                    Image original;

                                    try
                                    {
                                        original = ImageUtil.LoadImage(tempImage.OriginalPath);
                                    }
                                    catch (Exception ex)
                                    {
                                        // A bitmap that cannot be reloaded from its temp file
                                        // leaves the slot empty.
                                        AppState.LogError($"ImageEditorForm_DragDrop : Bitmap Drop FromFile Error : {tempImage.OriginalPath} : {ex}");

                                        return;
                                    }

                                    UpdatePreview(s_EmptyImageIndex, original);

                                    images[s_EmptyImageIndex] = tempImage;

                                    images[s_EmptyImageIndex].SetPicture(original, false);
                                    SelectImage(s_EmptyImageIndex);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during the drop is logged as a warning instead of escaping the event
                // handler.
                AppState.LogWarning($"ImageEditorForm_DragDrop : Drop Error : {ex.Message} : {ex}");
            }
        }

        /// <summary>
        /// Standard designer disposal: the components container is released before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. CancelBtn carries DialogResult.Cancel, so it closes the modal form
        /// without a handler; KeyPreview lets Ctrl+Z reach the KeyDown handler; AllowDrop enables
        /// the drag-and-drop handlers.
        /// </summary>
        private void InitializeComponent()
        {
            OKBtn = new Button();
            CancelBtn = new Button();
            PercentLabel = new Label();
            ZoomInBtn = new Button();
            ZoomOutBtn = new Button();
            ZoomCombo = new ComboBox();
            label1 = new MultiColorLabel();
            ImageRollbackPB = new PictureBox();
            ImageRegionPB = new PictureBox();
            ImageFlipVerticalPB = new PictureBox();
            ImageFlipHorizontalPB = new PictureBox();
            ImageRotateRightPB = new PictureBox();
            ImageRotateLeftPB = new PictureBox();
            ImageLoadPB = new PictureBox();
            Down1Btn = new Button();
            Up1Btn = new Button();
            Delete1Btn = new Button();
            Down2Btn = new Button();
            Up2Btn = new Button();
            Delete2Btn = new Button();
            Down3Btn = new Button();
            Up3Btn = new Button();
            Delete3Btn = new Button();
            PictureBox3 = new PictureBox();
            PictureBox2 = new PictureBox();
            PictureBox1 = new PictureBox();
            ZoomPanel = new Panel();
            BackPictureBox1 = new PictureBox();
            BackPictureBox2 = new PictureBox();
            BackPictureBox3 = new PictureBox();
            PictureInfoLabel = new MultiColorLabel();
            PicturePanel = new ZoomablePanel();
            ((System.ComponentModel.ISupportInitialize)ImageRollbackPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageRegionPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageFlipVerticalPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageFlipHorizontalPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageRotateRightPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageRotateLeftPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)ImageLoadPB).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)BackPictureBox1).BeginInit();
            ((System.ComponentModel.ISupportInitialize)BackPictureBox2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)BackPictureBox3).BeginInit();
            SuspendLayout();
            // 
            // OKBtn
            // 
            OKBtn.BackColor = Color.FromArgb(231, 98, 98);
            OKBtn.FlatAppearance.BorderSize = 0;
            OKBtn.FlatStyle = FlatStyle.Flat;
            OKBtn.ForeColor = Color.White;
            OKBtn.Location = new Point(544, 489);
            OKBtn.Name = "OKBtn";
            OKBtn.Padding = new Padding(0, 3, 0, 0);
            OKBtn.Size = new Size(81, 29);
            OKBtn.TabIndex = 17;
            OKBtn.Text = "완 료";
            OKBtn.UseVisualStyleBackColor = false;
            OKBtn.Click += OKBtn_Click;
            // 
            // CancelBtn
            // 
            CancelBtn.BackColor = Color.FromArgb(162, 165, 172);
            CancelBtn.DialogResult = DialogResult.Cancel;
            CancelBtn.FlatAppearance.BorderSize = 0;
            CancelBtn.FlatStyle = FlatStyle.Flat;
            CancelBtn.ForeColor = Color.White;
            CancelBtn.Location = new Point(631, 489);
            CancelBtn.Name = "CancelBtn";
            CancelBtn.Padding = new Padding(0, 3, 0, 0);
            CancelBtn.Size = new Size(81, 29);
            CancelBtn.TabIndex = 18;
            CancelBtn.Text = "취 소";
            CancelBtn.UseVisualStyleBackColor = false;
            // 
            // PecentLabel
            // 
            PercentLabel.BackColor = Color.Transparent;
            PercentLabel.Location = new Point(622, 67);
            PercentLabel.Margin = new Padding(0);
            PercentLabel.Name = "PecentLabel";
            PercentLabel.Size = new Size(38, 16);
            PercentLabel.TabIndex = 4;
            PercentLabel.Text = "400%";
            PercentLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // ZoomInBtn
            // 
            ZoomInBtn.Location = new Point(663, 64);
            ZoomInBtn.Name = "ZoomInBtn";
            ZoomInBtn.Size = new Size(22, 21);
            ZoomInBtn.TabIndex = 5;
            ZoomInBtn.Text = "+";
            ZoomInBtn.UseVisualStyleBackColor = true;
            ZoomInBtn.Click += ZoomInBtn_Click;
            // 
            // ZoomOutBtn
            // 
            ZoomOutBtn.Location = new Point(685, 64);
            ZoomOutBtn.Name = "ZoomOutBtn";
            ZoomOutBtn.Size = new Size(22, 21);
            ZoomOutBtn.TabIndex = 6;
            ZoomOutBtn.Text = "-";
            ZoomOutBtn.UseVisualStyleBackColor = true;
            ZoomOutBtn.Click += ZoomOutBtn_Click;
            // 
            // ZoomCombo
            // 
            ZoomCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            ZoomCombo.Font = new Font("굴림", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 129);
            ZoomCombo.FormattingEnabled = true;
            ZoomCombo.Location = new Point(623, 91);
            ZoomCombo.Name = "ZoomCombo";
            ZoomCombo.Size = new Size(82, 21);
            ZoomCombo.TabIndex = 7;
            ZoomCombo.SelectedIndexChanged += ZoomCombo_SelectedIndexChanged;
            // 
            // label1
            // 
            label1.BackColor = Color.Transparent;
            label1.Font = new Font("굴림", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 129);
            label1.Location = new Point(115, 498);
            label1.Margin = new Padding(0);
            label1.Name = "label1";
            label1.Size = new Size(363, 23);
            label1.TabIndex = 1;
            label1.Text = "";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ImageRollbackPB
            // 
            ImageRollbackPB.Cursor = Cursors.Hand;
            ImageRollbackPB.Image = ImageResources.ImageEditorRollbackBtn;
            ImageRollbackPB.Location = new Point(1, 459);
            ImageRollbackPB.Name = "ImageRollbackPB";
            ImageRollbackPB.Size = new Size(98, 70);
            ImageRollbackPB.TabIndex = 11;
            ImageRollbackPB.TabStop = false;
            ImageRollbackPB.Click += RepairBtn_Click;
            // 
            // ImageRegionPB
            // 
            ImageRegionPB.Cursor = Cursors.Hand;
            ImageRegionPB.Image = ImageResources.ImageEditorRegionBtn;
            ImageRegionPB.Location = new Point(1, 387);
            ImageRegionPB.Name = "ImageRegionPB";
            ImageRegionPB.Size = new Size(98, 72);
            ImageRegionPB.TabIndex = 11;
            ImageRegionPB.TabStop = false;
            ImageRegionPB.Click += RegionBtn_Click;
            // 
            // ImageFlipVerticalPB
            // 
            ImageFlipVerticalPB.Cursor = Cursors.Hand;
            ImageFlipVerticalPB.Image = ImageResources.ImageEditorFlipLeftRightBtn;
            ImageFlipVerticalPB.Location = new Point(1, 315);
            ImageFlipVerticalPB.Name = "ImageFlipVerticalPB";
            ImageFlipVerticalPB.Size = new Size(98, 72);
            ImageFlipVerticalPB.TabIndex = 11;
            ImageFlipVerticalPB.TabStop = false;
            ImageFlipVerticalPB.Click += FlipVerticalBtn_Click;
            // 
            // ImageFlipHorizontalPB
            // 
            ImageFlipHorizontalPB.Cursor = Cursors.Hand;
            ImageFlipHorizontalPB.Image = ImageResources.ImageEditorFlipUpDownBtn;
            ImageFlipHorizontalPB.Location = new Point(1, 244);
            ImageFlipHorizontalPB.Name = "ImageFlipHorizontalPB";
            ImageFlipHorizontalPB.Size = new Size(98, 71);
            ImageFlipHorizontalPB.TabIndex = 11;
            ImageFlipHorizontalPB.TabStop = false;
            ImageFlipHorizontalPB.Click += FlipHorizontalBtn_Click;
            // 
            // ImageRotateRightPB
            // 
            ImageRotateRightPB.Cursor = Cursors.Hand;
            ImageRotateRightPB.Image = ImageResources.ImageEditorRotateRightBtn;
            ImageRotateRightPB.Location = new Point(1, 174);
            ImageRotateRightPB.Name = "ImageRotateRightPB";
            ImageRotateRightPB.Size = new Size(98, 70);
            ImageRotateRightPB.TabIndex = 11;
            ImageRotateRightPB.TabStop = false;
            ImageRotateRightPB.Click += RotateRightPB_Click;
            // 
            // ImageRotateLeftPB
            // 
            ImageRotateLeftPB.Cursor = Cursors.Hand;
            ImageRotateLeftPB.Image = ImageResources.ImageEditorRotateLeftBtn;
            ImageRotateLeftPB.Location = new Point(1, 102);
            ImageRotateLeftPB.Name = "ImageRotateLeftPB";
            ImageRotateLeftPB.Size = new Size(98, 72);
            ImageRotateLeftPB.TabIndex = 11;
            ImageRotateLeftPB.TabStop = false;
            ImageRotateLeftPB.Click += RotateLeftPB_Click;
            // 
            // ImageLoadPB
            // 
            ImageLoadPB.Cursor = Cursors.Hand;
            ImageLoadPB.Image = ImageResources.ImageEditorLoadBtn;
            ImageLoadPB.Location = new Point(1, 30);
            ImageLoadPB.Name = "ImageLoadPB";
            ImageLoadPB.Size = new Size(98, 72);
            ImageLoadPB.TabIndex = 11;
            ImageLoadPB.TabStop = false;
            ImageLoadPB.Click += LoadBtn_Click;
            // 
            // Down1Btn
            // 
            Down1Btn.FlatAppearance.BorderSize = 0;
            Down1Btn.FlatStyle = FlatStyle.Flat;
            Down1Btn.Image = ImageResources.arrow_down;
            Down1Btn.Location = new Point(615, 221);
            Down1Btn.Name = "Down1Btn";
            Down1Btn.Size = new Size(31, 31);
            Down1Btn.TabIndex = 8;
            Down1Btn.UseVisualStyleBackColor = true;
            Down1Btn.Click += Down1Btn_Click;
            // 
            // Up1Btn
            // 
            Up1Btn.FlatAppearance.BorderSize = 0;
            Up1Btn.FlatStyle = FlatStyle.Flat;
            Up1Btn.Image = ImageResources.rotate_down;
            Up1Btn.Location = new Point(647, 221);
            Up1Btn.Name = "Up1Btn";
            Up1Btn.Size = new Size(31, 31);
            Up1Btn.TabIndex = 9;
            Up1Btn.UseVisualStyleBackColor = true;
            Up1Btn.Click += Up1Btn_Click;
            // 
            // Delete1Btn
            // 
            Delete1Btn.FlatAppearance.BorderSize = 0;
            Delete1Btn.FlatStyle = FlatStyle.Flat;
            Delete1Btn.Image = ImageResources.image_delete;
            Delete1Btn.Location = new Point(679, 221);
            Delete1Btn.Name = "Delete1Btn";
            Delete1Btn.Size = new Size(31, 31);
            Delete1Btn.TabIndex = 10;
            Delete1Btn.UseVisualStyleBackColor = true;
            Delete1Btn.Click += DeleteButton1_Click;
            // 
            // Down2Btn
            // 
            Down2Btn.FlatAppearance.BorderSize = 0;
            Down2Btn.FlatStyle = FlatStyle.Flat;
            Down2Btn.Image = ImageResources.arrow_down;
            Down2Btn.Location = new Point(615, 330);
            Down2Btn.Name = "Down2Btn";
            Down2Btn.Size = new Size(31, 31);
            Down2Btn.TabIndex = 11;
            Down2Btn.UseVisualStyleBackColor = true;
            Down2Btn.Click += Down2Btn_Click;
            // 
            // Up2Btn
            // 
            Up2Btn.FlatAppearance.BorderSize = 0;
            Up2Btn.FlatStyle = FlatStyle.Flat;
            Up2Btn.Image = ImageResources.arrow_up;
            Up2Btn.Location = new Point(647, 330);
            Up2Btn.Name = "Up2Btn";
            Up2Btn.Size = new Size(31, 31);
            Up2Btn.TabIndex = 12;
            Up2Btn.UseVisualStyleBackColor = true;
            Up2Btn.Click += Up2Btn_Click;
            // 
            // Delete2Btn
            // 
            Delete2Btn.FlatAppearance.BorderSize = 0;
            Delete2Btn.FlatStyle = FlatStyle.Flat;
            Delete2Btn.Image = ImageResources.image_delete;
            Delete2Btn.Location = new Point(679, 330);
            Delete2Btn.Name = "Delete2Btn";
            Delete2Btn.Size = new Size(31, 31);
            Delete2Btn.TabIndex = 13;
            Delete2Btn.UseVisualStyleBackColor = true;
            Delete2Btn.Click += DeleteButton2_Click;
            // 
            // Down3Btn
            // 
            Down3Btn.FlatAppearance.BorderSize = 0;
            Down3Btn.FlatStyle = FlatStyle.Flat;
            Down3Btn.Image = ImageResources.rotate_up;
            Down3Btn.Location = new Point(647, 438);
            Down3Btn.Name = "Down3Btn";
            Down3Btn.Size = new Size(31, 31);
            Down3Btn.TabIndex = 14;
            Down3Btn.UseVisualStyleBackColor = true;
            Down3Btn.Click += Down3Btn_Click;
            // 
            // Up3Btn
            // 
            Up3Btn.FlatAppearance.BorderSize = 0;
            Up3Btn.FlatStyle = FlatStyle.Flat;
            Up3Btn.Image = ImageResources.arrow_up;
            Up3Btn.Location = new Point(615, 438);
            Up3Btn.Name = "Up3Btn";
            Up3Btn.Size = new Size(31, 31);
            Up3Btn.TabIndex = 15;
            Up3Btn.UseVisualStyleBackColor = true;
            Up3Btn.Click += Up3Btn_Click;
            // 
            // Delete3Btn
            // 
            Delete3Btn.FlatAppearance.BorderSize = 0;
            Delete3Btn.FlatStyle = FlatStyle.Flat;
            Delete3Btn.Image = ImageResources.image_delete;
            Delete3Btn.Location = new Point(679, 438);
            Delete3Btn.Name = "Delete3Btn";
            Delete3Btn.Size = new Size(31, 31);
            Delete3Btn.TabIndex = 16;
            Delete3Btn.UseVisualStyleBackColor = true;
            Delete3Btn.Click += DeleteButton3_Click;
            // 
            // PictureBox3
            // 
            PictureBox3.BackColor = Color.FromArgb(242, 242, 242);
            PictureBox3.Location = new Point(615, 368);
            PictureBox3.Name = "PictureBox3";
            PictureBox3.Size = new Size(95, 69);
            PictureBox3.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBox3.TabIndex = 6;
            PictureBox3.TabStop = false;
            PictureBox3.Click += PictureBox3_Click;
            // 
            // PictureBox2
            // 
            PictureBox2.BackColor = Color.FromArgb(242, 242, 242);
            PictureBox2.Location = new Point(615, 260);
            PictureBox2.Name = "PictureBox2";
            PictureBox2.Size = new Size(95, 69);
            PictureBox2.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBox2.TabIndex = 6;
            PictureBox2.TabStop = false;
            PictureBox2.Click += PictureBox2_Click;
            // 
            // PictureBox1
            // 
            PictureBox1.BackColor = Color.FromArgb(242, 242, 242);
            PictureBox1.Location = new Point(615, 151);
            PictureBox1.Name = "PictureBox1";
            PictureBox1.Size = new Size(95, 69);
            PictureBox1.SizeMode = PictureBoxSizeMode.Zoom;
            PictureBox1.TabIndex = 6;
            PictureBox1.TabStop = false;
            PictureBox1.Click += PictureBox1_Click;
            // 
            // ZoomPanel
            // 
            ZoomPanel.BackgroundImage = ImageResources.ImageEditorZoomBack;
            ZoomPanel.BackgroundImageLayout = ImageLayout.Center;
            ZoomPanel.Location = new Point(612, 40);
            ZoomPanel.Margin = new Padding(0);
            ZoomPanel.Name = "ZoomPanel";
            ZoomPanel.Size = new Size(105, 82);
            ZoomPanel.TabIndex = 3;
            // 
            // BackPictureBox1
            // 
            BackPictureBox1.Location = new Point(614, 150);
            BackPictureBox1.Margin = new Padding(0);
            BackPictureBox1.Name = "BackPictureBox1";
            BackPictureBox1.Size = new Size(97, 103);
            BackPictureBox1.TabIndex = 12;
            BackPictureBox1.TabStop = false;
            // 
            // BackPictureBox2
            // 
            BackPictureBox2.Location = new Point(614, 259);
            BackPictureBox2.Margin = new Padding(0);
            BackPictureBox2.Name = "BackPictureBox2";
            BackPictureBox2.Size = new Size(97, 103);
            BackPictureBox2.TabIndex = 12;
            BackPictureBox2.TabStop = false;
            // 
            // BackPictureBox3
            // 
            BackPictureBox3.Location = new Point(614, 367);
            BackPictureBox3.Margin = new Padding(0);
            BackPictureBox3.Name = "BackPictureBox3";
            BackPictureBox3.Size = new Size(97, 103);
            BackPictureBox3.TabIndex = 12;
            BackPictureBox3.TabStop = false;
            // 
            // PictureInfoLabel
            // 
            PictureInfoLabel.Location = new Point(615, 128);
            PictureInfoLabel.Name = "PictureInfoLabel";
            PictureInfoLabel.Size = new Size(100, 17);
            PictureInfoLabel.TabIndex = 5;
            PictureInfoLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // PicturePanel
            // 
            PicturePanel.AutoScroll = true;
            PicturePanel.BackColor = Color.Transparent;
            PicturePanel.BackgroundImage = ImageResources.ImageEditorPatten;
            PicturePanel.Location = new Point(112, 44);
            PicturePanel.Name = "PicturePanel";
            PicturePanel.Size = new Size(490, 423);
            PicturePanel.TabIndex = 0;
            // 
            // ImageEditorForm
            // 
            AllowDrop = true;
            AutoScaleMode = AutoScaleMode.None;
            BackColor = Color.White;
            ClientSize = new Size(732, 530);
            Controls.Add(BackPictureBox3);
            Controls.Add(BackPictureBox2);
            Controls.Add(BackPictureBox1);
            Controls.Add(ImageRollbackPB);
            Controls.Add(ImageRegionPB);
            Controls.Add(ImageFlipVerticalPB);
            Controls.Add(ImageFlipHorizontalPB);
            Controls.Add(ImageRotateRightPB);
            Controls.Add(ImageRotateLeftPB);
            Controls.Add(ImageLoadPB);
            Controls.Add(Delete3Btn);
            Controls.Add(Delete2Btn);
            Controls.Add(Up3Btn);
            Controls.Add(Up2Btn);
            Controls.Add(Delete1Btn);
            Controls.Add(Down3Btn);
            Controls.Add(Down2Btn);
            Controls.Add(Up1Btn);
            Controls.Add(Down1Btn);
            Controls.Add(label1);
            Controls.Add(PictureBox3);
            Controls.Add(PictureBox2);
            Controls.Add(PictureBox1);
            Controls.Add(PictureInfoLabel);
            Controls.Add(ZoomCombo);
            Controls.Add(ZoomOutBtn);
            Controls.Add(ZoomInBtn);
            Controls.Add(PercentLabel);
            Controls.Add(PicturePanel);
            Controls.Add(CancelBtn);
            Controls.Add(OKBtn);
            Controls.Add(ZoomPanel);
            Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
            FormBorderStyle = FormBorderStyle.None;
            KeyPreview = true;
            Name = "ImageEditorForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "PictureEditorForm";
            FormClosing += ImageEditorForm_FormClosing;
            FormClosed += ImageEditorForm_FormClosed;
            Load += ImageEditorForm_Load;
            DragDrop += PictureEditorForm_DragDrop;
            DragEnter += PictureEditorForm_DragEnter;
            KeyDown += ImageEditorForm_KeyDown;
            MouseDown += ImageEditorForm_MouseDown;
            ((System.ComponentModel.ISupportInitialize)ImageRollbackPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageRegionPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageFlipVerticalPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageFlipHorizontalPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageRotateRightPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageRotateLeftPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)ImageLoadPB).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox3).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox2).EndInit();
            ((System.ComponentModel.ISupportInitialize)PictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)BackPictureBox1).EndInit();
            ((System.ComponentModel.ISupportInitialize)BackPictureBox2).EndInit();
            ((System.ComponentModel.ISupportInitialize)BackPictureBox3).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Zoom combo entry; the combo displays ToString, which gives the label when one is set and
        /// "N%" otherwise, so ZoomItem(150) shows "150%".
        /// </summary>
        private class ZoomItem
        {
            private readonly string label;
            /// <summary>
            /// Passed to PicturePanel.SetZoom; -1 marks the fit entry.
            /// </summary>
            internal int Percent;

            internal ZoomItem(int percent)
            {
                Percent = percent;
            }

            internal ZoomItem(int percent, string text)
            {
                Percent = percent;
                label = text;
            }

            public override string ToString()
            {
                if (label != null)
                {
                    return label;
                }

                return $"{Percent}%";
            }
        }

        /// <summary>
        /// Mouse-wheel zoom on the panel syncs the label and combo the same way the buttons do.
        /// </summary>
        private void OnZoomChanged()
        {
            SynchroUI();
        }

        /// <summary>
        /// Finishes a crop on the UI thread: the cropped working image goes into the preview and
        /// into the selected slot (marked edited), the combo returns to the fit entry, and the
        /// controls disabled by RegionBtn_Click are re-enabled.
        /// </summary>
        private void Complete()
        {
            UpdatePreview(selectedIndex, PicturePanel.GetWorkingImage());
            images[selectedIndex].SetPicture(PicturePanel.GetWorkingImage(), true);

            PercentLabel.Text = $"{PicturePanel.GetZoomLevel()}%";

            SetComboBoxIndexValue(-1);

            SetUIBusy(false);
        }
    }
}
