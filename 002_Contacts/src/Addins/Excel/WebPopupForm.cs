using System.Windows.Forms;

namespace Addins.Excel
{
    /// <summary>
    /// A modal web page (deposit account, reject list, notice); the caller shows it.
    /// </summary>
    public class WebPopupForm : Contacts.PopupWindow
    {
        public WebPopupForm(bool sizable)
        {
            if (sizable)
            {
                FormBorderStyle = FormBorderStyle.Sizable;
                MaximizeBox = true;
            }
        }

        public void Open(string title, string url)
        {
            Open(title, url, null);
        }
    }
}
