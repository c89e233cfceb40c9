/*
 * Search filter that picks between two inner filters by the runtime types of its inputs: a numeric
 * comparison when both are doubles and a text comparison otherwise.
 */
using RalveDex.Common.Filtering.Interfaces;
using System;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching.Filters.CombinedFilters
{
    public class EqualTextOrNumericSearchFilter : ISearchFilter<object>
    {
        private ISearchFilter<object> _textFilter;
        private ISearchFilter<object> _numericFilter;

        public string Name { get; set; }
        public string Guid { get; set; }

        public EqualTextOrNumericSearchFilter(ISearchFilter<object> textFilter, ISearchFilter<object> numericFilter)
        {
            _textFilter = textFilter;
            _numericFilter = numericFilter;
        }

        public bool Belongs(object item, object criteria)
        {
            // Both must be boxed doubles, so an int item, or a double item with string criteria
            // "3", goes to the text filter.
            if (item is double && criteria is double)
            {
                return _numericFilter.Belongs(item, criteria);
            }

            // Any other combination of types, null included, is left to the text filter.
            return _textFilter.Belongs(item, criteria);
        }
    }
}
