/*
 * A PictureBox that shows EmptyImage as a placeholder when cleared and reports no image through
 * GetImage while empty. SetImage and ClearImage dispose the image being replaced unless it is the
 * placeholder, so the box owns any image passed to SetImage.
 */
namespace Contacts
{
    public class PlaceholderPictureBox : System.Windows.Forms.PictureBox
    {
        private System.Drawing.Image _EmptyImage;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Starts true although Image stays null, not EmptyImage, until ClearImage is first called.
        /// </summary>
        private bool _IsEmpty = true;
        public PlaceholderPictureBox()
        {
            this.InitializeComponent();
        }
        public bool IsEmpty
        {
            get => _IsEmpty; set => _IsEmpty = value;
        }
        public System.Drawing.Image EmptyImage
        {
            get => _EmptyImage; set => _EmptyImage = value;
        }
        public void SetImage(System.Drawing.Image image)
        {
            // The reference comparison keeps the shared placeholder alive; an image earlier
            // returned by GetImage is disposed here.
            if ((this.Image != null) && (this.Image != EmptyImage)) this.Image.Dispose();
            this.Image = image;
            IsEmpty = false;
        }
        public System.Drawing.Image GetImage()
        {
            if (!IsEmpty) return this.Image;
            return null;
        }
        public void ClearImage()
        {
            if ((this.Image != null) && (this.Image != EmptyImage)) this.Image.Dispose();
            this.Image = EmptyImage;
            IsEmpty = true;
            // Tag is reset too, so data attached to the old image does not outlive it.
            this.Tag = null;
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, System.Drawing.Color.FromArgb(244, 244, 244), System.Windows.Forms.ButtonBorderStyle.Solid);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
