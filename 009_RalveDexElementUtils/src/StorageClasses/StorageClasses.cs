/*
 * Plain classes with parameterless constructors and settable properties, so XML serialization can
 * write and read points and line ends. The constructors copy from host geometry and the Get
 * methods rebuild it. A null point stays at (0,0,0). An unbound or null curve leaves Start and End
 * null, and GetGeometryLine then gives null.
 */
using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils.StorageClasses
{
    /// <summary>A point that XML serialization can keep.</summary>
    public partial class XYZPoint
    {
        public XYZPoint() { }
        public XYZPoint(XYZ point) { if (point != null) { X = point.X; Y = point.Y; Z = point.Z; } }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public XYZ GetXYZ() => new XYZ(X, Y, Z);
    }

    /// <summary>The end points of a line, kept for XML serialization.</summary>
    public partial class LinePoints
    {
        public LinePoints() { }
        public LinePoints(Curve curve) { if (curve != null && curve.IsBound) { Start = new XYZPoint(curve.GetEndPoint(0)); End = new XYZPoint(curve.GetEndPoint(1)); } }
        public XYZPoint Start { get; set; }
        public XYZPoint End { get; set; }
        public Line GetGeometryLine() => Start == null || End == null ? null : RalveDex.Geometry.LineUtils.NewLineBound(Start.GetXYZ(), End.GetXYZ());
    }
}
