/*
 * Searches a FilterTree hierarchy by the display text of its filters and returns copies pruned
 * down to paths that lead to matches. A node whose text the search filter accepts is returned as
 * is, with all its descendants; a node that does not match is copied and kept only if some
 * descendant matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.Common.Filtering.Interfaces;
using RalveDex.CollectionExtensions;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;

namespace RalveDex.Revit.SmartBrowserDock.Common.Filtering
{
    public class FilterTreeSearcher<T> : ISearcher<FilterTree<T>>
    {
        string _searchCriteria;
        ISearchFilter<object> _searchFilter;

        public FilterTreeSearcher(ISearchFilter<object> searchFilter, string searchCriteria)
        {
            _searchFilter = searchFilter;
            _searchCriteria = searchCriteria;
        }

        public IEnumerable<FilterTree<T>> Search(IEnumerable<FilterTree<T>> items)
        {
            // Only top-level results flagged true are returned. For example, Doors with children
            // Wood and Metal, searched for wood, returns a copy of Doors that holds only the
            // original Wood subtree.
            return GetValidFilters(items, null).Where(t => t.Item2).Select(t => t.Item1);
        }

        /// <summary>
        /// Will return the filters with a boolean bool flag associated to them. This flag
        /// will indicate whether a lower filter is valid or not.
        /// </summary>
        private IEnumerable<Tuple<FilterTree<T>, bool>> GetValidFilters(IEnumerable<FilterTree<T>> filterTrees, FilterTree<T> parent)
        {
            foreach (var filterTree in filterTrees)
            {
                if (_searchFilter.Belongs(filterTree.Filter.TextValue, _searchCriteria))
                {
                    yield return new Tuple<FilterTree<T>, bool>(filterTree, true);
                }
                else
                {
                    var copiedFilterTree = new FilterTree<T>(filterTree.Filter, parent);
                    var innerValidFilters = GetValidFilters(filterTree.InnerFilters, filterTree);

                    // At the top level, or when this node has siblings, children without a match
                    // are dropped; for an only child, every child copy is kept, while the flag
                    // still comes only from children that matched.
                    if(parent == null || parent.InnerFilters.Count > 1)
                    {
                        innerValidFilters = innerValidFilters.Where(t => t.Item2);
                    }

                    copiedFilterTree.InnerFilters.AddRange(innerValidFilters.Select(t => t.Item1));
                    yield return new Tuple<FilterTree<T>, bool>(copiedFilterTree, innerValidFilters.Any(t => t.Item2));
                }
            }
        }
    }
}
