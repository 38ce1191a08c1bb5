using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Check box drawn on the message area ("기억").
    /// </summary>
    public class TextCheckBox : CheckBox
    {
    }
}
