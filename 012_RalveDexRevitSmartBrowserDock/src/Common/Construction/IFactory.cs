namespace RalveDex.Revit.SmartBrowserDock.Common.Construction
{
    public interface IFactory<T>
    {
        /// <summary>
        /// Builds a new T with no input.
        /// </summary>
        T Construct();
    }
}
