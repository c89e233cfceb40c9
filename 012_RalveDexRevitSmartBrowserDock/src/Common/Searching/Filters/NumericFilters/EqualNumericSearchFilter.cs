/*
 * Search filter that matches when the item and the criteria are equal as doubles.
 */
using RalveDex.Common.Filtering.Interfaces;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching.Filters.NumericFilters
{
    internal class EqualNumericSearchFilter : ISearchFilter<object>
    {
        /// <inheritdoc/>
        public string Name { get; set; }

        /// <inheritdoc/>
        public string Guid { get; set; }

        /// <inheritdoc/>
        public bool Belongs(object item, object criteria)
        {
            // Unboxing needs exact boxed doubles, so a boxed int or null throws; equality is
            // exact, so 0.1+0.2 does not equal 0.3.
            return ((double)item) == ((double)criteria);
        }
    }
}
