/*
 * Contract for prompting the user to place a family in a document.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services
{
    public interface IFamilyPlacePromptService
    {
        void PropmtFamilyPlacement(UIDocument document, Family family);
    }
}
