/*
 * Tree filter keyed by an integer, whose display text comes from the supplied name function on
 * every read. It has no super filter, so NormalizeTree never moves it, and equal numbers are equal
 * keys even when their name functions differ.
 */
using System;
using RalveDex.CollectionExtensions;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;

namespace RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters
{
    public class IntegerFilter<T> : ITreeFilter<T>
    {
        Func<int, string> _getName;

        public IntegerFilter(int value, Func<int, string> getName)
        {
            FilterValue = value;
            _getName = getName;
        }

        public string TextValue
        {
            get { return _getName((int)FilterValue); }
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
