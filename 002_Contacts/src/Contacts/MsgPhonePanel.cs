using System.Drawing;
using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// Phone-shaped frame around the message area.
    /// </summary>
    public class MsgPhonePanel : Panel
    {
        public MsgPhonePanel()
        {
            DoubleBuffered = true;
        }

        /// <summary>
        /// Sets the frame picture, stretched over the panel.
        /// </summary>
        internal void SetFrame(Image frame)
        {
            BackgroundImageLayout = ImageLayout.Stretch;
            BackgroundImage = frame;
        }
    }
}
