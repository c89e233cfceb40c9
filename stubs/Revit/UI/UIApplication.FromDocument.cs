// Stand-in for the host program's API (Autodesk.Revit.UI): a running application opened on one document.
namespace Autodesk.Revit.UI
{
    using Autodesk.Revit.DB;

    public partial class UIApplication
    {
        public UIApplication(Document activeDocument) : this(new ApplicationServices.Application())
        {
            ActiveUIDocument = activeDocument == null ? null : new UIDocument(activeDocument);
        }
    }
}
