// Stand-in for the host program's API (Autodesk.Revit.DB): lines and arcs with plain maths only.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public abstract partial class GeometryObject { }

    public abstract partial class Curve : GeometryObject
    {
        public bool IsBound { get; protected set; } = true;
        public abstract XYZ GetEndPoint(int index);
        public abstract double Length { get; }
        public double ApproximateLength => Length;
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Curve CreateReversed();
        public abstract Curve CreateTransformed(Transform transform);
        public virtual void MakeUnbound() { IsBound = false; }
        public virtual Curve Clone() => (Curve)MemberwiseClone();
        public double GetEndParameter(int index) => index == 0 ? 0 : Length;
    }

    public partial class Line : Curve
    {
        readonly XYZ _start, _end;

        Line(XYZ start, XYZ end, bool bound) { _start = start; _end = end; IsBound = bound; }

        public static Line CreateBound(XYZ start, XYZ end)
        {
            // The stub rejects only lines whose ends lie within 1e-6 of each other. Revit rejects
            // any line shorter than the application's ShortCurveTolerance, which is far larger.
            if (start.IsAlmostEqualTo(end, 1e-6)) throw new Exceptions.ArgumentsInconsistentException("Curve length is too small.");
            return new Line(start, end, true);
        }

        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin + direction.Normalize(), false);

        public XYZ Origin => _start;
        public XYZ Direction => (_end - _start).Normalize();
        public override double Length => IsBound ? _start.DistanceTo(_end) : double.PositiveInfinity;

        public override XYZ GetEndPoint(int index)
        {
            if (!IsBound) throw new Exceptions.InvalidOperationException("The curve is unbound.");
            return index == 0 ? _start : _end;
        }

        public override XYZ Evaluate(double parameter, bool normalized) =>
            _start + Direction * (normalized ? parameter * _start.DistanceTo(_end) : parameter);

        public override Curve CreateReversed() => new Line(_end, _start, IsBound);
        public override Curve CreateTransformed(Transform t) => new Line(t.OfPoint(_start), t.OfPoint(_end), IsBound);

        public override IntersectionResult Project(XYZ point)
        {
            var t = (point - _start).DotProduct(Direction);
            if (IsBound) t = Math.Max(0, Math.Min(_start.DistanceTo(_end), t));
            var p = _start + Direction * t;
            return new IntersectionResult { XYZPoint = p, Distance = p.DistanceTo(point) };
        }
    }

    public partial class CurveArray : IEnumerable
    {
        readonly List<Curve> _curves = new List<Curve>();
        public int Size => _curves.Count;
        public bool IsEmpty => _curves.Count == 0;
        public Curve get_Item(int index) => _curves[index];
        public void Append(Curve curve) => _curves.Add(curve);
        public void Clear() => _curves.Clear();
        public IEnumerator GetEnumerator() => _curves.GetEnumerator();
    }

    public partial class Transform
    {
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public static Transform Identity => new Transform();
        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };
        public XYZ OfVector(XYZ v) => BasisX * v.X + BasisY * v.Y + BasisZ * v.Z;
        public XYZ OfPoint(XYZ p) => Origin + OfVector(p);
    }
}
