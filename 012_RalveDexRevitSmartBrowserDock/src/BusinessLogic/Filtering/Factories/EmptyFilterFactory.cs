/*
 * Supplies a filter factory that ignores the given family model and constructs a fresh EmptyFilter
 * on each call.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories
{
    public class EmptyFilterFactory : IFilterFactory<FamilyModel>
    {
        public ITreeFilter<FamilyModel> Construct(FamilyModel item)
        {
            return new EmptyFilter<FamilyModel>();
        }
    }
}
