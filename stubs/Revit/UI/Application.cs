// Stands in for the host's UI API (RevitAPIUI): the applications an add-in is handed and the
// command interface. They record what an add-in asks of them.
using Autodesk.Revit.DB;

// The host makes the command data (its constructor is not public); the host example and the tests
// play the host.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RevitHost")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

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

    public partial class ExternalCommandData
    {
        internal ExternalCommandData()
        {
        }
    }

}

namespace Autodesk.Revit.DB
{
    public partial class ElementSet : System.Collections.Generic.List<Element>
    {
    }
}
