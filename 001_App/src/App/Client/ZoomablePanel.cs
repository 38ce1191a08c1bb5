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

        internal void SetScaleChangedCallback(Callback callback)
        {
            this.scaleChangedCallback = callback;
        }

        internal void SetMouseWheelHandler(Action handler)
        {
            this.mouseWheelHandler = handler;
        }

        internal void LoadImageFile(string path)
        {
            this.EndCrop();
            lock (this.syncRoot)
            {
                // ClearImages disposes the previous images. If the load below throws, workingImage
                // stays null and scaling is skipped, leaving the panel empty.
                this.ClearImages();
                try
                {
                    this.originalImage = ImageUtil.LoadImage(path);
                    this.workingImage = (Image)this.originalImage.Clone();
                    this.scaledImage = (Image)this.originalImage.Clone();
                }
                catch (Exception ex)
                {
                    AppState.LogError(string.Format("SetImage : Exception : {0}", ex));
                }
                if (this.workingImage != null)
                {
                    this.ScaleImage(0);
                    this.UpdateImageBoxSize();
                }
                this.Refresh();
            }
        }

        internal void SetImage(Image image)
        {
            this.EndCrop();
            lock (this.syncRoot)
            {
                this.ClearImages();
                if (image != null)
                {
                    // Clones the image so the caller keeps ownership of the instance it passed in.
                    this.originalImage = (Image)image.Clone();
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

        internal void SetZoom(int zoom)
        {
            lock (this.syncRoot)
            {
                // A negative zoom means fit to window rather than a percentage.
                if (zoom < 0)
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
                    int percentX = 0;
                    int percentY = 0;
                    Point offset;
                    // AutoScrollPosition reads back negative offsets but is set with positive
                    // ones, hence the negation here and when it is assigned.
                    Point position = this.AutoScrollPosition;
                    offset = new Point(-position.X, -position.Y);
                    // Captures the offset as a percentage of the scroll range, or of the client
                    // size when there is no bar. An offset of 200 with Maximum 1000 gives 20.
                    if (this.HScroll)
                    {
                        percentX = offset.X * 100 / this.HorizontalScroll.Maximum;
                    }
                    else
                    {
                        percentX = offset.X * 100 / this.ClientSize.Width;
                    }

                    if (this.VScroll)
                    {
                        percentY = offset.Y * 100 / this.VerticalScroll.Maximum;
                    }
                    else
                    {
                        percentY = offset.Y * 100 / this.ClientSize.Height;
                    }

                    this.scale = zoom;
                    this.zoomLevel = zoom;
                    // Mode 1 sizes from the zoomLevel assigned just above, so those two
                    // assignments must come first.
                    this.ScaleImage(1);
                    this.UpdateImageBoxSize();
                    int scrollX = percentX;
                    int scrollY = percentY;
                    if (this.HScroll)
                    {
                        if (percentX != 0)
                        {
                            scrollX = this.HorizontalScroll.Maximum - (this.HorizontalScroll.Maximum / percentX);
                        }
                        else
                        {
                            scrollX = this.HorizontalScroll.Maximum;
                        }

                        // Whatever is computed, the position is clamped into 0..Maximum before it
                        // is applied.
                        if (scrollX < 0)
                        {
                            scrollX = 0;
                        }

                        if (scrollX > this.HorizontalScroll.Maximum)
                        {
                            scrollX = this.HorizontalScroll.Maximum;
                        }
                    }

                    if (this.VScroll)
                    {
                        if (percentY != 0)
                        {
                            scrollY = this.VerticalScroll.Maximum - (this.VerticalScroll.Maximum / percentY);
                        }
                        else
                        {
                            scrollY = this.VerticalScroll.Maximum;
                        }

                        if (scrollY < 0)
                        {
                            scrollY = 0;
                        }

                        if (scrollY > this.VerticalScroll.Maximum)
                        {
                            scrollY = this.VerticalScroll.Maximum;
                        }
                    }

                    this.AutoScrollPosition = new Point(scrollX, scrollY);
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
        private void ScaleImage(int mode)
        {
            Image source = this.workingImage;
            int width = source.Width;
            int height = source.Height;
            int nwidth, nheight;
            switch (mode)
            {
                case 0:
                    int clientWidth = this.ClientRectangle.Width;
                    int clientHeight = this.ClientRectangle.Height;
                    // Fit example: 2000x1000 in an 800x600 client gives 800x400 and scale 40. If
                    // the height still overflows, the height limit wins and the width follows.
                    if (width > clientWidth)
                    {
                        double ratio = (double)width / (double)height;
                        nwidth = clientWidth;
                        nheight = (int)(nwidth / ratio);
                    }
                    else
                    {
                        nwidth = width;
                        nheight = height;
                    }

                    if (nheight > clientHeight)
                    {
                        double ratio = (double)width / (double)height;
                        nheight = clientHeight;
                        nwidth = (int)(nheight * ratio);
                    }

                    this.scale = nwidth * 100.0 / width;
                    this.zoomLevel = (int)this.scale;
                    break;
                case 1:
                    // Zoom example: zoomLevel 150 on a 400x300 image gives 600x450.
                    nwidth = this.zoomLevel * width / 100;
                    nheight = this.zoomLevel * height / 100;
                    break;
                default:
                    nwidth = width;
                    nheight = height;
                    break;
            }

            try
            {
                PixelFormat format = source.PixelFormat;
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
                    graphics.DrawImage(source, 0, 0, nwidth, nheight);
                    // The old scaled image is disposed only after the box holds the new bitmap, so
                    // the box never keeps a disposed image.
                    Image image = this.scaledImage;
                    this.scaledImage = bitmap;
                    this.imageBox.ShowImage(bitmap);
                    image?.Dispose();
                }
            }
            catch (Exception ex)
            {
                AppState.LogError(string.Format("이미지 처리 실패 (ScaleImage) : Format : {0} : {1} : {2}", source.RawFormat, source.PixelFormat, ex));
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

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
        }

        /// <summary>
        /// The region is in displayed pixels. Dividing by scale maps it back to working image
        /// pixels, e.g. Left 100 at scale 50 is pixel 200.
        /// </summary>
        private void CropToRegion(Rectangle region)
        {
            bool cropped = false;
            try
            {
                int width = this.workingImage.Width;
                int height = this.workingImage.Height;
                int left = (int)(region.Left * 100.0 / this.scale);
                if (left < 0)
                {
                    left = 0;
                }

                int right = (int)(region.Right * 100.0 / this.scale);
                if (right > width)
                {
                    right = width;
                }

                int top = (int)(region.Top * 100.0 / this.scale);
                if (top < 0)
                {
                    top = 0;
                }

                int bottom = (int)(region.Bottom * 100.0 / this.scale);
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

                    cropped = true;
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

            if (cropped)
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

        private void BeginPan(MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                // Dragging only starts when there is something to scroll.
                if (HScroll || VScroll)
                {
                    panStart = new Point?(e.Location);
                }
            }
        }

        private void Pan(MouseEventArgs e)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (HScroll || VScroll)
                {
                    if (panStart.HasValue)
                    {
                        Point start = panStart.Value;
                        // Offset from the press point. Subtracting it scrolls the content opposite
                        // to the drag.
                        Point delta = new Point(e.Location.X - start.X, e.Location.Y - start.Y);
                        AutoScrollPosition = new Point(-AutoScrollPosition.X - delta.X, -AutoScrollPosition.Y - delta.Y);
                    }
                }
            }
        }

        private void EndPan()
        {
            this.panStart = null;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Wheel scrolling happens only when a handler is set and HasImage returns true.
            if (mouseWheelHandler == null || !HasImage())
                return;

            // With the vertical bar hidden, the base class scrolls horizontally, so Shift+wheel
            // pans sideways. The bar is restored right after.
            if (VScroll && (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                VScroll = false;
                base.OnMouseWheel(e);
                VScroll = true;
                return;
            }

            base.OnMouseWheel(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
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
        private void OnImageBoxMouse(ImageBox.ImageBoxPart part, MouseEventArgs e)
        {
            if (part == ImageBox.ImageBoxPart.Press)
                BeginPan(e);
            else if (part == ImageBox.ImageBoxPart.Move)
                Pan(e);
            else if (part == ImageBox.ImageBoxPart.Release)
                EndPan();
        }
    }
}
