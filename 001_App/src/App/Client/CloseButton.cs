namespace App.Client
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    /// <summary>
    /// The "X" in the painted title bar of the borderless forms. A click closes the form with
    /// DialogResult.Cancel.
    /// </summary>
    public class CloseButton : Control
    {
        public CloseButton()
        {
            this.SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.BackColor = Color.Transparent;
            this.Size = new Size(22, 22);
            this.Cursor = Cursors.Hand;
            this.TabStop = false;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var pen = new Pen(Color.White, 2))
            {
                e.Graphics.DrawLine(pen, 6, 6, this.Width - 7, this.Height - 7);
                e.Graphics.DrawLine(pen, this.Width - 7, 6, 6, this.Height - 7);
            }
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            Form form = this.FindForm();
            if (form != null)
            {
                form.DialogResult = DialogResult.Cancel;
                form.Close();
            }
        }
    }
}
