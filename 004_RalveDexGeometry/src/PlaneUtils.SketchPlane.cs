using Autodesk.Revit.DB;

namespace RalveDex.Geometry
{
    public static partial class PlaneUtils
    {
        /// <summary>A sketch plane on the plane; needs an open transaction.</summary>
        public static SketchPlane NewSketchPlane(Document document, Plane plane) => SketchPlane.Create(document, plane);
    }
}
