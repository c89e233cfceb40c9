/*
 * Creates a reference plane between two points with its cut vector set to the global Z axis and no
 * view. Any exception is swallowed, so a failure, such as a call made outside an open transaction,
 * gives the caller null.
 */
using Tallenex.Mui;
using System;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.InsertElements.VirtualGrid
{
    public static class ReferencePlaneUtilities
    {
        public static ReferencePlane CreateReferencePlane(Document doc, XYZ start, XYZ end)
        {
            ReferencePlane refPlane = null;
            try
            {
                refPlane = doc.Create.NewReferencePlane(start, end, XYZ.BasisZ, null);
                if (refPlane != null) return refPlane;

            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
