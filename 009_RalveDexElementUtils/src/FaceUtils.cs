using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public static partial class FaceUtils
    {
        /// <summary>The faces of the solids in an element's geometry.</summary>
        public static List<Face> GetFacesAll(Element element) =>
            element.get_Geometry(new Options())?.OfType<Solid>().SelectMany(s => s.Faces.Cast<Face>()).ToList() ?? new List<Face>();

        /// <summary>The points of the edges of a face's loops.</summary>
        public static List<XYZ> GetPointsOfFaceEadges(Face face) =>
            face.EdgeLoops.Cast<EdgeArray>().SelectMany(loop => loop.Cast<Edge>()).SelectMany(e => e.Tessellate()).ToList();
    }
}
