/*
 * Builds a string filter for a family model from its host type value.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters;
using System;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories
{
    public class HostTypeFilterFactory : IFilterFactory<FamilyModel>
    {
        private static readonly Func<FamilyModel, string> _valueProvider = f => f.HostType;

        public ITreeFilter<FamilyModel> Construct(FamilyModel item)
        {
            // The filter gets only the item's HostType string, so models sharing a host type
            // produce filters with the same value.
            return new StringFilter<FamilyModel>(item.HostType);
        }
    }
}
