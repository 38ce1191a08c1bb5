/*
 * Rescales a control tree in place: every nested child's position and size is multiplied by one
 * factor, and fonts use a separate factor. ScaleControl does bounds first, then the root font,
 * then child fonts, so children sharing the root's font already see its new size.
 */
using System.Drawing;
using System.Windows.Forms;

namespace App.Client
{
    public class ControlScaler
    {
        private static void ScaleBounds(Control parent, float factor)
        {
            foreach (Control child in parent.Controls)
            {
                // Each value is truncated, so Width 75 at factor 1.5 becomes 112; the root's own
                // bounds are left unchanged.
                child.SetBounds((int) (child.Left * factor),
                    (int) (child.Top * factor),
                    (int) (child.Width * factor),
                    (int) (child.Height * factor));
                if (child.Controls.Count > 0)
                {
                    ScaleBounds(child, factor);
                }
            }
        }
        
        private static void ScaleFont(Control control, float factor)
        {
            // The new size is cut to tenths of a point: 9pt at 1.25 gives 112, so the font becomes
            // 11.2pt.
            var size = (int)(control.Font.Size * 10 * factor);
            control.Font = new Font(control.Font.FontFamily, size / 10f, control.Font.Style);
        }
        
        private static void ScaleChildFonts(Control parent, float factor)
        {
            var parentFont = parent.Font;
            foreach (Control child in parent.Controls)
            {
                // Only children whose Font object differs from the parent's are rescaled here.
                if (child.Font != parentFont)
                {
                    ScaleFont(child, factor);
                }
                ScaleChildFonts(child, factor);
            }
        }
        
        public static void ScaleControl(Control control, float factor, float fontFactor)
        {
            ScaleBounds(control, factor);
            ScaleFont(control, fontFactor);
            ScaleChildFonts(control, fontFactor);
        }
    }
}
