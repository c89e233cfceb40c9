/*
 * Filters family models by the values derived from each one. The getter turns a family into
 * values, and a family is kept when the search filter accepts at least one of those values against
 * the stored criteria.
 */
using System.Collections.Generic;
using System.Linq;
using RalveDex.Common.Filtering.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching
{
    public class FamilyModelSearcher : ISearcher<FamilyModel>
    {
        IManyFactory<object, FamilyModel> _valuesGetter;
        ISearchFilter<object> _searchFilter;
        object _searchCriteria;

        public FamilyModelSearcher(IManyFactory<object, FamilyModel> valuesGetter, ISearchFilter<object> searchFilter, object searhCriteria)
        {
            _valuesGetter = valuesGetter;
            _searchFilter = searchFilter;
            _searchCriteria = searhCriteria;
        }

        public IEnumerable<FamilyModel> Search(IEnumerable<FamilyModel> familyModels)
        {
            // Nothing runs until the result is enumerated, and Any stops at the first accepted
            // value; a family that yields no values is dropped.
            return familyModels.Where(f => _valuesGetter.Construct(f).Any(s => _searchFilter.Belongs(s, _searchCriteria)));
        }
    }
}
