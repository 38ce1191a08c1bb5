namespace App.Client
{
    using System;
    using System.Windows.Forms;

    public class BrowserView : WebBrowser
    {
        private const int WmParentNotify = 528;
        private const int WmDestroy = 2;

        public BrowserView()
        {
            InitializeComponent();
            this.ScriptErrorsSuppressed = true;
        }

        public event EventHandler Closing;

        /// <summary>
        /// WM_PARENTNOTIFY carrying WM_DESTROY means a child window was destroyed and raises
        /// Closing. That message goes to DefWndProc, bypassing WebBrowser's own handling.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WmParentNotify)
            {
                if (this.DesignMode == false)
                {
                    int wParam = m.WParam.ToInt32();
                    if (wParam == WmDestroy)
                    {
                        this.Closing?.Invoke(this, EventArgs.Empty);
                    }
                }

                this.DefWndProc(ref m);
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Anchor = (AnchorStyles.Left | AnchorStyles.Top) | AnchorStyles.Right | AnchorStyles.Bottom;
            ResumeLayout(false);
        }
    }
}
