using System.Drawing;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Owner-drawn combo box with a one-pixel border. A ColumnInfo shows its header with its second
    /// text on the right; other items (PhoneEntry) show their ToString.
    /// </summary>
    public class ColumnComboBox : ComboBox
    {
        private const int WM_PAINT = 0x000F;
        private Color borderColor = Color.Gray;

        public Color BorderColor
        {
            get => borderColor;
            set
            {
                borderColor = value;
                Invalidate();
            }
        }

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = Font.Height + 6;
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0 && e.Index < Items.Count)
            {
                object item = Items[e.Index];
                bool selected = (e.State & DrawItemState.Selected) != 0;
                Color fore = !Enabled ? SystemColors.GrayText : selected ? SystemColors.HighlightText : ForeColor;
                Rectangle bounds = Rectangle.Inflate(e.Bounds, -2, 0);
                TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.NoPrefix;
                string text;
                if (item is ColumnInfo column)
                {
                    text = column.Header ?? "";
                    if (!string.IsNullOrEmpty(column.Letter))
                    {
                        TextRenderer.DrawText(e.Graphics, column.Letter, Font, bounds, selected ? fore : SystemColors.GrayText, flags | TextFormatFlags.Right);
                        bounds.Width -= TextRenderer.MeasureText(column.Letter, Font).Width;
                    }
                }
                else
                {
                    text = item is PhoneEntry phone ? phone.ToString() : GetItemText(item);
                }
                TextRenderer.DrawText(e.Graphics, text, Font, bounds, fore, flags | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && IsHandleCreated)
            {
                using (Graphics graphics = CreateGraphics())
                {
                    ControlPaint.DrawBorder(graphics, ClientRectangle, borderColor, ButtonBorderStyle.Solid);
                }
            }
        }
    }
}
