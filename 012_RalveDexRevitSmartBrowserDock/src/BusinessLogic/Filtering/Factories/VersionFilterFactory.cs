/*
 * Builds a string filter for a family model from its version text.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters;
using System;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories
{
    public class VersionFilterFactory : IFilterFactory<FamilyModel>
    {
        private static readonly Func<FamilyModel, string> _valueProvider = f => f.Version;
        private static readonly Func<int, string> _nameProvider = v => v.ToString();

        public ITreeFilter<FamilyModel> Construct(FamilyModel item)
        {
            // The version is passed as the raw string, not parsed to a number, so models with
            // identical version text produce filters with the same value.
            return new StringFilter<FamilyModel>(item.Version);
        }
    }
}
