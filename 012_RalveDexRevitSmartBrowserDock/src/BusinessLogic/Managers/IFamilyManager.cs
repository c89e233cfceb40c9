/*
 * Declares the actions the dock asks for on a family: open it, load it into the project, or load
 * one of its types.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers
{
    public interface IFamilyManager
    {
        void Open(FamilyModel family);
        void Load(FamilyModel family);
        void LoadType(FamilyModel family, TypeModelWrapper familyType);
    }
}
