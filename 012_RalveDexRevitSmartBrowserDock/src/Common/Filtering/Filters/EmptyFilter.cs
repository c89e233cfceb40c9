/*
 * Catch-all filter that accepts every item and has no super filter. Its value is the constant -1,
 * so all instances form one key under FilterEqualityComparer, as does an IntegerFilter built with
 * -1.
 */
using RalveDex.CollectionExtensions;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;

namespace RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters
{
    public class EmptyFilter<T> : ITreeFilter<T>
    {
        public string TextValue
        {
            get { return Ac.Mui.Localization.GetString("labelAll", "All"); }
        }

        public object FilterValue
        {
            get { return -1; }
        }

        public bool Belongs(T item)
        {
            return true;
        }

        public Maybe<ITreeFilter<T>> GetSuperFilter()
        {
            return Maybe<ITreeFilter<T>>.None();
        }
    }
}
