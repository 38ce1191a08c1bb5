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
        protected override void WndProc(ref Message aa)
        {
            if (aa.Msg == WmParentNotify)
            {
                if (this.DesignMode == false)
                {
                    int wParam = aa.WParam.ToInt32();
                    if (wParam == WmDestroy)
                    {
                        this.Closing?.Invoke(this, EventArgs.Empty);
                    }
                }

                this.DefWndProc(ref aa);
            }
            else
            {
                base.WndProc(ref aa);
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
