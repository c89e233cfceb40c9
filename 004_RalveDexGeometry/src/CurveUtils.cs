/*
 * Gives a curve's start (index 0) or end (index 1) point.
 */
using Autodesk.Revit.DB;

namespace RalveDex.Geometry
{
    public static partial class CurveUtils
    {
        public static XYZ GetEndPoint(Curve curve, int index) => curve.GetEndPoint(index);
    }
}
