/*
 * Geometry helpers for lines, curves, planes, intersections, points and edges, built on one rule
 * for a curve's direction: a line's own direction, or the start-to-end chord for any other curve.
 * The parallel and perpendicular tests use that direction, and IsRectangular builds on the
 * perpendicular test. GetContiguosCurves links curves whose ends meet within 1e-6 into one run.
 * CurvePlaneIntersection solves for where a line or chord crosses a plane, and EdgeUtils turns
 * edges into curves or into a list of distinct points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.Utilities;

namespace RalveDex.Geometry
{
    public partial class LineUtils
    {

        public static Line NewLine(XYZ start, XYZ end, bool bound) =>
            bound ? Line.CreateBound(start, end) : Line.CreateUnbound(start, end - start);

        /// <summary>
        /// Perpendicular when the dot product of the unit directions lies within 1e-6 of zero.
        /// </summary>
        public static bool IsLinesPerpendicular(Curve first, Curve second) =>
            Math.Abs(DirectionOf(first).DotProduct(DirectionOf(second))) < 1e-6;

        internal static XYZ DirectionOf(Curve c) => c is Line l ? l.Direction : (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize();
    }

    public static partial class CurveUtils
    {
        public static XYZ GetMiddlePointOfCurve(this Curve curve) => curve.Evaluate(0.5, true);

        public static Line MakeLineUnbound(this Line line) => Line.CreateUnbound(line.Origin, line.Direction);

        /// <summary>
        /// The absolute dot product is compared with 1, so opposite directions also count; e.g. a
        /// dot of -0.9999 gives |0.9999 - 1| = 0.0001.
        /// </summary>
        public static bool AreParallel(this Curve curve, Curve other, double tolerance) =>
            Math.Abs(Math.Abs(LineUtils.DirectionOf(curve).DotProduct(LineUtils.DirectionOf(other))) - 1) <= tolerance;

        /// <summary>Curves ordered by how far their middles lie along the direction.</summary>
        public static List<Curve> OrderCurvesByDirection(this List<Curve> curves, XYZ direction) =>
            curves.OrderBy(c => c.GetMiddlePointOfCurve().DotProduct(direction)).ToList();

        /// <summary>
        /// The longest chain of curves, each starting (either way round) where the one before ends,
        /// turned so that they run in one direction.
        /// </summary>
        public static List<Curve> GetContiguosCurves(List<Curve> curves)
        {
            // Every curve is tried as the chain's start; only a strictly longer chain replaces
            // best, so on a tie the earlier start wins.
            var best = new List<Curve>();
            foreach (var first in curves)
            {
                var chain = new List<Curve> { first };
                var rest = curves.Where(c => c != first).ToList();
                while (true)
                {
                    // The chain grows from its last curve's end and stops once that end returns to
                    // the first curve's start, closing a loop.
                    var end = chain.Last().GetEndPoint(1);
                    if (chain.Count > 1 && end.IsAlmostEqualTo(chain[0].GetEndPoint(0), 1e-6)) break;
                    // A candidate may touch with either end; one touching with its end point is
                    // reversed so every member runs start to end.
                    var next = rest.FirstOrDefault(c => c.GetEndPoint(0).IsAlmostEqualTo(end, 1e-6) || c.GetEndPoint(1).IsAlmostEqualTo(end, 1e-6));
                    if (next == null) break;
                    rest.Remove(next);
                    chain.Add(next.GetEndPoint(0).IsAlmostEqualTo(end, 1e-6) ? next : next.CreateReversed());
                }
                if (chain.Count > best.Count) best = chain;
            }
            return best;
        }

        /// <summary>Four lines closing a loop, each perpendicular to the next.</summary>
        public static bool IsRectangular(List<Curve> curves)
        {
            // Needs exactly four lines; of the joins, only the closure from the last end to the
            // first start is checked.
            if (curves == null || curves.Count != 4 || curves.Any(c => !(c is Line))) return false;
            if (!curves[3].GetEndPoint(1).IsAlmostEqualTo(curves[0].GetEndPoint(0), 1e-6)) return false;
            // Each line is tested against the next, wrapping from index 3 to 0 through (i + 1) %
            // 4.
            return Enumerable.Range(0, 4).All(i => LineUtils.IsLinesPerpendicular(curves[i], curves[(i + 1) % 4]));
        }
    }

    public static partial class PlaneUtils
    {
        /// <summary>
        /// Measured along first's normal only, so second's orientation plays no part; e.g. origins
        /// (0,0,0) and (0,0,3) with normal Z give 3.
        /// </summary>
        public static double GetDistanceBetweenPlanes(Plane first, Plane second) =>
            Math.Abs((second.Origin - first.Origin).DotProduct(first.Normal));
    }

    public static partial class IntersectionUtils
    {
        /// <summary>
        /// The point where the curve's line crosses the plane; with infinity false only within the
        /// ends of a bound curve. Null when it runs parallel to the plane or misses it.
        /// </summary>
        public static XYZ CurvePlaneIntersection(Curve curve, Plane plane, bool infinity)
        {
            // An unbound line uses its origin and direction; otherwise d is the start-to-end
            // vector, so s in [0, 1] spans the bound curve's chord.
            var unbound = curve is Line line && !line.IsBound;
            var a = unbound ? ((Line)curve).Origin : curve.GetEndPoint(0);
            var d = unbound ? ((Line)curve).Direction : curve.GetEndPoint(1) - a;
            var den = plane.Normal.DotProduct(d);
            // A direction almost square to the normal gives no single crossing.
            if (Math.Abs(den) < 1e-12) return null;
            // s solves n·(a + d·s - origin) = 0; e.g. a = (0,0,-1), d = (0,0,2) and the plane z =
            // 0 give s = 0.5, point (0,0,0).
            var s = plane.Normal.DotProduct(plane.Origin - a) / den;
            // The 1e-9 slack keeps crossings that fall exactly on an end point.
            if (!infinity && !unbound && (s < -1e-9 || s > 1 + 1e-9)) return null;
            return a + d * s;
        }

        public static List<XYZ> FindIntersectionMethod(Line line, Face face)
        {
            return line.GetIntersections(face);
        }
    }

    public static partial class ProjectionUtils
    {

        /// <summary>
        /// Foot of the perpendicular, with the line treated as infinite; this relies on Direction
        /// being unit length.
        /// </summary>
        public static XYZ GetPointProjectedWith90Deg(Line line, XYZ point) =>
            line.Origin + line.Direction * line.Direction.DotProduct(point - line.Origin);
    }

    public static partial class PointUtils
    {
        public static XYZ GetMiddlePoint(XYZ first, XYZ second) => (first + second) / 2;

        /// <summary>
        /// Sums from zero and divides by the count; null for null or empty input.
        /// </summary>
        public static XYZ GetMeanPoint(this List<XYZ> points) =>
            points == null || points.Count == 0 ? null : points.Aggregate(XYZ.Zero, (s, p) => s + p) / points.Count;

        /// <summary>
        /// Compares each axis on its own, so the tolerance is a box, not a sphere.
        /// </summary>
        public static bool IsTwoPointsEqualByDoubleComparison(this XYZ first, XYZ second, double tolerance) =>
            Math.Abs(first.X - second.X) <= tolerance && Math.Abs(first.Y - second.Y) <= tolerance && Math.Abs(first.Z - second.Z) <= tolerance;
    }

    public static partial class VectorUtils
    {
        public static XYZ GetVector(XYZ from, XYZ to) => (to - from).Normalize();
    }

    public static partial class EdgeUtils
    {
        public static List<Curve> GetEdgesAsCurves(List<Edge> edges) => edges.Select(e => e.AsCurve()).ToList();

        /// <summary>
        /// Tessellates every edge and keeps each point that is not within 1e-6 of one already kept,
        /// in first-seen order; the cost grows quadratically with the number of points.
        /// </summary>
        public static List<XYZ> GetPoints(List<Edge> edges) =>
            edges.SelectMany(e => e.Tessellate()).Aggregate(new List<XYZ>(), (l, p) => { if (!l.Any(x => x.IsAlmostEqualTo(p, 1e-6))) l.Add(p); return l; });
    }

    public static partial class AngleUtils
    {
        /// <summary>The angle from the first vector to the second, turning about the normal, in [0, 2π).</summary>
        public static double GetAngleOnPlane(XYZ first, XYZ second, XYZ normal) => first.AngleOnPlaneTo(second, normal);
    }

    public static partial class LocationUtils
    {
    }
}
