// Stands in for the host's UI API (RevitAPIUI): the applications an add-in is handed and the
// command interface. They record what an add-in asks of them.
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class ControlledApplication
    {
    }
}

namespace Autodesk.Revit.UI
{
    public enum Result
    {
        Cancelled = 1,
        Succeeded = 0,
        Failed = -1
    }

    public partial class UIControlledApplication
    {
        public Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApplication { get; } = new Autodesk.Revit.ApplicationServices.ControlledApplication();
    }

    public partial class UIApplication
    {
    }

    public partial class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }
}

namespace Autodesk.Revit.DB
{
    public partial class ElementSet : System.Collections.Generic.List<Element>
    {
    }
}

namespace Autodesk.Revit.UI
{
    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }
}
