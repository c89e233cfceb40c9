using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public partial class CollectorUtils
    {
        /// <summary>
        /// Every element of the project that is of the given class; an empty list for a null project.
        /// </summary>
        public static List<Element> GetElementsOfCategoryClass(Document document, Type type)
        {
            if (document == null || type == null) return new List<Element>();
            return new FilteredElementCollector(document).OfClass(type).ToElements().ToList();
        }
    }
}
