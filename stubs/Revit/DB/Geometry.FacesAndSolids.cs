// Stand-in for the host program's API (Autodesk.Revit.DB): planes, arcs, faces, edges and solids as plain
// records with real vector maths. No geometry kernel: solids are the faces they are built from, and a
// curve meets a face only where it crosses it inside its loops (cylindrical faces: Geometry.PlanesAndProjections.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class GeometryObject
    {
        /// <summary>Stand-in only: the elements that made this object (the host records them itself).</summary>
        public List<ElementId> GeneratingElementIds { get; } = new List<ElementId>();
    }

    public partial class Arc : Curve
    {
        public XYZ Center { get; private set; }
        public double Radius { get; private set; }
        public XYZ XDirection { get; private set; }
        public XYZ YDirection { get; private set; }
        public XYZ Normal => XDirection.CrossProduct(YDirection);
        double _start, _end;

        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) =>
            new Arc { Center = center, Radius = radius, _start = startAngle, _end = endAngle, XDirection = xAxis.Normalize(), YDirection = yAxis.Normalize() };

        XYZ At(double a) => Center + XDirection * (Radius * Math.Cos(a)) + YDirection * (Radius * Math.Sin(a));
        public override double Length => Radius * (_end - _start);
        public override XYZ GetEndPoint(int index) => At(index == 0 ? _start : _end);
        public override XYZ Evaluate(double parameter, bool normalized) => At(normalized ? _start + parameter * (_end - _start) : _start + parameter / Radius);
        internal Arc Offset(double distance) => Create(Center, Radius + distance, _start, _end, XDirection, YDirection);
        public override Curve CreateReversed() => Create(Center, Radius, -_end, -_start, XDirection, YDirection.Negate());
        public override Curve CreateTransformed(Transform t) => Create(t.OfPoint(Center), Radius, _start, _end, t.OfVector(XDirection), t.OfVector(YDirection));
    }

    public partial class Edge : GeometryObject
    {
        readonly Curve _curve;
        /// <summary>Stand-in only: an edge along the given curve.</summary>
        public Edge(Curve curve) { _curve = curve; }
        public Curve AsCurve() => _curve;
        /// <summary>
        /// Curves other than lines always give 17 evenly spaced points here, where Revit
        /// tessellates to its own tolerance.
        /// </summary>
        public IList<XYZ> Tessellate() => _curve is Line ? new[] { _curve.GetEndPoint(0), _curve.GetEndPoint(1) }
            : Enumerable.Range(0, 17).Select(i => _curve.Evaluate(i / 16.0, true)).ToArray();
    }

    public partial class EdgeArray : IEnumerable
    {
        readonly List<Edge> _edges = new List<Edge>();
        public int Size => _edges.Count;
        public Edge get_Item(int index) => _edges[index];
        public void Append(Edge edge) => _edges.Add(edge);
        public IEnumerator GetEnumerator() => _edges.GetEnumerator();
    }

    public partial class EdgeArrayArray : IEnumerable
    {
        readonly List<EdgeArray> _loops = new List<EdgeArray>();
        public int Size => _loops.Count;
        public EdgeArray get_Item(int index) => _loops[index];
        public void Append(EdgeArray loop) => _loops.Add(loop);
        public IEnumerator GetEnumerator() => _loops.GetEnumerator();
    }

    public enum SetComparisonResult { LeftEmpty = 1, RightEmpty = 2, BothEmpty = 4, Subset = 8, Superset = 16, Overlap = 32, Disjoint = 64, Equal = 128 }

    public partial class IntersectionResultArray : IEnumerable
    {
        internal readonly List<IntersectionResult> Items = new List<IntersectionResult>();
        public int Size => Items.Count;
        public IntersectionResult get_Item(int index) => Items[index];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public abstract partial class Face : GeometryObject
    {
        /// <summary>Stand-in only: a face bounded by the given loops of curves (the first one outer).</summary>
        protected Face(IEnumerable<IEnumerable<Curve>> loops)
        {
            foreach (var loop in loops)
            {
                var edges = new EdgeArray();
                foreach (var c in loop) edges.Append(new Edge(c));
                EdgeLoops.Append(edges);
            }
        }

        public EdgeArrayArray EdgeLoops { get; } = new EdgeArrayArray();

        public SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            // At most one point comes back here, with no UV or curve parameter set, and curved
            // faces meet only lines. Revit lists every crossing.
            var p = CrossingPoint(curve);
            if (p == null) return SetComparisonResult.Disjoint;
            results = new IntersectionResultArray();
            results.Items.Add(new IntersectionResult { XYZPoint = p });
            return SetComparisonResult.Overlap;
        }

        internal virtual XYZ CrossingPoint(Curve curve) => null;
        internal abstract Face Transformed(Transform t);
        internal IEnumerable<IEnumerable<Curve>> Loops(Transform t) =>
            EdgeLoops.Cast<EdgeArray>().Select(l => l.Cast<Edge>().Select(e => e.AsCurve().CreateTransformed(t)).ToList()).ToList();
    }

    public partial class PlanarFace : Face
    {
        public PlanarFace(XYZ normal, IEnumerable<IEnumerable<Curve>> loops) : base(loops)
        {
            FaceNormal = normal.Normalize();
            Origin = ((EdgeArray)EdgeLoops.get_Item(0)).get_Item(0).AsCurve().GetEndPoint(0);
            XVector = (((EdgeArray)EdgeLoops.get_Item(0)).get_Item(0).AsCurve().Evaluate(0.5, true) - Origin).Normalize();
            YVector = FaceNormal.CrossProduct(XVector);
        }

        public XYZ FaceNormal { get; }
        public XYZ Origin { get; }
        public XYZ XVector { get; }
        public XYZ YVector { get; }

        internal override Face Transformed(Transform t) => new PlanarFace(t.OfVector(FaceNormal), Loops(t));

        internal override XYZ CrossingPoint(Curve curve)
        {
            var a = curve.GetEndPoint(0);
            var d = curve.GetEndPoint(1) - a;
            var den = FaceNormal.DotProduct(d);
            if (Math.Abs(den) < 1e-12) return null;
            var s = FaceNormal.DotProduct(Origin - a) / den;
            if (s < -1e-9 || s > 1 + 1e-9) return null;
            var p = a + d * s;
            // even-odd rule over every loop in the face's own 2D frame
            bool inside = false;
            double u = (p - Origin).DotProduct(XVector), v = (p - Origin).DotProduct(YVector);
            foreach (EdgeArray loop in EdgeLoops)
                foreach (Edge e in loop)
                {
                    var pts = e.Tessellate();
                    for (int i = 0; i + 1 < pts.Count; i++)
                    {
                        double u1 = (pts[i] - Origin).DotProduct(XVector), v1 = (pts[i] - Origin).DotProduct(YVector);
                        double u2 = (pts[i + 1] - Origin).DotProduct(XVector), v2 = (pts[i + 1] - Origin).DotProduct(YVector);
                        if ((v1 > v) != (v2 > v) && u < u1 + (v - v1) * (u2 - u1) / (v2 - v1)) inside = !inside;
                    }
                }
            return inside ? p : null;
        }
    }

    public partial class CylindricalFace : Face
    {
        readonly XYZ _radius;
        public CylindricalFace(XYZ origin, XYZ axis, XYZ radius, IEnumerable<IEnumerable<Curve>> loops) : base(loops)
        {
            Origin = origin; Axis = axis.Normalize(); _radius = radius;
        }

        public XYZ Origin { get; set; }
        public XYZ Axis { get; set; }
        public XYZ get_Radius(int index) => index == 0 ? _radius : Axis.CrossProduct(_radius);
        internal override Face Transformed(Transform t) => new CylindricalFace(t.OfPoint(Origin), t.OfVector(Axis), t.OfVector(_radius), Loops(t));
    }

    public partial class FaceArray : IEnumerable
    {
        readonly List<Face> _faces = new List<Face>();
        public int Size => _faces.Count;
        public Face get_Item(int index) => _faces[index];
        public void Append(Face face) => _faces.Add(face);
        public IEnumerator GetEnumerator() => _faces.GetEnumerator();
    }

    public partial class Solid : GeometryObject
    {
        /// <summary>Stand-in only: a solid bounded by the given faces.</summary>
        public Solid(IEnumerable<Face> faces) { foreach (var f in faces) Faces.Append(f); }
        public FaceArray Faces { get; } = new FaceArray();
    }

    public static partial class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform transform) =>
            new Solid(solid.Faces.Cast<Face>().Select(f =>
            {
                var n = f.Transformed(transform);
                n.GeneratingElementIds.AddRange(f.GeneratingElementIds);
                return n;
            }));
    }

    public partial class Options { }

    public partial class GeometryElement : IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> _items;
        public GeometryElement(IEnumerable<GeometryObject> items) { _items = items.ToList(); }
        public IEnumerator<GeometryObject> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class Element
    {
        /// <summary>Stand-in only: the element's geometry as the host would give it.</summary>
        public GeometryElement Geometry { get; set; }
        public GeometryElement get_Geometry(Options options) => Geometry;

        public ICollection<ElementId> GetGeneratingElementIds(GeometryObject geometryObject) =>
            geometryObject.GeneratingElementIds.Count > 0 ? geometryObject.GeneratingElementIds.ToList() : new List<ElementId> { Id };
    }

    public static partial class JoinGeometryUtils
    {
        /// <summary>
        /// Any pair is recorded here, again on each repeat, with no transaction needed. Revit
        /// throws for elements that are already joined or cannot be joined.
        /// </summary>
        public static void JoinGeometry(Document document, Element first, Element second) => document.Joins.Add(Tuple.Create(first.Id, second.Id));

        public static ICollection<ElementId> GetJoinedElements(Document document, Element element) =>
            document.Joins.Where(j => j.Item1 == element.Id || j.Item2 == element.Id).Select(j => j.Item1 == element.Id ? j.Item2 : j.Item1).ToList();
    }

    public partial class Document
    {
        internal readonly List<Tuple<ElementId, ElementId>> Joins = new List<Tuple<ElementId, ElementId>>();
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        public double ShortCurveTolerance => 0.0025602645572916664;
    }
}
