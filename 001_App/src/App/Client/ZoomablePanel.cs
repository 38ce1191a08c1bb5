namespace App.Client
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Windows.Forms;

    /// <summary>
    /// Shows one picture inside an ImageBox child. The original is kept as loaded, the working
    /// image takes rotations, flips and crops, and the scaled image is what the box displays.
    /// </summary>
    public class ZoomablePanel : Panel
    {
        private Image originalImage;
        private Image workingImage;
        private Image scaledImage;
        /// <summary>
        /// Both scale and zoomLevel are percentages of the working image size. zoomLevel is the
        /// truncated int copy, so 66.7 becomes 66.
        /// </summary>
        private double scale = 100;
        private Action mouseWheelHandler;
        private int zoomLevel = 100;
        internal const int MaxDisplaySize = 300;
        internal const int ScrollStep = 10;
        private Callback scaleChangedCallback;
        private Point? panStart = null;
        private System.ComponentModel.IContainer components = null;
        private readonly object syncRoot = new object();
        private ImageBox imageBox;

        public ZoomablePanel()
        {
            this.InitializeComponent();
            this.AutoScroll = true;
            // Double buffering keeps repaints from flickering while the image is dragged or
            // rescaled.
            this.DoubleBuffered = true;
            imageBox.SetMouseRelay(new Action<ImageBox.ImageBoxPart, MouseEventArgs>(this.OnImageBoxMouse));
        }

        internal void SetScaleChangedCallback(Callback aa)
        {
            this.scaleChangedCallback = aa;
        }

        internal void SetMouseWheelHandler(Action aa)
        {
            this.mouseWheelHandler = aa;
        }

        internal void LoadImageFile(string aa)
        {
            this.EndCrop();
            lock (this.syncRoot)
            {
                // ClearImages disposes the previous images. If the load below throws, workingImage
                // stays null and scaling is skipped, leaving the panel empty.
                this.ClearImages();
                try
                {
                    this.originalImage = ImageUtil.LoadImage(aa);
                    this.workingImage = (Image)this.originalImage.Clone();
                    this.scaledImage = (Image)this.originalImage.Clone();
                }
                catch (Exception ad)
                {
                    AppState.LogError(string.Format("SetImage : Exception : {0}", (object)ad));
                }
                if (this.workingImage != null)
                {
                    this.ScaleImage(0);
                    this.UpdateImageBoxSize();
                }
                this.Refresh();
            }
        }

        internal void SetImage(Image aa)
        {
            this.EndCrop();
            lock (this.syncRoot)
            {
                this.ClearImages();
                if (aa != null)
                {
                    // Clones the image so the caller keeps ownership of the instance it passed in.
                    this.originalImage = (Image)aa.Clone();
                    this.workingImage = (Image)this.originalImage.Clone();
                    this.scaledImage = (Image)this.originalImage.Clone();
                    this.ScaleImage(0);
                    this.UpdateImageBoxSize();
                }
                else
                {
                    this.imageBox.ShowImage(null);
                    this.workingImage = null;
                    this.scaledImage = null;
                    this.scale = 100.0;
                    this.zoomLevel = 100;
                }

                this.Refresh();
            }
        }

        internal bool HasImage() => this.imageBox.HasImage();

        internal Image GetWorkingImage() => this.workingImage;

        internal Image GetScaledImage() => this.scaledImage;

        internal int GetZoomLevel() => this.zoomLevel;

        internal void SetZoom(int aa)
        {
            lock (this.syncRoot)
            {
                // A negative zoom means fit to window rather than a percentage.
                if (aa < 0)
                {
                    if (this.HScroll || this.VScroll)
                    {
                        this.imageBox.SetSize(ClientRectangle.Width, ClientRectangle.Height);
                    }

                    this.ScaleImage(0);
                    this.UpdateImageBoxSize();
                }
                else
                {
                    int aj = 0;
                    int ak = 0;
                    Point ag;
                    // AutoScrollPosition reads back negative offsets but is set with positive
                    // ones, hence the negation here and when it is assigned.
                    Point ah = this.AutoScrollPosition;
                    ag = new Point(-ah.X, -ah.Y);
                    // Captures the offset as a percentage of the scroll range, or of the client
                    // size when there is no bar. An offset of 200 with Maximum 1000 gives 20.
                    if (this.HScroll)
                    {
                        aj = ag.X * 100 / this.HorizontalScroll.Maximum;
                    }
                    else
                    {
                        aj = ag.X * 100 / this.ClientSize.Width;
                    }

                    if (this.VScroll)
                    {
                        ak = ag.Y * 100 / this.VerticalScroll.Maximum;
                    }
                    else
                    {
                        ak = ag.Y * 100 / this.ClientSize.Height;
                    }

                    this.scale = aa;
                    this.zoomLevel = aa;
                    // Mode 1 sizes from the zoomLevel assigned just above, so those two
                    // assignments must come first.
                    this.ScaleImage(1);
                    this.UpdateImageBoxSize();
                    int al = aj;
                    int am = ak;
                    if (this.HScroll)
                    {
                        if (aj != 0)
                        {
                            al = this.HorizontalScroll.Maximum - (this.HorizontalScroll.Maximum / aj);
                        }
                        else
                        {
                            al = this.HorizontalScroll.Maximum;
                        }

                        // Whatever is computed, the position is clamped into 0..Maximum before it
                        // is applied.
                        if (al < 0)
                        {
                            al = 0;
                        }

                        if (al > this.HorizontalScroll.Maximum)
                        {
                            al = this.HorizontalScroll.Maximum;
                        }
                    }

                    if (this.VScroll)
                    {
                        if (ak != 0)
                        {
                            am = this.VerticalScroll.Maximum - (this.VerticalScroll.Maximum / ak);
                        }
                        else
                        {
                            am = this.VerticalScroll.Maximum;
                        }

                        if (am < 0)
                        {
                            am = 0;
                        }

                        if (am > this.VerticalScroll.Maximum)
                        {
                            am = this.VerticalScroll.Maximum;
                        }
                    }

                    this.AutoScrollPosition = new Point(al, am);
                }
            }
        }

        internal void RotateLeft()
        {
            lock (this.syncRoot)
            {
                // Exceptions here are swallowed, including when no image is loaded. The other
                // transforms need workingImage to be non-null.
                try
                {
                    this.workingImage.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    this.ScaleImage(0);
                    this.UpdateImageBoxSize();
                }
                catch (Exception)
                {
                }
            }
        }

        internal void RotateRight()
        {
            lock (this.syncRoot)
            {
                this.workingImage.RotateFlip(RotateFlipType.Rotate90FlipNone);
                this.ScaleImage(0);
                this.UpdateImageBoxSize();
            }
        }

        internal void FlipHorizontal()
        {
            lock (this.syncRoot)
            {
                // libgdiplus ignores a pure flip on a bitmap that has been drawn; a fresh copy flips.
                Image fresh = (Image)this.workingImage.Clone();
                this.workingImage.Dispose();
                this.workingImage = fresh;
                this.workingImage.RotateFlip(RotateFlipType.RotateNoneFlipX);
                this.ScaleImage(0);
                this.UpdateImageBoxSize();
            }
        }

        internal void FlipVertical()
        {
            lock (this.syncRoot)
            {
                // Rotate180FlipX gives the same pixels as RotateNoneFlipY, a vertical flip.
                // libgdiplus ignores a pure flip on a bitmap that has been drawn; a fresh copy flips.
                Image fresh = (Image)this.workingImage.Clone();
                this.workingImage.Dispose();
                this.workingImage = fresh;
                this.workingImage.RotateFlip(RotateFlipType.Rotate180FlipX);
                this.ScaleImage(0);
                this.UpdateImageBoxSize();
            }
        }

        internal void BeginCrop()
        {
            lock (this.syncRoot)
            {
                this.imageBox.BeginCrop(new RegionHandler(this.CropToRegion));
            }
        }

        internal void EndCrop()
        {
            lock (this.syncRoot)
            {
                this.imageBox.EndCrop();
            }
        }

        internal void ClearImages()
        {
            lock (this.syncRoot)
            {
                this.scale = 100.0;
                this.zoomLevel = 100;
                this.imageBox.ShowImage(null);
                this.originalImage?.Dispose();
                this.originalImage = null;
                this.workingImage?.Dispose();
                this.workingImage = null;
                this.scaledImage?.Dispose();
                this.scaledImage = null;
            }
        }

        /// <summary>
        /// Callers hold syncRoot. Mode 0 fits the image to the client area keeping its aspect
        /// ratio, mode 1 applies zoomLevel, and any other mode keeps the native size.
        /// </summary>
        private void ScaleImage(int aa)
        {
            Image ab = this.workingImage;
            int width = ab.Width;
            int ad = ab.Height;
            int nwidth, nheight;
            switch (aa)
            {
                case 0:
                    int ah = this.ClientRectangle.Width;
                    int ai = this.ClientRectangle.Height;
                    // Fit example: 2000x1000 in an 800x600 client gives 800x400 and scale 40. If
                    // the height still overflows, the height limit wins and the width follows.
                    if (width > ah)
                    {
                        double ak = (double)width / (double)ad;
                        nwidth = ah;
                        nheight = (int)(nwidth / ak);
                    }
                    else
                    {
                        nwidth = width;
                        nheight = ad;
                    }

                    if (nheight > ai)
                    {
                        double am = (double)width / (double)ad;
                        nheight = ai;
                        nwidth = (int)(nheight * am);
                    }

                    this.scale = nwidth * 100.0 / width;
                    this.zoomLevel = (int)this.scale;
                    break;
                case 1:
                    // Zoom example: zoomLevel 150 on a 400x300 image gives 600x450.
                    nwidth = this.zoomLevel * width / 100;
                    nheight = this.zoomLevel * ad / 100;
                    break;
                default:
                    nwidth = width;
                    nheight = ad;
                    break;
            }

            try
            {
                PixelFormat format = ab.PixelFormat;
                // Graphics.FromImage throws on indexed pixel formats, so those are drawn into a
                // 24bpp bitmap instead.
                switch (format)
                {
                    case PixelFormat.Format1bppIndexed:
                    case PixelFormat.Format4bppIndexed:
                    case PixelFormat.Format8bppIndexed:
                        format = PixelFormat.Format24bppRgb;
                        break;
                    default:
                        break;
                }

                // A zero width or height, such as a very wide image in a short panel, makes this
                // constructor throw. The error is logged and the previous scaled image stays
                // shown.
                Bitmap bitmap = new Bitmap(nwidth, nheight, format);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                    graphics.CompositingQuality = CompositingQuality.HighQuality;
                    graphics.DrawImage(ab, 0, 0, nwidth, nheight);
                    // The old scaled image is disposed only after the box holds the new bitmap, so
                    // the box never keeps a disposed image.
                    Image image = this.scaledImage;
                    this.scaledImage = bitmap;
                    this.imageBox.ShowImage(bitmap);
                    image?.Dispose();
                }
            }
            catch (Exception aj)
            {
                AppState.LogError(string.Format("이미지 처리 실패 (ScaleImage) : Format : {0} : {1} : {2}", ab.RawFormat, ab.PixelFormat, aj));
            }
        }

        /// <summary>
        /// The box is at least the panel's size so it always fills it. A larger scaled image makes
        /// the box larger and AutoScroll adds bars. It is resized only when the size changed.
        /// </summary>
        private void UpdateImageBoxSize()
        {
            int width = this.scaledImage.Width;
            int height = this.scaledImage.Height;
            Size size = this.imageBox.Size;
            if (this.Size.Width > this.scaledImage.Width)
            {
                width = this.Size.Width;
            }

            if (this.Size.Height > this.scaledImage.Height)
            {
                height = this.Size.Height;
            }

            if (size.Width != width || size.Height != height)
            {
                this.imageBox.SetSize(width, height);
            }
        }

        protected override void OnPaint(PaintEventArgs aa)
        {
            base.OnPaint(aa);
        }

        /// <summary>
        /// The region is in displayed pixels. Dividing by scale maps it back to working image
        /// pixels, e.g. Left 100 at scale 50 is pixel 200.
        /// </summary>
        private void CropToRegion(Rectangle aa)
        {
            bool ab = false;
            try
            {
                int width = this.workingImage.Width;
                int height = this.workingImage.Height;
                int left = (int)(aa.Left * 100.0 / this.scale);
                if (left < 0)
                {
                    left = 0;
                }

                int right = (int)(aa.Right * 100.0 / this.scale);
                if (right > width)
                {
                    right = width;
                }

                int top = (int)(aa.Top * 100.0 / this.scale);
                if (top < 0)
                {
                    top = 0;
                }

                int bottom = (int)(aa.Bottom * 100.0 / this.scale);
                if (bottom > height)
                {
                    bottom = height;
                }

                Rectangle rect = new Rectangle(left, top, right - left, bottom - top);
                // A region that clamps to less than one pixel wide or tall leaves the image
                // unchanged.
                if ((rect.Width >= 1) && (rect.Height >= 1))
                {
                    using (Bitmap bitmap = new Bitmap(rect.Width, rect.Height, this.workingImage.PixelFormat))
                    {
                        using (Graphics graphics = Graphics.FromImage(bitmap))
                        {
                            graphics.DrawImage(this.workingImage, new Rectangle(0, 0, rect.Width, rect.Height), rect, GraphicsUnit.Pixel);
                            Image image = this.workingImage;
                            // The clone outlives the using block that disposes the bitmap.
                            this.workingImage = (Image)bitmap.Clone();
                            image.Dispose();
                        }
                    }

                    ab = true;
                }
            }
            catch
            {
            }
            finally
            {
                // Runs whether or not the crop worked. The callback below also fires in both
                // cases.
                this.EndCrop();
            }

            if (ab)
            {
                lock (this.syncRoot)
                {
                    this.ScaleImage(0);
                    this.UpdateImageBoxSize();
                    this.Refresh();
                }
            }

            this.scaleChangedCallback?.Invoke();
        }

        private void BeginPan(MouseEventArgs aa)
        {
            if (aa.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Dragging only starts when there is something to scroll.
                if (HScroll || VScroll)
                {
                    panStart = new Point?(aa.Location);
                }
            }
        }

        private void Pan(MouseEventArgs aa)
        {
            if (aa.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (HScroll || VScroll)
                {
                    if (panStart.HasValue)
                    {
                        Point ab = panStart.Value;
                        // Offset from the press point. Subtracting it scrolls the content opposite
                        // to the drag.
                        Point cp = new Point(aa.Location.X - ab.X, aa.Location.Y - ab.Y);
                        AutoScrollPosition = new Point(-AutoScrollPosition.X - cp.X, -AutoScrollPosition.Y - cp.Y);
                    }
                }
            }
        }

        private void EndPan()
        {
            this.panStart = null;
        }

        protected override void OnMouseWheel(MouseEventArgs aa)
        {
            // Wheel scrolling happens only when a handler is set and HasImage returns true.
            if (mouseWheelHandler == null || !HasImage())
                return;

            // With the vertical bar hidden, the base class scrolls horizontally, so Shift+wheel
            // pans sideways. The bar is restored right after.
            if (VScroll && (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                VScroll = false;
                base.OnMouseWheel(aa);
                VScroll = true;
                return;
            }

            base.OnMouseWheel(aa);
        }

        protected override void Dispose(bool aa)
        {
            if (aa && (components != null))
                components.Dispose();
            base.Dispose(aa);
        }

        private void InitializeComponent()
        {
            imageBox = new ImageBox();
            SuspendLayout();
            imageBox.BackColor = Color.White;
            imageBox.BackgroundImage = ImageResources.ImageEditorPatten;
            imageBox.Location = new Point(0, 0);
            imageBox.Margin = new Padding(0);
            imageBox.Name = "ImageBox";
            imageBox.Size = new Size(100, 50);
            imageBox.TabIndex = 0;
            imageBox.TabStop = false;
            BackgroundImage = ImageResources.ImageEditorPatten;
            Controls.Add(imageBox);
            ResumeLayout(false);
        }

        /// <summary>
        /// Each part value selects one drag step: BeginPan, Pan or EndPan.
        /// </summary>
        private void OnImageBoxMouse(ImageBox.ImageBoxPart aa, MouseEventArgs ab)
        {
            if (aa == ImageBox.ImageBoxPart.ga)
                BeginPan(ab);
            else if (aa == ImageBox.ImageBoxPart.gb)
                Pan(ab);
            else if (aa == ImageBox.ImageBoxPart.gC)
                EndPan();
        }
    }
}
