using Autodesk.Revit.DB;
using RalveDex.Geometry;
using RalveDex.Revit.Extentions.InsertElements.InsertElements;

namespace RalveDex.Revit.Extentions.MEP.DuctAccesories
{
    /// <summary>Placing duct accessories such as fire dampers on a duct.</summary>
    public static class Utilities
    {
        public static void CorrectPosition(Document doc, FamilyInstance accessory, XYZ location)
        {
            var current = accessory.GetLocationPointPoint();
            if (current != null && !current.IsAlmostEqualTo(location))
                ElementTransformUtils.MoveElement(doc, accessory.Id, location - current);
        }

        /// <summary>Turns the accessory about the vertical through location so its hand points along the duct,
        /// then about its hand so its facing points along the duct's height vector.</summary>
        public static void RotateAccesoryByMepCurveVectors(Document doc, FamilyInstance accessory, XYZ location, MepCurveWHVectors vectors, XYZ direction)
        {
            var flat = new XYZ(direction.X, direction.Y, 0);
            if (!flat.IsZeroLength())
            {
                var angle = accessory.HandOrientation.AngleOnPlaneTo(flat.Normalize(), XYZ.BasisZ);
                if (angle > 1e-9) ElementTransformUtils.RotateElement(doc, accessory.Id, Line.CreateUnbound(location, XYZ.BasisZ), angle);
            }
            if (vectors?.HeightVector != null)
            {
                var turn = accessory.FacingOrientation.AngleOnPlaneTo(vectors.HeightVector, accessory.HandOrientation);
                if (turn > 1e-9) ElementTransformUtils.RotateElement(doc, accessory.Id, Line.CreateUnbound(location, accessory.HandOrientation), turn);
            }
        }

        /// <summary>True when the accessory, its half length either side of the point, still lies inside the curve.</summary>
        public static bool CheckIfPipeWillStillHaveSomeDistanceAfterDamperMove(Line curve, XYZ point, XYZ direction, double halfLength)
        {
            XYZ start = curve.GetEndPoint(0), end = curve.GetEndPoint(1);
            bool Inside(XYZ p) => CurveUtils.IsOnCurve(curve, p, 1e-6) && !p.IsAlmostEqualTo(start, 1e-6) && !p.IsAlmostEqualTo(end, 1e-6);
            return Inside(point + direction * halfLength) && Inside(point - direction * halfLength);
        }
    }
}
