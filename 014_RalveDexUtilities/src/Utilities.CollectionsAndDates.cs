/*
 * Small helpers: an extension that treats a null collection like an empty one, and date text in
 * the current culture's short date pattern.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace RalveDex.Utilities
{
    public static partial class CollectionUtils
    {
        public static bool IsNullOrEmpty(this ICollection collection) => collection == null || collection.Count == 0;
    }

    public static partial class RegionUtils
    {
        public static string GetDateInCurrentShortDateFormate(DateTime date) => date.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern, CultureInfo.CurrentCulture);
    }
}
