/*
 * Combines several filters with a logical OR: an item belongs if any inner filter accepts it for
 * the criteria. Filters are asked in order and the loop stops at the first match; with no filters
 * the result is false.
 */
namespace RalveDex.Common.Filtering.Implementations
{
    using System;
    using System.Collections.Generic;
    using RalveDex.Common.Filtering.Interfaces;

    public class CompositeOrSearchFilter : ISearchFilter<object>
    {
        /// <summary>
        /// Held as given and enumerated anew on every Belongs call.
        /// </summary>
        private IEnumerable<ISearchFilter<Object>> _searchFilters;
        public CompositeOrSearchFilter(IEnumerable<ISearchFilter<Object>> searchFilters)
        {
            _searchFilters = searchFilters;
        }

        public bool Belongs(Object item, Object criteria)
        {
            var result = false;

            foreach (var filter in _searchFilters)
            {
                result |= filter.Belongs(item, criteria);
                if (result)
                {
                    return true;
                }
            }

            return result;
        }
    }
}
