using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.GeometryAnalyzer.Enums;
using RalveDex.GeometryAnalyzer.GeometryParsers.BeamParsers.Interfaces;
using RalveDex.GeometryAnalyzer.GeometryParsers.Cuts.CutTypes;
using RalveDex.GeometryAnalyzer.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.GeometryParsers.Cuts
{
    public static class CutParsingHelperUtils
    {
        /// <summary>The point's distance from the plane.</summary>
        public static double DistanceFromStart(XYZ point, Plane startPlane) => Math.Abs(startPlane.Normal.DotProduct(point - startPlane.Origin));

        /// <summary>
        /// True when every cut face holding one of the edges stands square to the plane (a planar face
        /// across it, a cylinder along its normal).
        /// </summary>
        public static bool CheckIfFacesOfEdgesArePerpendicularToPositionPlane(List<Edge> edges, List<FaceInfo> faces, Plane plane)
        {
            if (edges == null || edges.Count == 0 || plane == null) return false;
            var holding = faces.FindAll(f => f.Edges.Any(e => edges.Any(x => FaceInfo.AreEdgesEqual(e, x))));
            return holding.Count > 0 && holding.All(f =>
                f.F is PlanarFace p ? Math.Abs(p.FaceNormal.DotProduct(plane.Normal)) < 1e-6
                : f.F is CylindricalFace c && Math.Abs(Math.Abs(c.Axis.DotProduct(plane.Normal)) - 1) < 1e-6);
        }

        /// <summary>The bounding plane across the beam from the position, with its side.</summary>
        public static Plane GetOpositePlane(IParsedBeam beam, CutPosition position, ref CutPosition opositePosition)
        {
            var pairs = new[] { CutPosition.Left, CutPosition.Right, CutPosition.Top, CutPosition.Bottom, CutPosition.Front, CutPosition.Back };
            var i = Array.IndexOf(pairs, position);
            if (i < 0) return null;
            opositePosition = pairs[i ^ 1];
            return beam.BP.GetBoundingPlaneByPosition(opositePosition);
        }

        /// <summary>The two side planes a cut on the position is measured from crosswise; the first is returned.</summary>
        public static Plane GetPlaneForOpeningCenterDistanceFromSide(IParsedBeam beam, CutPosition position, ref Plane secondPlane)
        {
            Plane first = null;
            beam.BP.FindLeftRightSidePlanesForCutPossition(beam.BP.GetBoundingPlaneByPosition(position), ref first, ref secondPlane);
            return first;
        }

        /// <summary>True when a point of the cut lies on the beam's start or end plane.</summary>
        public static bool TouchesEnd(IParsedBeam beam, CutInfo cut) =>
            EdgeUtils.GetPoints(cut.CutFaces.SelectMany(f => f.Edges).ToList())
                .Any(p => DistanceFromStart(p, beam.BP.Left) < 1e-6 || DistanceFromStart(p, beam.BP.Right) < 1e-6);

        /// <summary>An angle folded into [0, π).</summary>
        public static double Fold(double angle) => angle >= Math.PI ? angle - Math.PI : angle;

        /// <summary>
        /// One operation measured on the position's bounding plane: the insertion point (by default the
        /// middle of the cut's points moved onto the plane), its distances from the start and from the
        /// crosswise side planes, the depth of the deepest point, length along and width across the beam,
        /// and the angle (on the top plane) and bevel (on the front plane) of the reference face's trace
        /// against the beam's axis. Null when the position has no plane.
        /// </summary>
        public static MachineOperation MeasureOperation(IParsedBeam beam, CutInfo cut, CutType type, CutPosition position, FaceInfo referenceFace, XYZ insertionPoint = null)
        {
            var plane = beam.BP.GetBoundingPlaneByPosition(position);
            if (plane == null || cut.CutFaces.Count == 0) return null;
            var points = EdgeUtils.GetPoints(cut.CutFaces.SelectMany(f => f.Edges).ToList());
            var onPlane = points.Select(p => ProjectionUtils.PointProjectionOnPlane(plane, p)).ToList();
            XYZ d = beam.BP.Right.Normal, up = beam.BP.Top.Normal, front = beam.BP.Front.Normal;
            var across = plane.Normal.CrossProduct(d);
            if (across.IsZeroLength()) across = up;
            var op = new MachineOperation(cut)
            {
                Type = type,
                CutPositionPlane = plane,
                InsertionPoint = insertionPoint ?? onPlane.GetMeanPoint(),
                Depth = points.Max(p => DistanceFromStart(p, plane)),
                DepthPoint = points.OrderByDescending(p => DistanceFromStart(p, plane)).First(),
                Length = onPlane.Max(p => p.DotProduct(d)) - onPlane.Min(p => p.DotProduct(d)),
                Width = onPlane.Max(p => p.DotProduct(across)) - onPlane.Min(p => p.DotProduct(across)),
                CutEdgesOnCutPositionFace = EdgeUtils.GetEdgesAsCurves(FaceInfo.ExtractEagesOnFace(cut.MainFace, cut.CutFaces)),
            };
            op.DistanceFromStart = DistanceFromStart(op.InsertionPoint, beam.BP.StartPlaneForDistance);
            Plane second = null;
            var first = GetPlaneForOpeningCenterDistanceFromSide(beam, position, ref second);
            if (first != null)
            {
                op.crossMeasPlane1 = first;
                op.crossMeasPlane2 = second;
                op.CrossMeas1 = DistanceFromStart(op.InsertionPoint, first);
                op.CrossMeas2 = DistanceFromStart(op.InsertionPoint, second);
            }
            var n = referenceFace?.Normal;
            if (n != null)
            {
                op.Angle = Fold(AngleUtils.GetAngleOnPlane(d, n.CrossProduct(up), up));
                op.Bevel = Fold(AngleUtils.GetAngleOnPlane(d, n.CrossProduct(front), front));
            }
            return op;
        }
    }
}
