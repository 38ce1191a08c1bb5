using System;
using System.Drawing;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Flat button that draws its own icon, text and border; it darkens under the mouse.
    /// </summary>
    public class ActionButton : Button
    {
        private Color borderColor = Color.Gray;
        private Image displayImage;
        private string displayText;
        private bool hover;

        public Color BorderColor
        {
            get => borderColor;
            set { borderColor = value; Invalidate(); }
        }

        public Image DisplayImage
        {
            get => displayImage;
            set { displayImage = value; Invalidate(); }
        }

        public string DisplayText
        {
            get => displayText;
            set { displayText = value; Invalidate(); }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hover = true;
            Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hover = false;
            Invalidate();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Icon and text are centred together, the icon first, 4 pixels apart.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle rect = ClientRectangle;
            Color back = hover && Enabled ? ControlPaint.Dark(BackColor, 0.05f) : BackColor;
            using (SolidBrush brush = new SolidBrush(back))
            {
                e.Graphics.FillRectangle(brush, rect);
            }
            string text = displayText ?? "";
            Size textSize = text.Length > 0 ? TextRenderer.MeasureText(e.Graphics, text, Font) : Size.Empty;
            int imageWidth = displayImage?.Width ?? 0;
            int gap = imageWidth > 0 && text.Length > 0 ? 4 : 0;
            int x = (rect.Width - (imageWidth + gap + textSize.Width)) / 2;
            if (displayImage != null)
            {
                e.Graphics.DrawImage(displayImage, x, (rect.Height - displayImage.Height) / 2, displayImage.Width, displayImage.Height);
            }
            if (text.Length > 0)
            {
                TextRenderer.DrawText(e.Graphics, text, Font, new Point(x + imageWidth + gap, (rect.Height - textSize.Height) / 2), Enabled ? ForeColor : SystemColors.GrayText);
            }
            ControlPaint.DrawBorder(e.Graphics, rect, borderColor, ButtonBorderStyle.Solid);
        }
    }
}
