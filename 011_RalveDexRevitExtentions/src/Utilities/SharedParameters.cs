/*
 * Builds one category set from the list and inserts a single binding of the given definition into
 * the document's parameter bindings.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static partial class SharedParameters
    {
        /// <summary>Binds the shared parameter to the categories, to their instances or to their types.</summary>
        public static void CreateSharedParameter(Document doc, Autodesk.Revit.DB.Definition definition, bool isInstance, List<Category> categories)
        {
            var categorySet = new CategorySet();
            // Null entries in the list are skipped, so only real categories reach the set.
            foreach (var category in categories.Where(c => c != null))
                categorySet.Insert(category);
            // Unlike CreateSharedParametersNew, no parameter group is passed here.
            doc.ParameterBindings.Insert(definition, isInstance ? (Binding)new InstanceBinding(categorySet) : new TypeBinding(categorySet));
        }
    }
}
