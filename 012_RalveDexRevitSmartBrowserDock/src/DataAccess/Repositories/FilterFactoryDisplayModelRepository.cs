/*
 * Read-only repository that builds a fixed list of filter factory display models for one Revit
 * document, each pairing a localized caption with a factory. The list is built once in the
 * constructor, and Get returns that same list instance, so changes callers make to it persist.
 * Lookup by id, saving and deleting are not supported and throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Ac.Mui;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories;
using RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels;
using RalveDex.CollectionExtensions;

namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
    public class FilterFactoryDisplayModelRepository : IRepositoryWithMaybe<FilterFactoryDisplayModel>
    {
        private List<FilterFactoryDisplayModel> _factoryModels;
        private Document _doc;

        public FilterFactoryDisplayModelRepository(Document doc)
        {
            _doc = doc;
            // ToList runs the iterator once, so each factory is created a single time and then
            // shared by every caller of Get.
            _factoryModels = ConstrcuctFactories().ToList();
        }

        public void Delete(FilterFactoryDisplayModel item)
        {
            throw new NotSupportedException();
        }

        public List<FilterFactoryDisplayModel> Get()
        {
            return _factoryModels;
        }

        public Maybe<FilterFactoryDisplayModel> Get(string id)
        {
            throw new NotSupportedException();
        }

        public void Save(FilterFactoryDisplayModel item)
        {
            throw new NotSupportedException();
        }

        private IEnumerable<FilterFactoryDisplayModel> ConstrcuctFactories()
        {
            // The yield order sets the list order; Category is the only entry that explicitly sets
            // Use to false and the only factory given the document.
            yield return new FilterFactoryDisplayModel() { Use = false, Name = Localization.GetString("globalCaptionCategory", "Category"), Factory = new CategoryFilterFactory(_doc) };
            yield return new FilterFactoryDisplayModel() { Name = Localization.GetString("globalCaptionFolder", "Folder"), Factory = new DirectoryFilterFactory() };
            yield return new FilterFactoryDisplayModel() { Name = Localization.GetString("globalCaptionVersion", "Version"), Factory = new VersionFilterFactory() };
            yield return new FilterFactoryDisplayModel() { Name = Localization.GetString("globalCaptionUnitSystem", "Unit Type"), Factory = new UnitTypeFilterFactory() };
            yield return new FilterFactoryDisplayModel() { Name = Localization.GetString("globalCaptionOmniClassTitle", "Omniclass Title"), Factory = new OmniClassTitleFilterFactory() };
            yield return new FilterFactoryDisplayModel() { Name = Localization.GetString("globalCaptionInsertType", "Host Type"), Factory = new HostTypeFilterFactory() };
        }
    }
}
