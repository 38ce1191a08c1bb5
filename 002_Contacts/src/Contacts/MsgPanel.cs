using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// White area of the phone that holds the picture slots, the editor and the counter.
    /// </summary>
    public class MsgPanel : Panel
    {
        public MsgPanel()
        {
            DoubleBuffered = true;
        }
    }
}
