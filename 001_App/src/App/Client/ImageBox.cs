namespace App.Client
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.IO;
    using System.Windows.Forms;

    /// <summary>
    /// ZoomablePanel's child: paints the scaled picture at its top-left corner over the tiled
    /// background, relays the mouse to the panel for dragging, and in crop mode lets the user
    /// drag a rubber band whose rectangle (in displayed pixels) goes to the crop handler.
    /// </summary>
    public class ImageBox : Control
    {
        public enum ImageBoxPart
        {
            Press,
            Move,
            Release,
        }

        private static Cursor cropCursor;
        private Action<ImageBoxPart, MouseEventArgs> mouseRelay;
        private Image image;
        private RegionHandler regionHandler;
        private Point? bandStart;
        private Rectangle band;

        public ImageBox()
        {
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint, true);
        }

        /// <summary>Sets the mouse relay for press, move and release.</summary>
        internal void SetMouseRelay(Action<ImageBoxPart, MouseEventArgs> relay)
        {
            this.mouseRelay = relay;
        }

        /// <summary>Shows an already scaled image; the panel owns it.</summary>
        internal void ShowImage(Image image)
        {
            this.image = image;
            this.Invalidate();
        }

        /// <summary>True while there is a picture to show.</summary>
        internal bool HasImage()
        {
            return this.image != null;
        }

        internal void SetSize(int width, int height)
        {
            this.Size = new Size(width, height);
        }

        /// <summary>Enters crop mode; the next completed drag is passed to handler.</summary>
        internal void BeginCrop(RegionHandler handler)
        {
            this.regionHandler = handler;
            this.bandStart = null;
            this.Cursor = CropCursor;
        }

        /// <summary>Leaves crop mode, dropping any half-drawn band.</summary>
        internal void EndCrop()
        {
            this.regionHandler = null;
            this.bandStart = null;
            this.Cursor = Cursors.Default;
            this.Invalidate();
        }

        private static Cursor CropCursor
        {
            get
            {
                if (cropCursor == null)
                {
                    try
                    {
                        cropCursor = new Cursor(new MemoryStream(ImageResources.crop_cursor));
                    }
                    catch (Exception)
                    {
                        cropCursor = Cursors.Cross;
                    }
                }

                return cropCursor;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (this.image != null)
            {
                e.Graphics.DrawImage(this.image, 0, 0, this.image.Width, this.image.Height);
            }

            if (this.bandStart.HasValue)
            {
                using (var pen = new Pen(Color.Red) { DashStyle = DashStyle.Dash })
                {
                    e.Graphics.DrawRectangle(pen, this.band);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (this.regionHandler == null)
            {
                this.mouseRelay?.Invoke(ImageBoxPart.Press, e);
            }
            else if (e.Button == MouseButtons.Left)
            {
                this.bandStart = e.Location;
                this.band = new Rectangle(e.Location, Size.Empty);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.regionHandler == null)
            {
                this.mouseRelay?.Invoke(ImageBoxPart.Move, e);
            }
            else if (this.bandStart.HasValue)
            {
                this.band = Band(this.bandStart.Value, e.Location);
                this.Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            RegionHandler handler = this.regionHandler;
            if (handler == null)
            {
                this.mouseRelay?.Invoke(ImageBoxPart.Release, e);
            }
            else if (this.bandStart.HasValue)
            {
                Rectangle region = Band(this.bandStart.Value, e.Location);
                this.bandStart = null;
                this.Invalidate();
                handler(region);
            }
        }

        private static Rectangle Band(Point a, Point b)
        {
            return Rectangle.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }
    }
}
