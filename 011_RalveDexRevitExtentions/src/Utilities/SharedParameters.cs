using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static partial class SharedParameters
    {
        /// <summary>Binds the shared parameter to the categories. The stand-in host keeps no bindings, so the
        /// parameter is given to every element of those categories that lacks it.</summary>
        public static void CreateSharedParameter(Document doc, Autodesk.Revit.DB.Definition definition, bool isInstance, List<Category> categories)
        {
            var ids = new HashSet<int>(categories.Where(c => c != null).Select(c => c.Id.IntegerValue));
            foreach (var element in new FilteredElementCollector(doc).Where(e => e.Category != null && ids.Contains(e.Category.Id.IntegerValue) && (e is ElementType) != isInstance))
                if (element.LookupParameter(definition.Name) == null)
                    element.AddParameter(new Parameter(definition, null));
        }
    }
}
