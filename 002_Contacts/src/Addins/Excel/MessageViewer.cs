using System.Windows.Forms;

namespace Addins.Excel
{
    /// <summary>
    /// Rich text box that shows the preview of one row's message.
    /// </summary>
    public class MessageViewer : RichTextBox
    {
    }
}
