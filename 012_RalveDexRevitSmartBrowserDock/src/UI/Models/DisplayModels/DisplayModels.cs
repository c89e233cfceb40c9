/*
 * Plain data holders for the dock's UI: a tree grouping with a Use flag, a repository paired with
 * its library location, and the fields of a family shown in the list. None of them raises change
 * notifications, so bound views are not told of later edits.
 */
using System;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;

namespace RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels
{
    public class FilterFactoryDisplayModel
    {
        public bool Use { get; set; }
        public string Name { get; set; }
        public IFilterFactory<FamilyModel> Factory { get; set; }
    }

    public class RepositoryDisplayModel<T>
    {
        public FamiliesLibraryLocation LibrarySorageLocation { get; set; }
        public IRepositoryWithMaybe<T> Repository { get; set; }
    }

    public class FamilyDisplayModel
    {
        public Guid ID { get; set; }
        public string FamilyName { get; set; }
        public string Path { get; set; }
        public string PNGPath { get; set; }
        public string Version { get; set; }
    }
}
