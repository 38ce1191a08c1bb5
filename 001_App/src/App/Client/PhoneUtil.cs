using System.Text;

namespace App.Client
{
    /// <summary>
    /// Korean telephone numbers: mobile, area codes, 070, 050x and 080.
    /// </summary>
    public static class PhoneUtil
    {
        // prefix, shortest and longest length in digits
        static readonly (string Prefix, int Min, int Max)[] Rules =
        {
            ("010", 11, 11), ("011", 10, 11), ("016", 10, 11), ("017", 10, 11), ("018", 10, 11), ("019", 10, 11),
            ("02", 9, 10),
            ("031", 10, 11), ("032", 10, 11), ("033", 10, 11), ("041", 10, 11), ("042", 10, 11), ("043", 10, 11), ("044", 10, 11),
            ("051", 10, 11), ("052", 10, 11), ("053", 10, 11), ("054", 10, 11), ("055", 10, 11),
            ("061", 10, 11), ("062", 10, 11), ("063", 10, 11), ("064", 10, 11),
            ("070", 11, 11), ("080", 10, 11),
            ("0502", 11, 12), ("0503", 11, 12), ("0504", 11, 12), ("0505", 11, 12), ("0506", 11, 12), ("0507", 11, 12), ("0508", 11, 12),
        };

        /// <summary>
        /// Checks a number and rewrites it as 010-1234-5678. allowHyphen lets the input carry
        /// hyphens. When strict is false (the check while typing) an unfinished number that can
        /// still become valid, such as "010-12", is accepted and left as typed.
        /// </summary>
        public static bool TryNormalize(ref string phone, bool allowHyphen, bool strict)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in (phone ?? string.Empty).Trim())
            {
                if (c >= '0' && c <= '9') sb.Append(c);
                else if (!(c == '-' && allowHyphen)) return false;
            }
            string digits = sb.ToString();

            foreach (var rule in Rules)
            {
                if (!digits.StartsWith(rule.Prefix))
                {
                    if (!strict && rule.Prefix.StartsWith(digits)) return true;
                    continue;
                }
                if (digits.Length > rule.Max) return false;
                if (digits.Length < rule.Min) return !strict;
                int middle = digits.Length - rule.Prefix.Length - 4;
                phone = rule.Prefix + "-" + digits.Substring(rule.Prefix.Length, middle) + "-" + digits.Substring(digits.Length - 4);
                return true;
            }
            return false;
        }
    }
}
