using App.Client;
using System.Drawing;
using System.Windows.Forms;

namespace Addins.Excel
{
    /// <summary>
    /// A borderless form with a painted title band that drags the window, as the add-in's small dialogs show.
    /// </summary>
    public class TitledForm : Form
    {
        protected static readonly Color TitleColor = Color.FromArgb(117, 143, 201);

        public TitledForm()
        {
            Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
            FormBorderStyle = FormBorderStyle.None;
            BackColor = Color.White;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
                WindowDragger.StartDrag(Handle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var brush = new SolidBrush(TitleColor))
                e.Graphics.FillRectangle(brush, 0, 0, ClientRectangle.Width, 30);
            using (var font = new Font("굴림", 9F, FontStyle.Bold))
                TextRenderer.DrawText(e.Graphics, Text, font, new Rectangle(10, 0, ClientRectangle.Width - 40, 30), Color.White, TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine);
            ControlPaint.DrawBorder(e.Graphics, ClientRectangle, TitleColor, ButtonBorderStyle.Solid);
        }
    }
}
