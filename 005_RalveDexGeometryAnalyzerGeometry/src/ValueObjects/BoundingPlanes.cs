using Autodesk.Revit.DB;
using RalveDex.GeometryAnalyzer.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalveDex.GeometryAnalyzer.ValueObjects
{
    /// <summary>
    /// The six planes bounding a beam in its own frame, normals pointing out: Left (start), Right (end),
    /// Top, Bottom, Front and Back (the fence side). Built from points of its solids, or, with none, from
    /// the location line alone, when all planes pass through the axis.
    /// </summary>
    public class BoundingPlanes
    {
        readonly CutPosition[] _positions = { CutPosition.Left, CutPosition.Right, CutPosition.Top, CutPosition.Bottom, CutPosition.Front, CutPosition.Back };

        public BoundingPlanes(PositionVectors v, List<XYZ> points)
        {
            var pts = points != null && points.Count > 0 ? points : new List<XYZ> { v.Axis.GetEndPoint(0), v.Axis.GetEndPoint(1) };
            XYZ o = v.Axis.GetEndPoint(0), d = v.Direction, f = v.Front, u = v.Up;
            double d0 = pts.Min(p => (p - o).DotProduct(d)), d1 = pts.Max(p => (p - o).DotProduct(d));
            double f0 = pts.Min(p => (p - o).DotProduct(f)), f1 = pts.Max(p => (p - o).DotProduct(f));
            double u0 = pts.Min(p => (p - o).DotProduct(u)), u1 = pts.Max(p => (p - o).DotProduct(u));
            double dm = (d0 + d1) / 2, fm = (f0 + f1) / 2, um = (u0 + u1) / 2;
            XYZ At(double a, double b, double c) => o + d * a + f * b + u * c;

            Left = Plane.CreateByNormalAndOrigin(d.Negate(), At(d0, fm, um));
            Right = Plane.CreateByNormalAndOrigin(d, At(d1, fm, um));
            Top = Plane.CreateByNormalAndOrigin(u, At(dm, fm, u1));
            Bottom = Plane.CreateByNormalAndOrigin(u.Negate(), At(dm, fm, u0));
            Front = Plane.CreateByNormalAndOrigin(f, At(dm, f1, um));
            Back = Plane.CreateByNormalAndOrigin(f.Negate(), At(dm, f0, um));
            AllPlanes = new List<Plane> { Left, Right, Top, Bottom, Front, Back };
            SidePlanes = new List<Plane> { Top, Bottom, Front, Back };
            Axis = Line.CreateBound(At(d0, fm, um), At(d1, fm, um));
            TableFenceL = Line.CreateBound(At(d0, f0, u0), At(d1, f0, u0));
            TableFenceOpositeL = Line.CreateBound(At(d0, f1, u0), At(d1, f1, u0));
            BoardTopFenceL = Line.CreateBound(At(d0, f0, u1), At(d1, f0, u1));
            BoardTopOpositeFenceL = Line.CreateBound(At(d0, f1, u1), At(d1, f1, u1));
        }

        public Plane Left { get; }
        public Plane Right { get; }
        public Plane Top { get; }
        public Plane Bottom { get; }
        public Plane Front { get; }
        public Plane Back { get; }
        public Plane FenceSide => Back;
        public Plane StartPlaneForDistance => Left;
        public List<Plane> AllPlanes { get; }
        public List<Plane> SidePlanes { get; }

        /// <summary>The beam's centre line from start to end.</summary>
        public Line Axis { get; }
        public Curve TableFenceL { get; }
        public Curve TableFenceOpositeL { get; }
        public Curve BoardTopFenceL { get; }
        public Curve BoardTopOpositeFenceL { get; }

        /// <summary>The side whose plane has this normal, Unknown when none has.</summary>
        public CutPosition FindPositionByNormal(XYZ normal)
        {
            var i = normal == null ? -1 : AllPlanes.FindIndex(p => p.Normal.IsAlmostEqualTo(normal.Normalize(), 1e-6));
            return i < 0 ? CutPosition.Unknown : _positions[i];
        }

        public Plane GetBoundingPlaneByPosition(CutPosition position)
        {
            var i = Array.IndexOf(_positions, position);
            return i < 0 ? null : AllPlanes[i];
        }

        public Plane FindSidePlaneBySmallestAngleToDir(XYZ dir) =>
            dir == null || dir.IsZeroLength() ? null : SidePlanes.OrderBy(p => p.Normal.AngleTo(dir)).First();

        /// <summary>
        /// Of all six planes, the one whose normal is nearest the direction, with its side; null and None for no direction.
        /// </summary>
        public Plane FindPlaneBySmallestAngleToDirInRegardsOfRightPlane(XYZ dir, out CutPosition position)
        {
            position = CutPosition.None;
            if (dir == null || dir.IsZeroLength()) return null;
            var plane = AllPlanes.OrderBy(p => p.Normal.AngleTo(dir)).First();
            position = FindPositionByNormal(plane.Normal);
            return plane;
        }

        /// <summary>
        /// The two side planes that bound a cut on the given plane crosswise: Front and Back for Top and
        /// Bottom, Bottom and Top for every other side.
        /// </summary>
        public void FindLeftRightSidePlanesForCutPossition(Plane cutPositionPlane, ref Plane left, ref Plane right)
        {
            var position = FindPositionByNormal(cutPositionPlane?.Normal);
            if (position == CutPosition.Unknown) return;
            bool topOrBottom = position == CutPosition.Top || position == CutPosition.Bottom;
            left = topOrBottom ? Front : Bottom;
            right = topOrBottom ? Back : Top;
        }

        public Plane FindNearestPlaneToPoint(XYZ point) =>
            AllPlanes.OrderBy(p => Math.Abs(p.Normal.DotProduct(point - p.Origin))).First();
    }
}
