// Stand-in for the host program's API (Autodesk.Revit.DB): plain vector maths, no geometry kernel.
using System;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public partial class XYZ
    {
        public XYZ() : this(0, 0, 0) { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }

        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);

        /// <summary>
        /// Any index other than 0 or 1 gives Z in this stub, while the host's XYZ accepts only 0, 1
        /// and 2.
        /// </summary>
        public double this[int index] => index == 0 ? X : index == 1 ? Y : Z;

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator *(double d, XYZ a) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);

        public XYZ Add(XYZ other) => this + other;
        public XYZ Subtract(XYZ other) => this - other;
        public XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);
        public XYZ Divide(double d) => new XYZ(X / d, Y / d, Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() { var l = GetLength(); return l < 1e-12 ? Zero : Divide(l); }
        public double DistanceTo(XYZ o) => (this - o).GetLength();
        public bool IsZeroLength() => GetLength() < 1e-9;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-9;
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tolerance) => DistanceTo(o) <= tolerance;

        public double AngleTo(XYZ o)
        {
            var cos = DotProduct(o) / (GetLength() * o.GetLength());
            return Math.Acos(Math.Max(-1, Math.Min(1, cos)));
        }

        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var angle = Math.Atan2(normal.Normalize().DotProduct(CrossProduct(right)), DotProduct(right));
            return angle < 0 ? angle + 2 * Math.PI : angle;
        }

        public override string ToString() =>
            string.Format(CultureInfo.InvariantCulture, "({0:F9}, {1:F9}, {2:F9})", X, Y, Z);
    }
}
