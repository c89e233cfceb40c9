using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace RalveDex.Revit.Extentions.InsertElements.InsertElements.Grouping
{
    public static class RvtGroup
    {
        /// <summary>The family instances of the model group with that id that stand in the space; null for no space.</summary>
        public static List<FamilyInstance> GetGroupElementsVG(Space space, string groupID)
        {
            if (space?.Document == null) return null;
            return new FilteredElementCollector(space.Document).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(f => f.Space == space && f.GroupId.ToString() == groupID).ToList();
        }
    }
}
