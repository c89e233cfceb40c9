using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public static partial class FaceUtils
    {
        /// <summary>The faces of an element's solids; the stand-in host has no geometry, so none.</summary>
        public static System.Collections.Generic.List<Face> GetFacesAll(Element element) => new System.Collections.Generic.List<Face>();

        /// <summary>The end points of a face's edges; none without geometry.</summary>
        public static System.Collections.Generic.List<XYZ> GetPointsOfFaceEadges(Face face) => new System.Collections.Generic.List<XYZ>();
    }
}
