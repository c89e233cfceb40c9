/*
 * Treats null and empty collections alike. IsNullOrEmpty reads at most the first item to decide.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Selnotia.Utilities
{
    public static class CollectionUtils
    {
        public static bool IsNullOrEmptyIList(IList list) => list == null || list.Count == 0;

        public static bool IsNullOrEmpty<T>(IEnumerable<T> items) => items == null || !items.Any();
    }
}
