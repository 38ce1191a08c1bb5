using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using App.Client;
using App.Responses;

namespace Contacts
{
    /// <summary>
    /// A web page in a window. A page hands a result back by a navigation whose URL or posted
    /// form data carries it; when the result handler takes it, the navigation is cancelled.
    /// </summary>
    public class PopupWindow : Form
    {
        private readonly BrowserView browser = new BrowserView();
        private ValidateHandler resultHandler;
        private Callback closedHandler;
        private ComAwareEventInfo beforeNavigate;

        public PopupWindow()
        {
            Text = "안내";
            Font = new Font("굴림", 9F, FontStyle.Regular, GraphicsUnit.Point, 129);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Size = new Size(622, 506);
            browser.Dock = DockStyle.Fill;
            browser.Navigating += OnNavigating;
            browser.Closing += OnBrowserClosing;
            Controls.Add(browser);
        }

        public void SetSize(int width, int height)
        {
            Size = new Size(width, height);
        }

        /// <summary>
        /// An empty title keeps the current caption. With a location the window shows itself
        /// modeless there; without one the caller shows it.
        /// </summary>
        public void Open(string title, string url, Point? location)
        {
            if (!String.IsNullOrEmpty(title))
            {
                Text = title;
            }
            browser.Navigate(url);
            HookBeforeNavigate();
            if (location.HasValue)
            {
                StartPosition = FormStartPosition.Manual;
                Location = location.Value;
                Show(ActiveForm);
            }
        }

        public void SetResultHandler(ValidateHandler onResult)
        {
            resultHandler = onResult;
        }

        public void SetClosedHandler(Callback onClosed)
        {
            closedHandler = onClosed;
        }

        public bool IsActive()
        {
            return ActiveForm == this;
        }

        /// <summary>
        /// Posted data reaches only the browser's own BeforeNavigate2 event, so that event is
        /// used wherever the browser control has an engine to raise it.
        /// </summary>
        private void HookBeforeNavigate()
        {
            try
            {
                if (beforeNavigate == null && browser.ActiveXInstance != null)
                {
                    ComAwareEventInfo info = new ComAwareEventInfo(typeof(IBrowserEvents), nameof(IBrowserEvents.BeforeNavigate2));
                    info.AddEventHandler(browser.ActiveXInstance, new DWebBrowserEvents2_BeforeNavigate2EventHandler(OnBeforeNavigate2));
                    beforeNavigate = info;
                }
            }
            catch (NotSupportedException)
            {
                // no browser engine (Mono): only Navigating is left
            }
        }

        private void OnBeforeNavigate2(object pDisp, ref object url, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel)
        {
            if (resultHandler != null && resultHandler(this, url as string ?? "", postData as byte[]))
            {
                cancel = true;
            }
        }

        private void OnNavigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (beforeNavigate == null && resultHandler != null && e.Url != null && resultHandler(this, e.Url.OriginalString, null))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The page closed its own window (script window.close()).
        /// </summary>
        private void OnBrowserClosing(object sender, EventArgs e)
        {
            Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            browser.Closing -= OnBrowserClosing;
            beforeNavigate?.RemoveEventHandler(browser.ActiveXInstance, new DWebBrowserEvents2_BeforeNavigate2EventHandler(OnBeforeNavigate2));
            beforeNavigate = null;
            base.OnFormClosed(e);
            closedHandler?.Invoke();
        }
    }
}
