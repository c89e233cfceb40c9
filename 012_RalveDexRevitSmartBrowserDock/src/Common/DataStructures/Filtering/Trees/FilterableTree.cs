/*
 * Groups items under nested filters. Each node keeps its own items and a dictionary of child trees
 * keyed by filter, with keys matched through the equality comparer (by FilterValue by default).
 * Items are inserted by walking a chain of filter factories, one level per factory. Trees can be
 * merged with Join, regrouped through super filters by NormalizeTree, queried along a filter path
 * with GetFilteredItems, and mirrored as FilterTree nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.CollectionExtensions;
using RalveDex.Utilities.Extensions;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering;

namespace RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees
{
    public class FilterableTree<T>
    {
        /// <summary>
        /// _filter is the key this node is stored under in its parent; it stays null for a root.
        /// </summary>
        IDictionary<ITreeFilter<T>, FilterableTree<T>> _innerTrees;
        ITreeFilter<T> _filter;
        List<T> _items;
        IEqualityComparer<ITreeFilter<T>> _filterEqualityComparer;

        public FilterableTree() : this(new FilterEqualityComparer<T>())
        {
        }

        public FilterableTree(IEqualityComparer<ITreeFilter<T>> filterEqualityComparer)
        {
            _filterEqualityComparer = filterEqualityComparer;
            _innerTrees = new Dictionary<ITreeFilter<T>, FilterableTree<T>>(_filterEqualityComparer);
            _items = new List<T>();
        }

        public int InnerTreeCount
        {
            get { return _innerTrees.Count; }
        }

        public bool ContainsFilter(ITreeFilter<T> filter)
        {
            return _innerTrees.ContainsKey(filter);
        }

        public void AddItem(T item)
        {
            _items.Add(item);
        }

        public void AddItems(IEnumerable<T> items)
        {
            _items.AddRange(items);
        }

        public void AddFilter(ITreeFilter<T> filter, FilterableTree<T> tree)
        {
            // The tree's filter is set even when the key already exists; in that case the existing
            // child is kept and this tree is not attached.
            tree._filter = filter;

            if (!_innerTrees.ContainsKey(filter))
            {
                _innerTrees.Add(filter, tree);
            }
        }

        public void AddFilters(IEnumerable<KeyValuePair<ITreeFilter<T>, FilterableTree<T>>> kvpOfFiltersAndTrees)
        {
            kvpOfFiltersAndTrees.ForEach(kvp => AddFilter(kvp.Key, kvp.Value));
        }

        /// <summary>
        /// Each factory in the chain builds the filter for one level. For example, factories that
        /// yield Doors and then Wood put the model into the items of this → Doors → Wood, creating
        /// any missing levels; with an empty chain the model stays at this node.
        /// </summary>
        public void AddItemToTheEnd(T model, FilterFactoryChain<T> filterFactoriesChain)
        {
            if(filterFactoriesChain.Current == null)
            {
                AddItem(model);
                return;
            }

            var filter = filterFactoriesChain.Current.Construct(model);
            if (!ContainsFilter(filter))
            {
                AddFilter(filter, new FilterableTree<T>());
            }

            GetInnerTree(filter).AddItemToTheEnd(model, filterFactoriesChain.Next);
        }

        /// <summary>
        /// Merges otherTree, keyed by its own filter, into this node. Returns true only when some
        /// subtree was attached as a new child; adding a leaf's items to an existing child returns
        /// false. When a matching child exists and otherTree has children, each of those children
        /// is joined into it recursively.
        /// </summary>
        public bool Join(FilterableTree<T> otherTree)
        {
            if (!ContainsFilter(otherTree._filter))
            {
                AddFilter(otherTree._filter, otherTree);
                return true;
            }

            var actualTree = GetInnerTree(otherTree._filter);
            if (otherTree.InnerTreeCount == 0)
            {
                actualTree.AddItems(otherTree.GetItems());
                return false;
            }

            var joined = false;
            foreach (var otherInnerTree in otherTree.GetInnerTrees())
            {
                // Join is called before the || so that every inner tree is merged, even after one
                // of them has returned true.
                joined = actualTree.Join(otherInnerTree) || joined;
            }

            return joined;
        }

        public void RemoveFilter(ITreeFilter<T> filter)
        {
            _innerTrees.Remove(filter);
        }

        public IEnumerable<ITreeFilter<T>> Filters
        {
            get { return _innerTrees.Keys; }
        }

        public FilterableTree<T> GetInnerTree(ITreeFilter<T> filter)
        {
            return _innerTrees[filter];
        }

        public IEnumerable<FilterableTree<T>> GetInnerTrees()
        {
            return _innerTrees.Values;
        }

        public IEnumerable<FilterTree<T>> GetFilterTree()
        {
            return GetFilterTree(null);
        }

        public IEnumerable<ITreeFilter<T>> GetFilters()
        {
            return _innerTrees.Keys;
        }

        public IEnumerable<T> GetItems()
        {
            return _items;
        }

        /// <summary>
        /// Depth first: this node's items come first, then each child's items in dictionary order.
        /// </summary>
        public IList<T> GetAllItems()
        {
            var allItems = new List<T>(_items);
            foreach(var innerTree in _innerTrees.Values)
            {
                allItems.AddRange(innerTree.GetAllItems());
            }

            return allItems;
        }

        /// <summary>
        /// Follows the filters one level at a time and returns every item below the deepest node
        /// reached. For example, filters [Doors, Steel], where Doors exists but Steel does not,
        /// return all items under Doors; an empty sequence returns all items.
        /// </summary>
        public IList<T> GetFilteredItems(IEnumerable<ITreeFilter<T>> filters)
        {
            var firstFilter = filters.FirstOrDefault();
            if (firstFilter == null || !ContainsFilter(firstFilter))
            {
                return GetAllItems();
            }

            var otherFilters = filters.Skip(1);

            return GetInnerTree(firstFilter).GetFilteredItems(otherFilters);
        }

        /// <summary>
        /// Regroups this subtree through super filters. A node whose super filter differs from its
        /// parent's filter is detached, wrapped in a new node for that super filter and joined back
        /// into the parent; for example, under parent C:\Lib, child C:\Lib\A\B moves under a new
        /// C:\Lib\A node. Returns false when that join added a new subtree, so the caller rescans
        /// its children. A null parent, or a parent without a filter, skips the move, so the root's
        /// direct children stay in place.
        /// </summary>
        public bool NormalizeTree(FilterableTree<T> parent)
        {
            var hadToJoin = false;
            if (parent != null && parent._filter != null)
            {
                _filter.GetSuperFilter().Do(superFilter =>
                {
                    if(superFilter.FilterValue.Equals(parent._filter.FilterValue))
                    {
                        return;
                    }

                    parent.RemoveFilter(_filter);
                    var superFilterChild = new FilterableTree<T>();
                    superFilterChild._filter = superFilter;
                    superFilterChild.AddFilter(_filter, this);

                    hadToJoin = parent.Join(superFilterChild);
                });
            }

            if (hadToJoin)
            {
                return false;
            }

            var finished = true;

            do
            {
                finished = true;
                // Children are copied to a list first because normalizing a child can remove nodes
                // from this dictionary or add nodes to it; the scan repeats until a full pass
                // moves nothing.
                foreach (var innerTree in GetInnerTrees().ToList())
                {
                    finished = innerTree.NormalizeTree(this) && finished;
                }

            } while (finished == false);

            return true;
        }

        /// <summary>
        /// Builds one FilterTree node per child filter, lazily, and fills each node's children
        /// eagerly through AddRange; items are not copied.
        /// </summary>
        private IEnumerable<FilterTree<T>> GetFilterTree(FilterTree<T> parent)
        {
            foreach (var filter in GetFilters())
            {
                var filterTree = new FilterTree<T>(filter, parent);
                filterTree.InnerFilters.AddRange(GetInnerTree(filter).GetFilterTree(filterTree));
                yield return filterTree;
            }
        }
    }
}
