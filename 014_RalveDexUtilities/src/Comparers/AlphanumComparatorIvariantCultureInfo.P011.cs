using System.Collections.Generic;
using System.Globalization;

namespace RalveDex.Utilities.Comparers
{
    /// <summary>Natural order of texts: runs of digits compare by value, the rest by invariant culture, so
    /// "Opening 2" comes before "Opening 10".</summary>
    public partial class AlphanumComparatorIvariantCultureInfo<T> : IComparer<T>
    {
        public int Compare(T x, T y)
        {
            string a = x?.ToString() ?? "", b = y?.ToString() ?? "";
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                string ca = Chunk(a, ref i), cb = Chunk(b, ref j);
                int result = char.IsDigit(ca[0]) && char.IsDigit(cb[0])
                    ? decimal.Parse(ca, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(cb, CultureInfo.InvariantCulture))
                    : string.Compare(ca, cb, false, CultureInfo.InvariantCulture);
                if (result != 0) return result;
            }
            return (a.Length - i).CompareTo(b.Length - j);
        }

        static string Chunk(string s, ref int index)
        {
            int start = index;
            bool digit = char.IsDigit(s[index]);
            while (index < s.Length && char.IsDigit(s[index]) == digit) index++;
            return s.Substring(start, index - start);
        }
    }
}
