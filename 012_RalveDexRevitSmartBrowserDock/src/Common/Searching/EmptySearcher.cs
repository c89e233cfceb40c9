/*
 * Searcher that does no narrowing and returns the same sequence it receives.
 */
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public class EmptySearcher<T> : ISearcher<T>
    {
        /// <inheritdoc/>
        public IEnumerable<T> Search(IEnumerable<T> items) => items;
    }
}
