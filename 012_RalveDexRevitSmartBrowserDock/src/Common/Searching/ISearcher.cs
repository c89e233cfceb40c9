/*
 * Contract that narrows a sequence of items to those matching a search.
 */
using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowserDock.Common.Searching
{
    public interface ISearcher<T>
    {
        IEnumerable<T> Search(IEnumerable<T> items);
    }
}
