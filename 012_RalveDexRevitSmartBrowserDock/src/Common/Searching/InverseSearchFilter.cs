/*
 * Search filter that negates another filter and matches exactly the items the inner filter
 * rejects.
 */
using RalveDex.Common.Filtering.Interfaces;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public class InverseSearchFilter : ISearchFilter<object>
    {
        private ISearchFilter<object> _innerSearchFilter;

        public string Name { get; set; }
        public string Guid { get; set; }

        public InverseSearchFilter(ISearchFilter<object> innerSearchFilter)
        {
            _innerSearchFilter = innerSearchFilter;
        }

        public bool Belongs(object item, object lookFor)
        {
            // A false from the inner filter becomes a match, so with an inner filter that rejects
            // null items, a null item passes.
            return !_innerSearchFilter.Belongs(item, lookFor);
        }
    }
}
