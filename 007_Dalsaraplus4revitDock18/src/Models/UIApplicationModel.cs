using Autodesk.Revit.UI;

namespace Dalsara.plus4revitDock18.Models
{
    /// <summary>
    /// The host applications the add-in was handed.
    /// </summary>
    public static class UIApplicationModel
    {
        public static UIControlledApplication ControlledApplication { get; set; }
        public static UIApplication UIApplication { get; set; }
    }
}
