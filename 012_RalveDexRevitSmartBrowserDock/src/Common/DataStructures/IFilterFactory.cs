namespace RalveDex.Revit.SmartBrowserDock.Common.DataStructures
{
    /// <summary>
    /// Gives the grouping node an item falls under at one level of the tree.
    /// </summary>
    public interface IFilterFactory<T>
    {
        ITreeFilter<T> Construct(T item);
    }
}
