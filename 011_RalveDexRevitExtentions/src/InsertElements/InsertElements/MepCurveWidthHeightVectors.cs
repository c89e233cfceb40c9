using System.Linq;
using Autodesk.Revit.DB;
using RalveDex.MepUtils;

namespace RalveDex.Revit.Extentions.InsertElements.InsertElements
{
    /// <summary>The width and height directions of a duct or pipe section at one of its connectors.</summary>
    public class MepCurveWHVectors
    {
        public XYZ WidthVector;
        public XYZ HeightVector;
        public Connector Connector;
    }

    public static class MepCurveWidthHeightVectors
    {
        /// <summary>From the first connector's coordinate system (X across the width, Y across the height);
        /// null for a curve without connectors.</summary>
        public static MepCurveWHVectors GetMepCurveWHVectors(MEPCurve mepCurve)
        {
            var connector = ConnectorUtils.GetConnectors(mepCurve).FirstOrDefault();
            if (connector == null) return null;
            return new MepCurveWHVectors { WidthVector = connector.CoordinateSystem.BasisX, HeightVector = connector.CoordinateSystem.BasisY, Connector = connector };
        }

        static XYZ Positive(XYZ v) => v.Z < -1e-9 || (System.Math.Abs(v.Z) < 1e-9 && (v.X < -1e-9 || (System.Math.Abs(v.X) < 1e-9 && v.Y < 0))) ? v.Negate() : v;

        /// <summary>The same vectors turned to point up, else along +X, else along +Y.</summary>
        public static MepCurveWHVectors GetMepCurveWHVectorsByPositiveDirection(MEPCurve mepCurve)
        {
            var vectors = GetMepCurveWHVectors(mepCurve);
            if (vectors != null)
            {
                vectors.WidthVector = Positive(vectors.WidthVector);
                vectors.HeightVector = Positive(vectors.HeightVector);
            }
            return vectors;
        }
    }
}
