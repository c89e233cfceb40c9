/*
 * Creates a Revit reference plane in a view from two end points and a cut vector, then names it.
 */
using Autodesk.Revit.DB;

namespace RalveDex.Geometry
{
    public class ReferencePlaneUtils
    {
        public static ReferencePlane CreateReferencePlane(Document doc, View view,
            XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, string name)
        {
            try
            {
                var rp = doc.Create.NewReferencePlane(bubbleEnd, freeEnd, cutVec, view);
                rp.Name = name;
                return rp;
            }
            catch
            {
                // Any exception from creation or naming is swallowed, so callers must check for
                // null.
                return null;
            }
        }
    }
}
