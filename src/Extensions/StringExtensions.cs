using System;
using System.Collections.Generic;

namespace PriraTor.AuthorityServer.Client.Extensions
{
    /// <summary>
    /// String helpers for the text commands of the network licence server.
    /// </summary>
    public static class StringExtensions
    {
        public static string SurroundWithQuotes(this string value, string quote)
        {
            return quote + value + quote;
        }

        /// <summary>
        /// Splits at each separator that stands outside a pair of quote_char; a part wrapped in
        /// quote_char loses that pair. A count above 0 caps the number of parts, the last keeping
        /// the rest; -1 sets no cap.
        /// </summary>
        public static IEnumerable<string> SplitExtended(this string value, string separator, bool removeEmptyEntries, int count, StringComparison comparison_type, char quote_char)
        {
            var parts = new List<string>();
            bool in_quotes = false;
            int part_start = 0;
            for (int i = 0; i < value.Length && (count <= 0 || parts.Count < count - 1); i++)
            {
                if (value[i] == quote_char)
                {
                    in_quotes = !in_quotes;
                }
                else if (!in_quotes && string.Compare(value, i, separator, 0, separator.Length, comparison_type) == 0)
                {
                    AddPart(parts, value.Substring(part_start, i - part_start), removeEmptyEntries, quote_char);
                    part_start = i + separator.Length;
                    i = part_start - 1;
                }
            }
            AddPart(parts, value.Substring(part_start), removeEmptyEntries, quote_char);
            return parts;
        }

        private static void AddPart(List<string> parts, string part, bool remove_empty_entries, char quote_char)
        {
            if (part.Length >= 2 && part[0] == quote_char && part[part.Length - 1] == quote_char)
            {
                part = part.Substring(1, part.Length - 2);
            }
            if (!remove_empty_entries || part.Length > 0)
            {
                parts.Add(part);
            }
        }
    }
}
