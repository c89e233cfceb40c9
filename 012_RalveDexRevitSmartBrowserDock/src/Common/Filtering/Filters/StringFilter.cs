/*
 * Tree filter keyed by a name string that also serves as its display text, with no super filter.
 * Null or whitespace names become "Empty", so FilterValue is never null, and such items share one
 * group with any name that is literally "Empty".
 */
using RalveDex.CollectionExtensions;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;

namespace RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters
{
    public class StringFilter<T> : ITreeFilter<T>
    {
        public StringFilter(string name)
        {
            FilterValue = string.IsNullOrWhiteSpace(name) ? "Empty" : name;
        }

        public string TextValue
        {
            get { return (string)FilterValue; }
        }

        public object FilterValue
        {
            get; 
            private set;
        }

        public Maybe<ITreeFilter<T>> GetSuperFilter()
        {
            return Maybe<ITreeFilter<T>>.None();
        }

        public override string ToString()
        {
            return TextValue;
        }
    }
}
