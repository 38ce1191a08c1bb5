using App.Client;
using App.Responses;

namespace Contacts
{
    /// <summary>
    /// Checks sender numbers and writes them in the usual hyphenated form.
    /// </summary>
    static class PhoneNormalizer
    {
        /// <summary>
        /// Accepts the numbers PhoneUtil accepts (digits with '-') and the 8-digit representative
        /// numbers 15xx, 16xx and 18xx. On success phone becomes e.g. "010-1234-5678" or
        /// "1588-1234"; otherwise it is left unchanged.
        /// </summary>
        internal static bool TryNormalize(ref string phone)
        {
            string digits = (phone ?? string.Empty).Trim().Replace("-", "");
            if (digits.Length == 8 && TextHelper.IsDigits(digits) && (digits.StartsWith("15") || digits.StartsWith("16") || digits.StartsWith("18")))
            {
                phone = digits.Substring(0, 4) + "-" + digits.Substring(4);
                return true;
            }
            return PhoneUtil.TryNormalize(ref phone, true, true);
        }
    }
}
