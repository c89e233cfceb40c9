/*
 * Contract for finding the family instances of a group within a space, with the same signature as
 * RvtGroup.GetGroupElementsVG.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace RalveDex.Revit.Extentions.InsertElements.Grouping
{
    public interface IGroupingManager
    {
        List<FamilyInstance> GetGroupElementsVG(Space space, string groupID);
    }
}
