/*
 * Sequence helpers: DistinctBy yields items lazily and keeps the first item of each key, and
 * ConvertToList copies a Revit CurveArray into a list.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalveDex.Utilities
{
    public static partial class CollectionEnumerableExtensions
    {
        /// <summary>
        /// Keeps the first item of each key, in the source order.
        /// </summary>
        public static IEnumerable<T> DistinctBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
        {
            // The set is created when enumeration starts, so each enumeration begins empty, and
            // keys use their default equality.
            var seen = new HashSet<TKey>();
            foreach (var item in source)
                if (seen.Add(keySelector(item)))
                    yield return item;
        }

        public static IList<Curve> ConvertToList(this CurveArray curveArray)
        {
            var curves = new List<Curve>();
            foreach (Curve curve in curveArray) curves.Add(curve);
            return curves;
        }
    }
}
