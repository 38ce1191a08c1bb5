/*
 * A Panel that, after the normal panel paint, draws a one-pixel solid border around its client
 * area in BorderColor.
 */
namespace Contacts
{
    public class BorderedPanel : System.Windows.Forms.Panel
    {
        private System.Drawing.Color _BorderColor;
        private System.ComponentModel.IContainer components;
        public BorderedPanel()
        {
            this.InitializeComponent();
        }
        public System.Drawing.Color BorderColor
        {
            // The setter does not invalidate the control, so a new colour shows only at the next
            // repaint.
            get => _BorderColor; set => _BorderColor = value;
        }
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            base.OnPaint(e);
            // Drawn after base.OnPaint so the border sits on top of the panel's background.
            System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics, ClientRectangle, _BorderColor, System.Windows.Forms.ButtonBorderStyle.Solid);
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
