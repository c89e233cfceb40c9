/*
 * Copies the ID, name, path, preview image path and version of a family entry into a new display
 * model. Types, category, host type and the other fields are not carried over.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels;

namespace RalveDex.Revit.SmartBrowserDock.UI.Mapping.DisplayMapping
{
    public class FamilyModelDisplayMapper : IModelDisplayMapper<FamilyModel, FamilyDisplayModel>
    {
        public FamilyDisplayModel Map(FamilyModel model)
        {
            return new FamilyDisplayModel
            {
                ID = model.ID,
                FamilyName = model.FamilyName,
                Path = model.Path,
                PNGPath = model.PNGPath,
                Version = model.Version
            };
        }
    }
}
