/*
 * Lets hash-based collections compare Revit lines with LineUtils.AreLinesEqual, hashing each line
 * by the joined text of its two endpoints.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
 
 

namespace RalveDex.Geometry
{
    public class LineComparer : IEqualityComparer<Autodesk.Revit.DB.Line>
    {
        public bool Equals(Autodesk.Revit.DB.Line x, Autodesk.Revit.DB.Line y)
        {
            return LineUtils.AreLinesEqual(x, y);
        }

        public int GetHashCode(Autodesk.Revit.DB.Line obj)
        {
            try
            {
                return (CurveUtils.GetEndPoint(obj, 0).ToString() + CurveUtils.GetEndPoint(obj, 1).ToString()).GetHashCode();
            }
            catch { }
            // Reached only when reading either endpoint throws; the line's own hash is then used.
            return obj.GetHashCode();
        }
    }
}
