/*
 * Compares the string forms of two values chunk by chunk, with null compared as "", splitting each
 * text into runs of digits and runs of non-digits.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace RalveDex.Utilities.Comparers
{
    /// <summary>Orders texts with their digit runs compared as numbers ("A2" before "A10"), the rest by invariant culture.</summary>
    public partial class AlphanumComparatorIvariantCultureInfo<T> : IComparer<T>
    {
        static readonly Regex Chunks = new Regex(@"\d+|\D+");

        public int Compare(T x, T y)
        {
            var a = Chunks.Matches(x?.ToString() ?? "");
            var b = Chunks.Matches(y?.ToString() ?? "");
            for (var i = 0; i < a.Count && i < b.Count; i++)
            {
                int result;
                // Numeric comparison applies only when both chunks are digit runs: "A10" against
                // "A2" gives "A" equal, then 10 > 2. "07" and "7" are equal.
                if (char.IsDigit(a[i].Value[0]) && char.IsDigit(b[i].Value[0]))
                    result = decimal.Parse(a[i].Value).CompareTo(decimal.Parse(b[i].Value));
                else
                    result = string.Compare(a[i].Value, b[i].Value, CultureInfo.InvariantCulture, CompareOptions.None);
                if (result != 0) return result;
            }
            // If all shared chunks are equal, the text with fewer chunks sorts first, so "A" comes
            // before "A1".
            return a.Count.CompareTo(b.Count);
        }
    }
}
