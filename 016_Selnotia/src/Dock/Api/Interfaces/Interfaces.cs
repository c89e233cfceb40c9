using Selnotia.Dock.Api.Model.Apps;

namespace Selnotia.Dock.Api.Interfaces
{
    /// <summary>
    /// Reads the description of a tool from its installed assembly.
    /// </summary>
    public interface IReadAppFromDisk
    {
        SmartRevitAppBase ReadApp(SmartRevitAppBase app, string assemblyPath);
    }

    /// <summary>
    /// Records an installed tool so the dock finds it at the next start.
    /// </summary>
    public interface IRegisterApp
    {
        void RegisterApp(SmartRevitAppBase app);
    }

    public interface IAppinstaller
    {
    }
}
