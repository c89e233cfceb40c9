/*
 * Picks out family instances whose type carries the CNC Type and CNC Command values that mark a
 * dovetail, either in place or into a new list.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using RalveDex.ElementUtils;
using RalveDex.Utilities;
using RalveDex.Geometry;

namespace RalveDex.GeometryAnalyzer.Utils
{
    public static class ElementFilteringUtils
    {
        /// <summary>
        /// Removes non-matching entries from the given list in place. Null or empty input is left
        /// unchanged.
        /// </summary>
        public static void FileterOutNotDovtailMortise(List<FamilyInstance> elements)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(elements)) 
               elements.RemoveAll(x => !IsDovtailElement(x));
        }

        public static List<FamilyInstance> FileterOutNotDovtailMortise(List<Element> elements)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(elements))
            {
                // Elements that are not family instances are dropped first. The method always
                // returns a new list, which is empty for null or empty input.
                var fList = elements.FindAll(x => x is FamilyInstance).Cast<FamilyInstance>().ToList();
                fList.RemoveAll(x => !IsDovtailElement(x));
                return fList;
            }
            return new List<FamilyInstance>();
        }

        public static bool IsDovtailElement(FamilyInstance e)
        {
            try
            {
                if (e != null)
                {
                    // Both values are lower-cased before comparison, so capitalisation does not
                    // matter. A null element, or any exception while reading, gives false.
                    return ParameterUtils.GetParameterValueString(e.Symbol, "CNC Type").ToLower() == "bvx" && ParameterUtils.GetParameterValueString(e.Symbol, "CNC Command").ToLower() == "dovetail mortise";
                }
            }
            catch
            { }
            return false;
        }
    }
}
