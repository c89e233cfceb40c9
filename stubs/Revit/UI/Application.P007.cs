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
    public partial class UIControlledApplication
    {
        public Autodesk.Revit.ApplicationServices.ControlledApplication ControlledApplication { get; } = new Autodesk.Revit.ApplicationServices.ControlledApplication();
    }

}

namespace Autodesk.Revit.DB
{
    public partial class ElementSet : System.Collections.Generic.List<Element>
    {
    }
}
