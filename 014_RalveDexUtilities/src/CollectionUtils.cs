/*
 * Treats a null list and an empty list alike.
 */
using System.Collections.Generic;

namespace RalveDex.Utilities
{
    public static partial class CollectionUtils
    {
        public static bool IsNullOrEmptyIList<T>(this IList<T> list) => list == null || list.Count == 0;
    }
}
