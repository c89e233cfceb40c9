/*
 * Contract for a configuration that exposes only a read-only name.
 */
namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Configuration
{
    public interface IConfiguration
    {
        string Name { get; }
    }
}
