/*
 * Thin extension wrappers over curve, vector and plane operations that forward to LineUtils,
 * VectorUtils and ProjectionUtils helpers or to Revit API calls.
 */
using Autodesk.Revit.DB;

namespace RalveDex.Geometry.Extensions
{
    public static partial class CurveExtensions
    {
        public static XYZ Direction(Curve curve) => LineUtils.DirectionOf(curve);

        public static XYZ MiddlePoint(this Line line) => line.Evaluate(0.5, true);
    }

    public static partial class VectorExtentions
    {
        public static XYZ GetVector(XYZ from, XYZ to) => VectorUtils.GetVector(from, to);

        /// <summary>
        /// True only for a positive component along the plane's normal, so a vector lying in the
        /// plane gives false.
        /// </summary>
        public static bool IsVectorPointingToPlaneDirection(this XYZ vector, Plane plane) => vector.DotProduct(plane.Normal) > 0;

        public static double GetAngleOnPlane(this XYZ vector, XYZ other, Plane plane) => vector.AngleOnPlaneTo(other, plane.Normal);

        public static double GetAngleOnPlane(this XYZ vector, XYZ other, XYZ normal) => vector.AngleOnPlaneTo(other, normal);
    }

    public static partial class PlaneExtensions
    {
        /// <summary>
        /// Each endpoint is projected on its own; Line.CreateBound throws if both land on one
        /// point, as for a line along the normal.
        /// </summary>
        public static Line Project(this Plane plane, Line line) =>
            Line.CreateBound(ProjectionUtils.PointProjectionOnPlane(plane, line.GetEndPoint(0)), ProjectionUtils.PointProjectionOnPlane(plane, line.GetEndPoint(1)));

        public static double DistanceTo(this XYZ point, Plane plane) => point.DistanceTo(ProjectionUtils.PointProjectionOnPlane(plane, point));
    }
}
