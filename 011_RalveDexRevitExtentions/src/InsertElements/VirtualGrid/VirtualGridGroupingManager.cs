/*
 * Fits virtual-grid grouping to the grouping-manager interface by handing element lookup to
 * RvtGroup.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace RalveDex.Revit.Extentions.InsertElements.VirtualGrid
{
    public class VirtualGridGroupingManager: Grouping.IGroupingManager
    {
        public List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            // The space and group ID pass through unchanged, and the list RvtGroup returns is
            // returned as is.
            return InsertElements.Grouping.RvtGroup.GetGroupElementsVG(space, groupID);
        }
    }
}
