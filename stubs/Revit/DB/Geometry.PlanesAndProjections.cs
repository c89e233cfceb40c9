// Stand-in for the host program's API (Autodesk.Revit.DB): planes, outlines, and what part 011 reads of the faces
// and solids of Geometry.FacesAndSolids.cs: normals, projections, line/cylinder crossings, volume, centroid and edges of a
// solid, and extrusions. Plain vector maths only; elements carry the geometry a caller gives them (Element.Geometry).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
    }

    public partial class IntersectionResult
    {
        public XYZ XYZPoint { get; set; }
        public double Distance { get; set; }
        public double Parameter { get; set; }
        public UV UVPoint { get; set; }
    }

    public partial class Plane : GeometryObject
    {
        public XYZ Origin { get; private set; }
        public XYZ Normal { get; private set; }
        public XYZ XVec { get; private set; }
        public XYZ YVec { get; private set; }

        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            var x = Math.Abs(n.Z) < 0.9 ? XYZ.BasisZ.CrossProduct(n).Normalize() : XYZ.BasisX.CrossProduct(n).Normalize();
            return new Plane { Origin = origin, Normal = n, XVec = x, YVec = n.CrossProduct(x) };
        }

        public static Plane CreateByThreePoints(XYZ a, XYZ b, XYZ c)
        {
            var n = (b - a).CrossProduct(c - a);
            if (n.IsZeroLength()) throw new Exceptions.ArgumentException("The points are collinear.");
            return CreateByNormalAndOrigin(n, a);
        }

        /// <summary>
        /// The basis vectors are normalized here and never checked. Revit throws unless they are
        /// unit length and perpendicular.
        /// </summary>
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) =>
            new Plane { Origin = origin, XVec = basisX.Normalize(), YVec = basisY.Normalize(), Normal = basisX.CrossProduct(basisY).Normalize() };

        public void Project(XYZ point, out UV uv, out double distance)
        {
            var d = point - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
    }

    public partial class Reference { public ElementId ElementId { get; set; } = ElementId.InvalidElementId; }

    /// <summary>The host's faces as the stand-in gives them: planar and cylindrical faces bounded by their loops.</summary>
    public abstract partial class Face : GeometryObject
    {
        public Reference Reference { get; set; } = new Reference();
        public abstract XYZ ComputeNormal(UV point);
        /// <summary>The nearest point of the face; null when the point's foot lies outside the face.</summary>
        public abstract IntersectionResult Project(XYZ point);
    }

    public partial class PlanarFace : Face
    {
        public override XYZ ComputeNormal(UV point) => FaceNormal;

        public override IntersectionResult Project(XYZ point)
        {
            var d = (point - Origin).DotProduct(FaceNormal);
            var p = point - FaceNormal * d;
            if (CrossingPoint(Line.CreateBound(p + FaceNormal, p - FaceNormal)) == null) return null;
            return new IntersectionResult { XYZPoint = p, Distance = Math.Abs(d), UVPoint = new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector)) };
        }

        /// <summary>The face's area (outer loop less the inner ones, edges tessellated) and its area centroid.</summary>
        internal double AreaCentroid(out XYZ centroid)
        {
            double total = 0;
            var sum = XYZ.Zero;
            var outer = true;
            foreach (EdgeArray loop in EdgeLoops)
            {
                var pts = loop.Cast<Edge>().SelectMany(e => e.Tessellate().Skip(1)).Select(p => new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector))).ToList();
                double a = 0, cu = 0, cv = 0;
                for (var i = 0; i < pts.Count; i++)
                {
                    UV p1 = pts[i], p2 = pts[(i + 1) % pts.Count];
                    var cross = p1.U * p2.V - p2.U * p1.V;
                    a += cross; cu += (p1.U + p2.U) * cross; cv += (p1.V + p2.V) * cross;
                }
                if (Math.Abs(a) < 1e-12) continue;
                var area = Math.Abs(a / 2) * (outer ? 1 : -1);
                total += area;
                sum += (Origin + XVector * (cu / (3 * a)) + YVector * (cv / (3 * a))) * area;
                outer = false;
            }
            centroid = total == 0 ? Origin : sum / total;
            return total;
        }
    }

    public partial class CylindricalFace : Face
    {
        XYZ RadialAt(double u) => (get_Radius(0) * Math.Cos(u) + get_Radius(1) * Math.Sin(u)).Normalize();
        public override XYZ ComputeNormal(UV point) => RadialAt(point.U);

        public override IntersectionResult Project(XYZ point)
        {
            var w = point - Origin;
            var foot = Origin + Axis * w.DotProduct(Axis);
            var radial = point - foot;
            if (radial.IsZeroLength()) return null;
            var r = _radius.GetLength();
            var p = CrossingPoint(Line.CreateBound(foot, foot + radial.Normalize() * (2 * r)));
            if (p == null) return null;
            var u = Math.Atan2(radial.DotProduct(get_Radius(1)), radial.DotProduct(get_Radius(0)));
            return new IntersectionResult { XYZPoint = p, Distance = p.DistanceTo(point), UVPoint = new UV(u, w.DotProduct(Axis)) };
        }

        /// <summary>Where a line crosses the cylinder between the loops' heights and within the span of one of their arcs.</summary>
        internal override XYZ CrossingPoint(Curve curve)
        {
            if (!(curve is Line)) return null;
            XYZ a = curve.GetEndPoint(0), d = curve.GetEndPoint(1) - a, w = a - Origin;
            XYZ wr = w - Axis * w.DotProduct(Axis), dr = d - Axis * d.DotProduct(Axis);
            double qa = dr.DotProduct(dr), qb = 2 * wr.DotProduct(dr), qc = wr.DotProduct(wr) - _radius.DotProduct(_radius);
            var disc = qb * qb - 4 * qa * qc;
            if (qa < 1e-12 || disc < 0) return null;
            var heights = EdgeLoops.Cast<EdgeArray>().SelectMany(l => l.Cast<Edge>()).SelectMany(e => e.Tessellate()).Select(p => (p - Origin).DotProduct(Axis)).ToList();
            var arcs = EdgeLoops.Cast<EdgeArray>().SelectMany(l => l.Cast<Edge>()).Select(e => e.AsCurve()).OfType<Arc>().ToList();
            foreach (var s in new[] { (-qb - Math.Sqrt(disc)) / (2 * qa), (-qb + Math.Sqrt(disc)) / (2 * qa) })
            {
                if (s < -1e-9 || s > 1 + 1e-9) continue;
                var p = a + d * s;
                var h = (p - Origin).DotProduct(Axis);
                if (h >= heights.Min() - 1e-9 && h <= heights.Max() + 1e-9 && arcs.Any(arc => arc.Spans(p))) return p;
            }
            return null;
        }
    }

    public partial class Arc
    {
        /// <summary>Whether the point's direction from the centre lies within the arc's angles.</summary>
        internal bool Spans(XYZ point)
        {
            var v = point - Center;
            var angle = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection));
            while (angle < _start - 1e-9) angle += 2 * Math.PI;
            while (angle > _start + 2 * Math.PI) angle -= 2 * Math.PI;
            return angle <= _end + 1e-9;
        }
    }

    public partial class Solid : GeometryObject
    {
        /// <summary>The solid's volume, summed over the pyramids its planar faces make with the origin (curved faces are not counted).</summary>
        public double Volume => Pyramids().Sum(p => p.Item1);

        public XYZ ComputeCentroid()
        {
            var pyramids = Pyramids();
            var volume = pyramids.Sum(p => p.Item1);
            return pyramids.Aggregate(XYZ.Zero, (sum, p) => sum + p.Item2 * (0.75 * p.Item1 / volume));
        }

        /// <summary>
        /// Only planar faces count here, so the volume and centroid of a solid with cylindrical
        /// sides come out wrong. Revit computes both exactly.
        /// </summary>
        List<Tuple<double, XYZ>> Pyramids() => Faces.OfType<PlanarFace>().Select(f =>
        {
            var area = f.AreaCentroid(out var centroid);
            return Tuple.Create(area * f.FaceNormal.DotProduct(centroid) / 3, centroid);
        }).ToList();

        /// <summary>The edges of the faces' loops, each shared edge once.</summary>
        public EdgeArray Edges
        {
            get
            {
                var edges = new EdgeArray();
                var seen = new List<Curve>();
                foreach (var curve in Faces.Cast<Face>().SelectMany(f => f.EdgeLoops.Cast<EdgeArray>()).SelectMany(l => l.Cast<Edge>()).Select(e => e.AsCurve()))
                    if (!seen.Any(c => c.Evaluate(0.5, true).IsAlmostEqualTo(curve.Evaluate(0.5, true)) && SameEnds(c, curve)))
                    {
                        seen.Add(curve);
                        edges.Append(new Edge(curve));
                    }
                return edges;
            }
        }

        static bool SameEnds(Curve a, Curve b) =>
            (a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(0)) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(1))) ||
            (a.GetEndPoint(0).IsAlmostEqualTo(b.GetEndPoint(1)) && a.GetEndPoint(1).IsAlmostEqualTo(b.GetEndPoint(0)));
    }

    public partial class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> _curves = new List<Curve>();
        public static CurveLoop Create(IList<Curve> curves)
        {
            var loop = new CurveLoop();
            loop._curves.AddRange(curves);
            return loop;
        }
        public IEnumerator<Curve> GetEnumerator() => _curves.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static partial class GeometryCreationUtilities
    {
        /// <summary>The solid swept by the loops along the direction: bottom and top faces, and a planar or cylindrical
        /// side face for each line or arc of the loops, with outward normals.</summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist)
        {
            var dir = extrusionDir.Normalize();
            var up = Transform.CreateTranslation(dir * extrusionDist);
            var loops = profileLoops.Select(l => l.ToList()).ToList();
            // a loop running clockwise about the direction has its sides' outward normals on its left
            var pts = loops[0].SelectMany(c => new Edge(c).Tessellate().Skip(1)).ToList();
            var turn = pts.Select((p, i) => p.CrossProduct(pts[(i + 1) % pts.Count])).Aggregate(XYZ.Zero, (a, b) => a + b).DotProduct(dir) < 0 ? -1 : 1;
            var faces = new List<Face> { new PlanarFace(dir.Negate(), loops), new PlanarFace(dir, loops.Select(l => l.Select(c => c.CreateTransformed(up)).ToList())) };
            foreach (var c in loops.SelectMany(l => l))
            {
                var top = c.CreateTransformed(up);
                var side = new[] { new List<Curve> { c, Line.CreateBound(c.GetEndPoint(1), top.GetEndPoint(1)), top.CreateReversed(), Line.CreateBound(top.GetEndPoint(0), c.GetEndPoint(0)) } };
                if (c is Arc arc) faces.Add(new CylindricalFace(arc.Center, arc.Normal, arc.XDirection * arc.Radius, side));
                else faces.Add(new PlanarFace((c.GetEndPoint(1) - c.GetEndPoint(0)).CrossProduct(dir) * turn, side));
            }
            return new Solid(faces);
        }
    }

    public partial class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    public abstract partial class Curve
    {
        /// <summary>The nearest point of the curve, found by sampling (lines compute it).</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            // The nearest point comes from 201 samples here and Parameter stays 0, where Revit
            // projects exactly and gives the curve parameter.
            XYZ best = null;
            for (var i = 0; i <= 200; i++)
            {
                var p = Evaluate(i / 200.0, true);
                if (best == null || p.DistanceTo(point) < best.DistanceTo(point)) best = p;
            }
            return new IntersectionResult { XYZPoint = best, Distance = best.DistanceTo(point) };
        }

        /// <summary>The curve moved sideways by the distance, on the side given by its direction crossed with the reference.</summary>
        public Curve CreateOffset(double offsetDist, XYZ referenceVector)
        {
            // Arcs ignore the reference vector here and always widen their radius by the distance.
            // Revit takes the side from that vector.
            if (this is Arc arc) return arc.Offset(offsetDist);
            var side = (GetEndPoint(1) - GetEndPoint(0)).Normalize().CrossProduct(referenceVector).Normalize();
            return CreateTransformed(Transform.CreateTranslation(side * offsetDist));
        }
    }

    public partial class BoundingBoxXYZ
    {
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
    }

    public partial class Outline
    {
        public Outline(XYZ minimumPoint, XYZ maximumPoint) { MinimumPoint = minimumPoint; MaximumPoint = maximumPoint; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool Contains(XYZ p, double tolerance) =>
            p.X >= MinimumPoint.X - tolerance && p.Y >= MinimumPoint.Y - tolerance && p.Z >= MinimumPoint.Z - tolerance &&
            p.X <= MaximumPoint.X + tolerance && p.Y <= MaximumPoint.Y + tolerance && p.Z <= MaximumPoint.Z + tolerance;
    }
}
