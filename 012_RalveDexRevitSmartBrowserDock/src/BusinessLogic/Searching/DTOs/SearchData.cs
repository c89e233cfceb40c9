using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.DTOs
{
    /// <summary>
    /// A search to run and where to run it; without settings it searches the families shown.
    /// </summary>
    public class SearchData<T>
    {
        public SearchData(ISearcher<T> searcher, SearchSettings settings = null)
        {
            Searcher = searcher;
            Settings = settings ?? new SearchSettings();
        }

        public ISearcher<T> Searcher { get; }

        public SearchSettings Settings { get; }
    }
}
