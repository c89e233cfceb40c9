// Stand-in for the host program's API (Autodesk.Revit.DB): planes, faces, arcs, outlines and the geometry
// records part 011 reads. Plain vector maths only; there is no geometry kernel, so elements carry no faces
// or solids unless a caller gives them some.
using System;
using System.Collections.Generic;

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

    /// <summary>A face is a plane patch in the stand-in: only planar faces are given by it.</summary>
    public abstract partial class Face : GeometryObject
    {
        protected Face() { }
        public Reference Reference { get; set; } = new Reference();
        public abstract XYZ ComputeNormal(UV point);
        public abstract IntersectionResult Project(XYZ point);
        public virtual XYZ Evaluate(UV point) => XYZ.Zero;
        public virtual double Area => 0;
    }

    public partial class PlanarFace : Face
    {
        public PlanarFace(XYZ origin, XYZ normal) { Origin = origin; FaceNormal = normal.Normalize(); var p = Plane.CreateByNormalAndOrigin(normal, origin); XVector = p.XVec; YVector = p.YVec; }
        public XYZ Normal => FaceNormal;
        public override XYZ ComputeNormal(UV point) => FaceNormal;
        public override XYZ Evaluate(UV point) => Origin + XVector * point.U + YVector * point.V;
        public override IntersectionResult Project(XYZ point)
        {
            var d = (point - Origin).DotProduct(FaceNormal);
            var p = point - FaceNormal * d;
            return new IntersectionResult { XYZPoint = p, Distance = Math.Abs(d), UVPoint = new UV((p - Origin).DotProduct(XVector), (p - Origin).DotProduct(YVector)) };
        }
    }

    public partial class CylindricalFace : Face
    {
        public CylindricalFace() { }
        public override XYZ ComputeNormal(UV point) => XYZ.Zero;
        public override IntersectionResult Project(XYZ point) => null;
    }

    public partial class RuledFace : Face
    {
        internal override Face Transformed(Transform t) => new RuledFace();
        public override XYZ ComputeNormal(UV point) => XYZ.Zero;
        public override IntersectionResult Project(XYZ point) => null;
    }

    public partial class Solid : GeometryObject
    {
        public Solid() { }
        public List<Face> FaceList { get; } = new List<Face>();
        public List<Edge> EdgeList { get; } = new List<Edge>();
        public double Volume { get; set; }
        public XYZ Centroid { get; set; } = XYZ.Zero;
        public XYZ ComputeCentroid() => Centroid;
    }

    public partial class Options
    {
        public bool ComputeReferences { get; set; }
        public ViewDetailLevel DetailLevel { get; set; }
    }

    public enum ViewDetailLevel { Undefined = 0, Coarse = 1, Medium = 2, Fine = 3 }

    public abstract partial class Curve
    {
        /// <summary>The nearest point of the curve, found by sampling for curves that are not lines.</summary>
        public virtual IntersectionResult Project(XYZ point)
        {
            if (this is Line line)
            {
                var p = line.Project(point);
                return new IntersectionResult { XYZPoint = p, Distance = p.DistanceTo(point) };
            }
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
