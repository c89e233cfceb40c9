/*
 * Filters family types against one search condition that is fixed when the searcher is made.
 */
using System.Collections.Generic;
using System.Linq;
using RalveDex.Common.Filtering.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching
{
    /// <summary>
    /// Keeps a type when any of the values taken from it matches the criteria under the search filter.
    /// </summary>
    public class FamilyTypeModelSearcher : ISearcher<FamilyTypeModel>
    {
        IManyFactory<object, FamilyTypeModel> _valuesGetter;
        ISearchFilter<object> _searchFilter;
        object _searchCriteria;

        public FamilyTypeModelSearcher(IManyFactory<object, FamilyTypeModel> valuesGetter, ISearchFilter<object> searchFilter, object searchCriteria)
        {
            _valuesGetter = valuesGetter;
            _searchFilter = searchFilter;
            _searchCriteria = searchCriteria;
        }

        public IEnumerable<FamilyTypeModel> Search(IEnumerable<FamilyTypeModel> types)
        {
            // The filter gets each value first and the criteria second. Any stops at the first
            // match, and a type that yields no values is dropped. The result is lazy, so values
            // are read again each time it is enumerated.
            return types.Where(t => _valuesGetter.Construct(t).Any(s => _searchFilter.Belongs(s, _searchCriteria)));
        }
    }
}
