using System.Windows.Forms;

namespace Contacts
{
    /// <summary>
    /// One entry per selected message, built only when details are requested; Kind reflects the
    /// byte-length or message-type rule applied at calculation time.
    /// </summary>
    class MessageRecord
    {
        /// <summary>
        /// MSG
        /// </summary>
        internal string Text;
        /// <summary>
        /// CutMSG
        /// </summary>
        internal string DecodedText;
        /// <summary>
        /// MSG bytes
        /// </summary>
        internal byte[] Bytes;
        /// <summary>
        /// Phone
        /// </summary>
        internal string Number;
        /// <summary>
        /// DSTADDR
        /// </summary>
        internal string NormalizedNumber;
        /// <summary>
        /// 단문 / 장문 / 멀티
        /// </summary>
        internal MessageKind Kind;
    }
}
