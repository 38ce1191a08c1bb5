using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace Contacts
{
    /// <summary>
    /// Normalises message text for caching, byte counting and the editor.
    /// </summary>
    static class TextFormatter
    {
        private static readonly Regex LineBreakTag = new Regex(@"<br\s*/?>", RegexOptions.IgnoreCase);

        /// <summary>
        /// Line breaks become one LF each (CRLF and lone CR included), so each counts one byte;
        /// null gives "". Applying it twice changes nothing.
        /// </summary>
        internal static string NormalizeLineBreaks(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            return text.Replace("\r\n", "\n").Replace('\r', '\n');
        }

        /// <summary>
        /// Drops control characters other than tab and line breaks, and zero-width characters,
        /// which the message XML cannot carry or phones do not show; a no-break space becomes a
        /// space. Line breaks are left as they are.
        /// </summary>
        internal static string RemoveUnprintable(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            StringBuilder builder = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c == '\u00A0')
                    builder.Append(' ');
                else if ((c < ' ' && c != '\t' && c != '\r' && c != '\n') || c == '\u007F' || c == '\u200B' || c == '\uFEFF')
                    continue;
                else
                    builder.Append(c);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Text sent back by a web popup: &lt;br&gt; tags become line breaks, HTML entities are
        /// decoded and trailing NULs dropped.
        /// </summary>
        internal static string DecodePopupText(string text)
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            text = LineBreakTag.Replace(text, "\r\n");
            return HttpUtility.HtmlDecode(text).TrimEnd('\0');
        }
    }
}
