/*
 * Starts interactive placement of one type from a loaded family. The symbol name is read from the
 * provider on each call, matched exactly against the names of the family's symbols, and the
 * matching symbol is posted to Revit for placement.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services
{
    public class FamilyPlacePromptService
    {
        Func<string> _loadSymbolNameProvider;

        public FamilyPlacePromptService(Func<string> loadSymbolNameProvider)
        {
            _loadSymbolNameProvider = loadSymbolNameProvider;
        }

        public void PropmtFamilyPlacement(UIDocument uiDoc, Family family)
        {
            var symbolToLoadName = _loadSymbolNameProvider();
            var symbolToLoadId = family.GetFamilySymbolIds().FirstOrDefault(id =>
            {
                var symbol = family.Document.GetElement(id) as FamilySymbol;
                return symbol != null && symbol.Name == symbolToLoadName;
            });

            // No symbol has that name, so the method returns without posting a request.
            if (symbolToLoadId == default(ElementId))
            {
                return;
            }

            var symbolToLoad = family.Document.GetElement(symbolToLoadId) as FamilySymbol;
            uiDoc.PostRequestForElementTypePlacement(symbolToLoad);
        }
    }
}
