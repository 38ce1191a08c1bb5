namespace App.Client
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Moves a borderless form with the mouse, in managed code (no user32 under Mono): the form
    /// follows the pointer until the left button is released.
    /// </summary>
    public static class WindowDragger
    {
        /// <summary>Call from the form's left MouseDown.</summary>
        public static void StartDrag(IntPtr hwnd)
        {
            Control form = Control.FromHandle(hwnd);
            if (form == null)
            {
                return;
            }

            Size offset = new Size(Control.MousePosition.X - form.Left, Control.MousePosition.Y - form.Top);
            MouseEventHandler move = null;
            MouseEventHandler up = null;
            move = (s, e) =>
            {
                if ((Control.MouseButtons & MouseButtons.Left) == 0)
                {
                    up(s, e);
                    return;
                }

                form.Location = Control.MousePosition - offset;
            };
            up = (s, e) =>
            {
                form.MouseMove -= move;
                form.MouseUp -= up;
            };
            form.MouseMove += move;
            form.MouseUp += up;
        }
    }
}
