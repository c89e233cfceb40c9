/*
 * Treats two tree filters as equal when their FilterValue objects are equal, so different filter
 * instances with the same value share one dictionary key; FilterValue must not be null.
 */
using System.Collections.Generic;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;

namespace RalveDex.Revit.SmartBrowserDock.Common.Filtering
{
    public class FilterEqualityComparer<T> : IEqualityComparer<ITreeFilter<T>>
    {
        public bool Equals(ITreeFilter<T> x, ITreeFilter<T> y)
        {
            return x.FilterValue.Equals(y.FilterValue);
        }

        public int GetHashCode(ITreeFilter<T> filter)
        {
            return filter.FilterValue.GetHashCode();
        }
    }
}
