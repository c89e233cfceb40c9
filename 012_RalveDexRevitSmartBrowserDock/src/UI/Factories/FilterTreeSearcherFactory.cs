/*
 * Picks a searcher for FilterTree of T from a search string. Blank input gets an EmptySearcher,
 * and any other text gets a FilterTreeSearcher that uses a ContainsSearchFilter with that string.
 */
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering;
using RalveDex.Revit.SmartBrowserDock.Common.Searching;

namespace RalveDex.Revit.SmartBrowserDock.UI.Factories
{
    public class FilterTreeSearcherFactory<T> : IFactory<ISearcher<FilterTree<T>>, string>
    {
        public ISearcher<FilterTree<T>> Construct(string helper)
        {
            ISearcher<FilterTree<T>> searcher;

            // Null, empty and whitespace-only input such as "  " all take the EmptySearcher
            // branch.
            if (string.IsNullOrWhiteSpace(helper))
            {
                searcher = new EmptySearcher<FilterTree<T>>();
            }
            else
            {
                searcher = new FilterTreeSearcher<T>(new ContainsSearchFilter(), helper);
            }

            return searcher;
        }
    }
}
