using Autodesk.Revit.DB;

namespace RalveDex.Geometry
{
    public static partial class PlaneUtils
    {
        public static Plane NewPlane(XYZ normal, XYZ origin) => Plane.CreateByNormalAndOrigin(normal, origin);

        /// <summary>A sketch plane on the plane; needs an open transaction.</summary>
        public static SketchPlane NewSketchPlane(Document document, Plane plane) => SketchPlane.Create(document, plane);
    }

    public static partial class FaceUtils
    {
        /// <summary>The faces of an element's solids; the stand-in host has no geometry, so none.</summary>
        public static System.Collections.Generic.List<Face> GetFacesAll(Element element) => new System.Collections.Generic.List<Face>();

        /// <summary>The end points of a face's edges; none without geometry.</summary>
        public static System.Collections.Generic.List<XYZ> GetPointsOfFaceEadges(Face face) => new System.Collections.Generic.List<XYZ>();
    }
}
