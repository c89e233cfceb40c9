/*
 * Chains several searchers so that each one searches the results of the one before it, narrowing
 * the items step by step.
 */
using System;
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching.Composition
{
    public class CompositeSearcher<T> : ISearcher<T>
    {
        private IEnumerable<ISearcher<T>> _seachers;

        public CompositeSearcher(IEnumerable<ISearcher<T>> seachers)
        {
            // Only the sequence itself is checked for null, not its entries.
            if (seachers == null)
                throw new ArgumentNullException("searchers");
            _seachers = seachers;
        }

        public IEnumerable<T> Search(IEnumerable<T> items)
        {
            // With no searchers the input comes back unchanged, and the order of the searchers
            // sets the order of the stages.
            var results = items;
            foreach (var searcher in _seachers)
            {
                results = searcher.Search(results);
            }
            return results;
        }
    }
}
