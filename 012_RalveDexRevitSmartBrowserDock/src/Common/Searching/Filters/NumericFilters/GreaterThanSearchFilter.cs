/*
 * Search filter that matches items strictly greater than the criteria; for example, item 5.0 with
 * criteria 5.0 fails, and both values must be boxed doubles.
 */
using RalveDex.Common.Filtering.Interfaces;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching.Filters.NumericFilters
{
    public class GreaterThanSearchFilter : ISearchFilter<object>
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string Guid { get; set; }

        /// <inheritdoc/>
        public bool Belongs(object item, object criteria) =>
            ((double)item) > ((double)criteria);
    }
}
