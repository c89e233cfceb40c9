/*
 * Builds category filters for family models. Each filter is keyed by the model's integer category
 * id and labelled with a category name resolved against the document.
 */
using RalveDex.ElementUtils;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters;
using System;
using Autodesk.Revit.DB;
using RalveDex.Utilities.Extensions;
using RalveDex.Revit.SmartBrowserDock.Common.Extensions;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories
{
    public class CategoryFilterFactory: IFilterFactory<FamilyModel>
    {
        private readonly Func<int, string> _nameProvider;

        public CategoryFilterFactory(Document doc)
        {
            // The int is cast to BuiltInCategory, and its enum name minus the first four
            // characters, spaced by AddSpacesBeforeUppers, is passed along to GetCategoryName; for
            // example, OST_Doors gives "Doors".
            _nameProvider = v => CategoryUtils.GetCategoryName(doc, (BuiltInCategory)v, ((BuiltInCategory)v).ToString().Substring(4).AddSpacesBeforeUppers());
        }

        public ITreeFilter<FamilyModel> Construct(FamilyModel item)
        {
            return new IntegerFilter<FamilyModel>(item.CategoryID, _nameProvider);
        }
    }
}
