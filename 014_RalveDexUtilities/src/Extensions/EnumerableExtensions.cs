/*
 * Runs an action on each item of a sequence, in order; Maybe uses it to reach its held value.
 */
namespace RalveDex.Utilities.Extensions
{
    using System;
    using System.Collections.Generic;

    public static partial class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            foreach (var item in sequence)
            {
                action.Invoke(item);
            }
        }
    }
}
