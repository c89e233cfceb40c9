/*
 * Helpers for points, lines, curves, planes, projections and host elements, mostly thin wrappers
 * over Revit API calls that give null instead of failing when an input or location is missing.
 * Line helpers build, move and lengthen lines. Curve helpers test whether a point lies on a curve,
 * compare curves either way round, intersect curves with faces and build a cylindrical face around
 * an arc. FindIntersectionsMethod chains GetSolids with GetIntersections to collect where a line
 * crosses every face of an element. HostObjectUtilities reads directions, origin, type, layer
 * thickness and solids from hosts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveDex.Geometry
{
    public static partial class PointUtils
    {
        /// <summary>
        /// Both points must be non-null; IsAlmostEqualTo's default tolerance applies.
        /// </summary>
        public static bool EqualsXYZ(XYZ a, XYZ b) => a != null && b != null && a.IsAlmostEqualTo(b);
        public static bool IsTwoPointsEqual(XYZ a, XYZ b) => EqualsXYZ(a, b);

        /// <summary>
        /// Sorted by descending distance; a stable sort keeps the earlier point on a tie, and an
        /// empty list gives null.
        /// </summary>
        public static XYZ GetMostDistantPoint(List<XYZ> points, XYZ from) => points.OrderByDescending(p => p.DistanceTo(from)).FirstOrDefault();
        /// <summary>
        /// Project gives the closest point on the line, so for a bound line the result stays within
        /// its ends.
        /// </summary>
        public static XYZ GetNearestPoint(Line line, XYZ point) => line?.Project(point)?.XYZPoint;
        /// <summary>
        /// The direction is normalized first, so distance alone sets how far the point moves.
        /// </summary>
        public static XYZ OffsetPoint(XYZ point, double distance, XYZ direction) => point + direction.Normalize() * distance;
    }

    public static partial class LineUtils
    {
        /// <summary>A bound line; null when the points coincide.</summary>
        public static Line NewLineBound(XYZ start, XYZ end)
        {
            // Line.CreateBound throws when the points are too close, and the catch turns any
            // exception into null.
            try { return Line.CreateBound(start, end); }
            catch { return null; }
        }

        public static Line NewLineUnbound(XYZ origin, XYZ direction) => Line.CreateUnbound(origin, direction);
        public static Line MoveLine(Line line, XYZ translation) => line?.CreateTransformed(Transform.CreateTranslation(translation)) as Line;

        /// <summary>The line grown backwards at its start and forwards at its end by the given lengths.</summary>
        public static Line LengthenLine(Line line, double atStart, double atEnd)
        {
            // d is the unit start-to-end vector; e.g. (0,0,0)-(10,0,0) with 2 and 3 gives
            // (-2,0,0)-(13,0,0). Negative lengths shorten the line, and ends that coincide give
            // null.
            XYZ start = line.GetEndPoint(0), end = line.GetEndPoint(1), d = (end - start).Normalize();
            return NewLineBound(start - d * atStart, end + d * atEnd);
        }
    }

    public static partial class LineExtensions
    {
        public static Line LengthenLine(this Line line, double atStart, double atEnd) => LineUtils.LengthenLine(line, atStart, atEnd);
    }

    public static partial class CurveUtils
    {
        public static bool IsOnCurve(Curve curve, XYZ point) => IsOnCurve(curve, point, 1e-6);
        /// <summary>
        /// The point counts as on the curve when its distance to the nearest curve point is within
        /// tolerance.
        /// </summary>
        public static bool IsOnCurve(Curve curve, XYZ point, double tolerance) => curve.Project(point).Distance <= tolerance;

        /// <summary>
        /// Ends are matched in the same or the reversed order, so a curve equals its reversal;
        /// shape between the ends is not compared.
        /// </summary>
        public static bool IsCurvesEqualAnyDirection(Curve a, Curve b, double tolerance) =>
            (a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(0), tolerance) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(1), tolerance)) ||
            (a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(1), tolerance) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(0), tolerance));

        /// <summary>Where the curve crosses the face; none when they are disjoint.</summary>
        public static List<XYZ> GetIntersections(this Curve curve, Face face)
        {
            // Face.Intersect leaves results null when nothing crosses, and the ?? then gives an
            // empty list.
            face.Intersect(curve, out IntersectionResultArray results);
            return results?.Cast<IntersectionResult>().Select(r => r.XYZPoint).ToList() ?? new List<XYZ>();
        }

        /// <summary>
        /// The cross product of the normal and the radius vector is square to both, which makes it
        /// tangent at a point on the arc.
        /// </summary>
        public static XYZ GetArcTangetVectorAtPoint(this Arc arc, XYZ point) => arc.Normal.CrossProduct(point - arc.Center).Normalize();

        /// <summary>How far the cylinder on an arc reaches each way along the arc's normal.</summary>
        const double CylinderHalfHeight = 1000;

        /// <summary>The cylindrical face through the arc over its angles, reaching CylinderHalfHeight each way
        /// along its normal: the side of the extruded sector of the arc.</summary>
        public static CylindricalFace GetCylindricalFaceOnArc(this Arc arc)
        {
            // The arc moves CylinderHalfHeight down its normal and is closed into a sector by two
            // radii through the lowered centre; extruding 2 * CylinderHalfHeight spans
            // ±CylinderHalfHeight about the arc's plane.
            var arcBelow = arc.CreateTransformed(Transform.CreateTranslation(arc.Normal * -CylinderHalfHeight));
            var sector = CurveLoop.Create(new List<Curve> { arcBelow, Line.CreateBound(arcBelow.GetEndPoint(1), arc.Center - arc.Normal * CylinderHalfHeight), Line.CreateBound(arc.Center - arc.Normal * CylinderHalfHeight, arcBelow.GetEndPoint(0)) });
            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { sector }, arc.Normal, 2 * CylinderHalfHeight);
            // The sector extrusion has one curved side; that face is taken, or null if none is
            // found.
            return solid.Faces.OfType<CylindricalFace>().FirstOrDefault();
        }
    }

    public static partial class PlaneUtils
    {
        public static Plane NewPlane(XYZ normal, XYZ origin) => Plane.CreateByNormalAndOrigin(normal, origin);
        public static Plane NewPlane(XYZ basisX, XYZ basisY, XYZ origin) => Plane.CreateByOriginAndBasis(origin, basisX, basisY);
    }

    public static partial class ProjectionUtils
    {
        /// <summary>
        /// Plane.Normal is unit length, so the dot product is the signed distance; e.g. point
        /// (1,2,5) on the plane z = 0 gives (1,2,0).
        /// </summary>
        public static XYZ PointProjectionOnPlane(this Plane plane, XYZ point) => point - plane.Normal * (point - plane.Origin).DotProduct(plane.Normal);
        public static XYZ GetPointProjected(this Face face, XYZ point) => face?.Project(point)?.XYZPoint;
        public static XYZ GetPointProjected(this Curve curve, XYZ point) => curve?.Project(point)?.XYZPoint;
    }

    public static partial class VectorUtils
    {
        /// <summary>The direction up the slope of a face with the given normal; zero on a level face.</summary>
        public static XYZ GetSlopeVector(XYZ point, XYZ faceNormal)
        {
            var n = faceNormal.Normalize();
            // Removes BasisZ's part along the normal, leaving the uphill direction; e.g. normal
            // (0,-1,1)/√2 gives (0,0.5,0.5), normalized (0,1,1)/√2.
            return (XYZ.BasisZ - n * n.DotProduct(XYZ.BasisZ)).Normalize();
        }

        /// <summary>
        /// The dot product must exceed tolerance, so a perpendicular vector gives false.
        /// </summary>
        public static bool IsVectorPointingToSide(this XYZ vector, XYZ side, double tolerance) => vector.DotProduct(side) > tolerance;
    }

    public static partial class TransformUtils
    {
        /// <summary>
        /// Rotates about an axis through center, by an angle in radians.
        /// </summary>
        public static XYZ GetPointRotated(XYZ point, XYZ center, XYZ axis, double angle) => Transform.CreateRotationAtPoint(axis, angle, center).OfPoint(point);
    }

    public static partial class IntersectionUtils
    {
        /// <summary>Where the bound line crosses the faces of the host's solids; the faces crossed are put in faces.</summary>
        public static List<XYZ> FindIntersectionsMethod(Line line, Element host, ref List<Face> faces, UIApplication uiApp)
        {
            var points = new List<XYZ>();
            // faces is created when null, and its existing entries are kept; each crossed face is
            // added once per point, so points[i] matches faces[i] only when faces starts empty.
            faces = faces ?? new List<Face>();
            // GetSolids is called with false, so zero-volume solids are searched too.
            foreach (var face in host.GetSolids(false).SelectMany(s => s.Faces.Cast<Face>()))
                foreach (var point in line.GetIntersections(face))
                {
                    points.Add(point);
                    faces.Add(face);
                }
            return points;
        }
    }

    public static partial class LocationUtils
    {
        public static XYZ GetLocationPointPoint(this Element element) => (element?.Location as LocationPoint)?.Point;
        public static Curve GetLocationCurveCurve(this Element element) => (element?.Location as LocationCurve)?.Curve;
        public static Line GetLocationCurveLine(this Element element) => GetLocationCurveCurve(element) as Line;
    }

    /// <summary>Directions of hosts: walls by their location line and orientation, floors and roofs as level slabs.</summary>
    public static partial class HostObjectUtilities
    {
        /// <summary>
        /// Walls give their Orientation; every other host is taken as level, with normal BasisZ.
        /// </summary>
        public static XYZ GetHostObjectNormal(this HostObject host) => host is Wall wall ? wall.Orientation : XYZ.BasisZ;

        public static XYZ GetHostObjectOrigin(this HostObject host)
        {
            var curve = host.GetLocationCurveCurve();
            // Without a location curve, the top centre of the bounding box is used; without a box,
            // the origin.
            if (curve != null) return curve.GetEndPoint(0);
            var box = host.get_BoundingBox(null);
            return box == null ? XYZ.Zero : new XYZ((box.Min.X + box.Max.X) / 2, (box.Min.Y + box.Max.Y) / 2, box.Max.Z);
        }

        public static XYZ GetHostObjectStartToEndDirectionFraming(this HostObject host)
        {
            var curve = host.GetLocationCurveCurve();
            // Falls back to BasisX when there is no location curve.
            return curve == null ? XYZ.BasisX : (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
        }

        public static XYZ GetHostObjectBottomToTopVector(this HostObject host) => XYZ.BasisZ;

        public static HostObjAttributes GetHostObjectType(this HostObject host) => host.Document?.GetElement(host.GetTypeId()) as HostObjAttributes;

        public static bool IsCurtainWall(this Wall wall) => wall.WallType.IsCurtainWall();
        public static bool IsCurtainWall(this HostObjAttributes hostType) => (hostType as WallType)?.Kind == WallKind.Curtain;

        /// <summary>
        /// Sums the layer widths; 0 when the type has no compound structure.
        /// </summary>
        public static double GetThicknessFromLayers(this HostObjAttributes hostType) =>
            hostType.GetCompoundStructure()?.GetLayers().Sum(l => l.Width) ?? 0;

        /// <summary>
        /// Default Options; only top-level Solid objects are kept, so solids inside a
        /// GeometryInstance are not reached.
        /// </summary>
        public static List<Solid> GetSolids(this Element element, bool onlyWithVolume) =>
            element.get_Geometry(new Options())?.OfType<Solid>().Where(s => !onlyWithVolume || s.Volume > 0).ToList() ?? new List<Solid>();

        public static List<Curve> GetEdgesAsCurves(this Element element) =>
            element.GetSolids(false).SelectMany(s => s.Edges.Cast<Edge>()).Select(e => e.AsCurve()).ToList();
    }
}
