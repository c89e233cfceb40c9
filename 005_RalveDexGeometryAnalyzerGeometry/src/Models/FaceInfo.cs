using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.Models
{
    /// <summary>
    /// A face of a beam's solid with an id of its own, so faces can be matched after grouping.
    /// </summary>
    public class FaceInfo
    {
        public string GUID { get; set; }
        public Face F { get; set; }

        /// <summary>The normal of a planar face, null for any other face.</summary>
        public XYZ Normal => (F as PlanarFace)?.FaceNormal;

        public List<Edge> Edges => F.EdgeLoops.Cast<EdgeArray>().SelectMany(l => l.Cast<Edge>()).ToList();

        /// <summary>Two edges are one when their curves share both ends and their middle.</summary>
        public static bool AreEdgesEqual(Edge first, Edge second)
        {
            Curve a = first.AsCurve(), b = second.AsCurve();
            bool ends = a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(0), 1e-6) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(1), 1e-6)
                || a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(1), 1e-6) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(0), 1e-6);
            return ends && a.Evaluate(0.5, true).IsAlmostEqualTo(b.Evaluate(0.5, true), 1e-6);
        }

        public bool SharesEdgeWith(FaceInfo other) => Edges.Any(e => other.Edges.Any(x => AreEdgesEqual(e, x)));

        /// <summary>A planar face lying in the plane, facing the same way or, with anyDirection, either way.</summary>
        public static bool IsOnPlane(FaceInfo face, Plane plane, bool anyDirection)
        {
            var n = face.Normal;
            if (n == null || plane == null) return false;
            bool facing = n.IsAlmostEqualTo(plane.Normal, 1e-6) || anyDirection && n.IsAlmostEqualTo(plane.Normal.Negate(), 1e-6);
            return facing && System.Math.Abs((((PlanarFace)face.F).Origin - plane.Origin).DotProduct(plane.Normal)) < 1e-6;
        }

        /// <summary>The edges of the main face that it shares with the cut faces.</summary>
        public static List<Edge> ExtractEagesOnFace(FaceInfo mainFace, List<FaceInfo> cutFaces)
        {
            if (mainFace == null || cutFaces == null) return new List<Edge>();
            var cutEdges = cutFaces.SelectMany(f => f.Edges).ToList();
            return mainFace.Edges.Where(e => cutEdges.Any(c => AreEdgesEqual(e, c))).ToList();
        }

        /// <summary>True when a whole edge loop of the main face is made of edges shared with the cut faces.</summary>
        public static bool IsClosedLoopOnMainFace(FaceInfo mainFace, List<FaceInfo> cutFaces)
        {
            var shared = ExtractEagesOnFace(mainFace, cutFaces);
            return shared.Count > 0 && mainFace.F.EdgeLoops.Cast<EdgeArray>().Any(l => l.Cast<Edge>().All(shared.Contains));
        }
    }
}
