using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.ValueObjects;
using RalveDex.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.Models
{
    /// <summary>
    /// Where a connected beam meets this beam: the point, the side, and the outline it leaves there.
    /// </summary>
    public class MarkingInfo
    {
        public string MarkedUID { get; set; }
        public IParsedBeam Beam { get; set; }
        public XYZ Point { get; set; }
        public CutPosition Position { get; set; }
        public List<Curve> Loop { get; set; }
        public List<Curve> PerpedicularCurvesToLc { get; set; }
        public List<Curve> ParallelCurvesToLc { get; set; }
        public Curve CenterCurvePerpedicularToLc { get; set; }

        /// <summary>
        /// A marking for the connected faces that lie on one of this beam's side planes; null when none does.
        /// </summary>
        public static MarkingInfo GeneratePositionMarkingForFaceByPlanes(string markedUid, BoundingFaces bf, BoundingPlanes bp, Curve lc, List<FaceInfo> faces, double shortCurveTolerance)
        {
            foreach (var plane in bp.SidePlanes)
            {
                var onPlane = faces.FindAll(f => FaceInfo.IsOnPlane(f, plane, true));
                if (onPlane.Count > 0)
                    return Create(markedUid, bp.FindPositionByNormal(plane.Normal), onPlane, lc, shortCurveTolerance);
            }
            return null;
        }

        /// <summary>
        /// A marking for the connected faces that lie on one of this beam's own (not bounding) faces; its
        /// position is the side plane nearest that face's direction. Null when none does.
        /// </summary>
        public static MarkingInfo GeneratePositionMarkingForFaceByFaceOnFace(string markedUid, List<FaceInfo> myFaces, BoundingPlanes bp, Line lc, List<FaceInfo> faces, double shortCurveTolerance)
        {
            foreach (var my in myFaces.Where(f => f.F is PlanarFace))
            {
                var plane = Plane.CreateByNormalAndOrigin(my.Normal, ((PlanarFace)my.F).Origin);
                var onFace = faces.FindAll(f => FaceInfo.IsOnPlane(f, plane, true));
                if (onFace.Count > 0)
                    return Create(markedUid, bp.FindPositionByNormal(bp.FindSidePlaneBySmallestAngleToDir(my.Normal).Normal), onFace, lc, shortCurveTolerance);
            }
            return null;
        }

        static MarkingInfo Create(string markedUid, CutPosition position, List<FaceInfo> faces, Curve lc, double shortCurveTolerance)
        {
            var edges = faces.SelectMany(f => f.Edges).ToList();
            var loop = EdgeUtils.GetEdgesAsCurves(edges);
            var parallel = loop.FindAll(c => c.AreParallel(lc, 0.01));
            Curve center = null;
            if (parallel.Count == 2)
            {
                XYZ m0 = parallel[0].GetMiddlePointOfCurve(), m1 = parallel[1].GetMiddlePointOfCurve();
                if (DoubleUtilities.IsMoreOrEqual(m0.DistanceTo(m1), shortCurveTolerance))
                    center = LineUtils.NewLineBound(m0, m1);
            }
            return new MarkingInfo
            {
                MarkedUID = markedUid,
                Point = EdgeUtils.GetPoints(edges).GetMeanPoint(),
                Position = position,
                Loop = loop,
                PerpedicularCurvesToLc = loop.FindAll(c => LineUtils.IsLinesPerpendicular(c, lc)),
                ParallelCurvesToLc = parallel,
                CenterCurvePerpedicularToLc = center,
            };
        }
    }
}
