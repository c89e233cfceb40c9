/*
 * Holds the search text together with the two factory objects that a search is built from; it has
 * no logic of its own.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Display;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching
{
    public class SearchModel
    {
        public string SearchCriteria { get; set; }

        public SearchFilterFactory SearchFilterFactory { get; set; }

        public FamilyValuesGetterFactory FamilyValueGetterFactory { get; set; }
    }
}
