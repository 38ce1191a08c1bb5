/*
 * A Button that hides its own caption painting and draws the caption itself, either centred alone
 * with an adjustable offset or centred together with an icon placed to its left. OnPaint sets
 * _DrawInternalText around base.OnPaint so the Text getter returns an empty string during the base
 * paint, then measures and draws with the stored caption. That flag is the only state shared
 * between the Text getter and painting.
 */
namespace Contacts
{
    public class IconButton : System.Windows.Forms.Button
    {
        private System.Drawing.Point _Shift = new System.Drawing.Point(0, 0);
        private string _InternalText;
        private System.Drawing.Image _InternalIconImage;
        private bool _DrawInternalText;
        private System.ComponentModel.IContainer components;
        public IconButton()
        {
            this.InitializeComponent();
        }
        public override string Text
        {
            get
            {
                if (!_DrawInternalText) return this._InternalText;
                else return "";
            }
            set
            {
                base.Text = value;
                this._InternalText = value;
            }
        }
        public System.Drawing.Image IconImage
        {
            get
            {
                if (!_DrawInternalText) return this._InternalIconImage;
                else return null;
            }
            set => this._InternalIconImage = value;
        }
        public System.Drawing.Point Shift
        {
            // Pixel offset applied to the caption only when no icon is set; the icon layout
            // ignores it.
            get => _Shift; set => _Shift = value;
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // While true, Text reads as empty, so base.OnPaint draws the button face without a
            // caption.
            _DrawInternalText = true;
            base.OnPaint(e);
            _DrawInternalText = false;
            if (this._InternalIconImage != null)
            {
                System.Drawing.Rectangle rect = ClientRectangle;
                System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(Text, Font);
                // Centres icon, a 1-pixel gap and the text as one block: width 100, text 40 and
                // icon 16 give x = (100 - 57) / 2 = 21, with the text starting at 38.
                int x = rect.Left + (rect.Width - (textSize.Width + _InternalIconImage.Width + 1)) / 2;
                int y_text = rect.Top + (rect.Height - textSize.Height) / 2;
                int y_pict = rect.Top + (rect.Height - _InternalIconImage.Height) / 2;
                e.Graphics.DrawImage(_InternalIconImage, x, y_pict);
                System.Drawing.Point TextPoint = new System.Drawing.Point(x + _InternalIconImage.Width + 1, y_text);
                System.Windows.Forms.TextRenderer.DrawText(e.Graphics, Text, Font, TextPoint, ForeColor);
            }
            else
            {
                System.Drawing.Rectangle rect = ClientRectangle;
                System.Drawing.Size textSize = System.Windows.Forms.TextRenderer.MeasureText(Text, Font);
                int x = rect.Left + (rect.Width - textSize.Width) / 2 + _Shift.X;
                // The extra 1 moves the text down one pixel before Shift is added.
                int y = rect.Top + (rect.Height - textSize.Height) / 2 + 1 + _Shift.Y;
                System.Drawing.Point TextPoint = new System.Drawing.Point(x, y);
                System.Windows.Forms.TextRenderer.DrawText(e.Graphics, Text, Font, TextPoint, ForeColor);
            }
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
