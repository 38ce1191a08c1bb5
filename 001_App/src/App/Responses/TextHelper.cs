/*
 * Static text utilities. They compare how a string survives a per-character round trip through
 * AppState.Ksc5601Encoding and AppState.EucKrEncoding, search for a marker, check for digits,
 * remove or escape characters, and cut a byte array or string down to a length limit. Diff and
 * ChangedChars share RoundTrip, which keeps positions aligned with the source so all three strings
 * can be indexed together. The only state is the static character sets InvalidChars and
 * UnsafeChars, which TruncateChars and StripUnsafeChars read.
 */
using System.Collections.Generic;

namespace App.Responses
{
    using System.Linq;
    using System.Text;

    using App.Client;

    public class TextHelper
    {
        /// <summary>
        /// Adds one non-insertion entry for each position where the two round trips disagree,
        /// carrying the Ksc5601 character. It then adds at most one insertion entry that gathers
        /// every source character the Ksc5601 round trip altered, indexed at the first such
        /// position. Example: if only positions 2 and 5 change, that entry has Index 2 and Text
        /// source[2] + source[5], even though the two are not adjacent.
        /// </summary>
        public static List<DiffChange> Diff(string source)
        {
            var ksText = RoundTrip(AppState.Ksc5601Encoding, source);
            var eucText = RoundTrip(AppState.EucKrEncoding, source);

            var changes = new List<DiffChange>();
            // Both round trips have the source's length, so positions match.
            for (var index = 0; index < ksText.Length; index++)
            {
                if (ksText[index] != eucText[index])
                {
                    changes.Add(new DiffChange
                    {
                        IsInsertion = false,
                        Index = index,
                        Text = ksText[index].ToString()
                    });
                }
            }

            var inserted = string.Empty;
            int firstIndex = -1;
            for (int index = 0; index < source.Length; index++)
            {
                if (source[index] != ksText[index])
                {
                    if (firstIndex < 0)
                    {
                        firstIndex = index;
                    }

                    inserted += source[index].ToString();
                }
            }

            // An empty result means the Ksc5601 round trip matched the source and the EucKr round
            // trip matched it at every position, so all three strings are equal.
            if (!string.IsNullOrEmpty(inserted))
            {
                changes.Add(new DiffChange
                {
                    IsInsertion = true,
                    Index = firstIndex,
                    Text = inserted
                });
            }

            return changes;
        }

        /// <summary>
        /// Returns the same text as Diff's insertion entry: the source characters altered by the
        /// Ksc5601 round trip, joined in order, or an empty string when none changed.
        /// </summary>
        public static string ChangedChars(string source)
        {
            var converted = RoundTrip(AppState.Ksc5601Encoding, source);
            var result = string.Empty;
            for (int index = 0; index < source.Length; index++)
            {
                if (source[index] != converted[index])
                {
                    result += source[index].ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Encodes and decodes each character on its own, so the result keeps the source's length
        /// even where an encoding turns a surrogate pair, such as an emoji, into one fallback mark.
        /// </summary>
        private static string RoundTrip(Encoding encoding, string source)
        {
            return string.Concat(source.Select(c => encoding.GetString(encoding.GetBytes(c.ToString()))));
        }

        /// <summary>
        /// Returns the first position of "&lt;3" together with the marker, or (-1, null) when there
        /// is none. IndexOf(string) without a StringComparison compares using the current culture.
        /// </summary>
        public static (int index, string text) FindMarker(string source)
        {
            int index = source.IndexOf("<3");
            if (index >= 0)
            {
                return (index, "<3");
            }

            return (-1, null);
        }

        /// <summary>
        /// One Diff result. IsInsertion is false for a mismatch at one position and true for the
        /// entry that gathers the altered characters.
        /// </summary>
        public struct DiffChange
        {
            public bool IsInsertion;
            public int Index;
            public string Text;
        }

        /// <summary>
        /// Characters that TruncateChars drops. The field is public and writable, so changing it
        /// changes TruncateChars for every caller.
        /// </summary>
        public static string InvalidChars = "`~!@#$%^&*=+\\|,'\"{}?/:;";

        /// <summary>
        /// True only when every char is an ASCII 0 to 9. An empty string returns true because the
        /// loop never runs, and digits from other scripts return false.
        /// </summary>
        public static bool IsDigits(string source)
        {
            foreach (char c in source)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Characters that StripUnsafeChars removes, including the space.
        /// </summary>
        private static readonly char[] UnsafeChars = new char[]
                                            {
                                                ' ', ',', '|', '\'', '"', '%', '\\', '!', '@', '#', '$', '^', '&', '*', '?',
                                                '/', '<', '>', '+', ';'
                                            };

        /// <summary>
        /// Copies source in order without any UnsafeChars character, so "a b,c" becomes "abc".
        /// </summary>
        public static string StripUnsafeChars(string source)
        {
            var builder = new StringBuilder();
            foreach (var c in source)
            {
                if (!UnsafeChars.Contains(c))
                {
                    builder.Append(c);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Replaces the five XML special characters with entity references and keeps tab, line feed
        /// and carriage return. Any other character below the space is dropped and an error is
        /// logged; the rest are copied. Example: "a&lt;b" becomes "a&amp;lt;b".
        /// </summary>
        public static string EscapeXml(string source)
        {
            var builder = new StringBuilder();
            foreach (var charValue in source)
            {
                switch (charValue)
                {
                    // Here continue and break both move on to the next character, since nothing
                    // follows the switch in the loop.
                    case '"':
                        builder.Append("&quot;"); continue;
                    case '\'':
                        builder.Append("&apos;"); continue;
                    case '<':
                        builder.Append("&lt;"); continue;
                    case '>':
                        builder.Append("&gt;"); continue;
                    case '&':
                        builder.Append("&amp;"); continue;
                    case '\t':
                    case '\n':
                    case '\r':
                        builder.Append(charValue);
                        continue;
                    default:
                        if (charValue < ' ')
                        {
                            AppState.LogError($"Control Character Error : {charValue:X2}");
                        }
                        else
                        {
                            builder.Append(charValue);
                        }

                        break;
                }
            }

            return builder.ToString();
        }

        public static string TruncateBytes(byte[] source, int maxLength)
        {
            int limit;
            var truncated = false;
            // If the source fits, limit is its full length and no dots are added. Otherwise limit
            // leaves room so that, for a maxLength of 4 or more, the kept bytes plus the two dots
            // come to at most maxLength.
            if (source.Length <= maxLength)
            {
                limit = source.Length;
            }
            else
            {
                truncated = true;
                limit = maxLength - 3;
            }

            int length = 0;
            List<byte> result = new List<byte>();

            for (int index = 0; index < source.Length; index++)
            {
                byte b = source[index];

                // A byte of 0x80 or above is treated as the lead of a two-byte character and
                // copied with the byte after it, so pairs are never split.
                if (b >= 0x80)
                {
                    // Add byte1 and byte2
                    result.Add(source[index]);
                    result.Add(source[index + 1]);
                    index++;

                    length += 2;
                }
                else
                {
                    // Add single byte
                    switch (b)
                    {
                        // CR, LF, the space and every other byte up to 0x20 are dropped, but they
                        // still count toward length.
                        case 0x0a:
                        case 0x0d:
                            break;
                        default:
                            if (b > 0x20)
                            {
                                result.Add(b);
                            }
                            break;
                    }
                    length++;
                }

                // Stops once the counted length reaches limit, and a pair can push it one past.
                // Example: maxLength 10 with a 14-byte source gives limit 7. Four ASCII bytes and
                // then two pairs count 4, 6 and 8, so eight bytes are kept, and the two dots make
                // ten.
                if (length >= limit)
                {
                    break;
                }
            }

            if (truncated)
            {
                result.Add((byte)'.');
                result.Add((byte)'.');
            }

            var newArray = result.ToArray();
            // The kept bytes are decoded as AppState.Ksc5601Encoding into a string.
            var conv = Encoding.Convert(AppState.Ksc5601Encoding, Encoding.Unicode, newArray);
            return Encoding.Unicode.GetString(conv);
        }

        /// <summary>
        /// Copies source without InvalidChars characters until maxLength kept characters are
        /// reached. The check runs after each character, so a maxLength of zero or less still
        /// returns the first character when it is valid.
        /// </summary>
        public static string TruncateChars(string source, int maxLength)
        {
            var builder = new StringBuilder();
            foreach (char c in source)
            {
                if (InvalidChars.IndexOf(c) < 0)
                {
                    builder.Append(c);
                }

                if (builder.Length >= maxLength)
                {
                    break;
                }
            }

            return builder.ToString();
        }
    }
}
