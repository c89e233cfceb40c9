/*
 * Filter contract giving display text, a raw value and an optional parent filter.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.DataStructures
{
using RalveDex.CollectionExtensions;
    public interface ITreeFilter<T> 
    {
        string TextValue { get; }

        object FilterValue { get; }

        Maybe<ITreeFilter<T>> GetSuperFilter();
    }
}
