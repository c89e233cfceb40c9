// Stand-in for the host program's API (Autodesk.Revit.UI and ApplicationServices): the running application
// with its active document and signed-in user name, as plain records.
namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public string Username { get; set; } = "";
        public double ShortCurveTolerance => 0.00256;
    }
}

namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public partial class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
    }

    public partial class UIApplication
    {
        public UIApplication(Document activeDocument) { ActiveUIDocument = activeDocument == null ? null : new UIDocument(activeDocument); }
        public UIDocument ActiveUIDocument { get; set; }
        public ApplicationServices.Application Application { get; } = new ApplicationServices.Application();
    }
}
