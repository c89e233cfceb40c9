/*
 * Extension helpers for sequences and linked lists: running an action on each item, building a
 * LinkedList, walking its nodes lazily, and swapping two list positions in place.
 */
using System;
using System.Collections.Generic;

namespace Selnotia.Common.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items) action(item);
        }

        public static LinkedList<T> ToLinkedList<T>(this IEnumerable<T> items) => new LinkedList<T>(items);

        /// <summary>
        /// The nodes of the list from first to last.
        /// </summary>
        public static IEnumerable<LinkedListNode<T>> Nodes<T>(this LinkedList<T> list)
        {
            // The next link is read only when the caller asks for another node, so changes made to
            // the list mid-walk change what follows.
            for (var node = list.First; node != null; node = node.Next) yield return node;
        }

        public static IEnumerable<LinkedListNode<T>> Iterate<T>(this LinkedList<T> list) => list.Nodes();

        public static void Swap<T>(this IList<T> list, int i, int j)
        {
            // The first item is kept in a local so both slots can be overwritten; equal indices
            // leave the list as it was.
            T item = list[i];
            list[i] = list[j];
            list[j] = item;
        }
    }
}
