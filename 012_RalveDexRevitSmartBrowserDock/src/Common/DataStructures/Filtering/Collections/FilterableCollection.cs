using RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees;
using System.Collections;
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Collections
{
    /// <summary>
    /// Collection items of which can be filtered by using a sequence of factories.
    /// </summary>
    public class FilterableCollection<T> : IEnumerable<FilterTree<T>>
    {
        private FilterableTree<T> _filterableTree;

        public FilterableCollection()
        {
            Initialize();
        }

        private void Initialize()
        {
            _filterableTree = new FilterableTree<T>();
        }

        /// <summary>
        /// Get the filters obtained after perfoming the <see cref="Filter(IEnumerable{T}, IEnumerable{IFilterFactory{T}})"/> method.
        /// </summary>
        public IEnumerable<ITreeFilter<T>> Filters => _filterableTree.GetFilters();

        /// <summary>
        /// Filter the items by using the <paramref name="filterFactories"/>.
        /// </summary>
        /// <param name="items">The items to filter.</param>
        /// <param name="filterFactories">The filter factories.</param>
        public void Filter(IEnumerable<T> items, IEnumerable<IFilterFactory<T>> filterFactories)
        {
            // Each call starts from a new tree, so results from an earlier call are dropped.
            _filterableTree = new FilterableTree<T>();
            FilterFactoryChain<T> chain = new FilterFactoryChain<T>(filterFactories);

            foreach (var item in items)
            {
                // Every item goes through the same chain, so the factory order sets the order of
                // the tree levels.
                _filterableTree.AddItemToTheEnd(item, chain);
            }

            // Runs once after all items are added, before any filters or items are read.
            _filterableTree.NormalizeTree(null);
        }

        /// <summary>
        /// Get the items of a filtered collection by using <see cref="Filter(IEnumerable{T}, IEnumerable{IFilterFactory{T}})"/> method.
        /// </summary>
        /// <param name="filters">The filters to use for performing the filtering process.</param>
        /// <returns>Returns the items filted using the <paramref name="filters"/>.</returns>
        public IList<T> GetFiltered(IEnumerable<ITreeFilter<T>> filters)
        {
            return _filterableTree.GetFilteredItems(filters);
        }

        public IEnumerator<FilterTree<T>> GetEnumerator()
        {
            // Enumerates the tree built by the last call to Filter.
            return _filterableTree.GetFilterTree().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
