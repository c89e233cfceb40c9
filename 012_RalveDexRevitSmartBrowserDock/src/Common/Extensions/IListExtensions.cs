/*
 * Reorders list items in place by swapping neighbours, and walks a list from its end. MoveUp and
 * MoveDown find the item, stop at the end it moves toward, and pass on to MoveBy, which swaps
 * through SwapIndexes.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.Extensions
{
    using System;
    using System.Collections.Generic;

    public static class IListExtensions
    {
        /// <summary>
        /// Lazy: items are read by index as enumeration goes on, so changes made in between show
        /// up.
        /// </summary>
        public static IEnumerable<T> Reverse<T>(this IList<T> sequence)
        {
            for (int i = sequence.Count - 1; i >= 0; i--)
            {
                yield return sequence[i];
            }
        }

        public static void MoveUp<T>(this IList<T> sequence, T item)
        {
            // IndexOf finds the first match, so with duplicates the earliest copy moves. Example:
            // [a,b,c] with MoveUp(b) gives [a,c,b]; MoveUp(c) does nothing.
            var ind1 = sequence.IndexOf(item);

            if (ind1 == -1)
            {
                throw new ArgumentException("item was not found in the list", "item");
            }

            if (ind1 == sequence.Count - 1)
            {
                return;
            }

            sequence.MoveBy(ind1, 1);
        }

        public static void MoveDown<T>(this IList<T> sequence, T item)
        {
            var ind1 = sequence.IndexOf(item);

            if (ind1 == -1)
            {
                throw new ArgumentException("item was not found in the list", "item");
            }

            // Example: [a,b,c] with MoveDown(b) gives [b,a,c].
            if (ind1 == 0)
            {
                return;
            }

            sequence.MoveBy(ind1, -1);
        }

        public static void MoveBy<T>(this IList<T> sequence, int index, int count)
        {
            // There is no bounds check here: an index plus count outside the list throws from the
            // indexer.
            var ind2 = index + count;

            sequence.SwapIndexes(index, ind2);
        }

        public static void SwapIndexes<T>(this IList<T> sequence, int ind1, int ind2)
        {
            var item = sequence[ind1];

            sequence[ind1] = sequence[ind2];
            sequence[ind2] = item;
        }
    }
}
