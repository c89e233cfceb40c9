using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static partial class SharedParameters
    {
        /// <summary>A shared parameter to create: its type, group, the categories it is bound to and how.</summary>
        public partial class Definition
        {
            public string Name;
            public ParameterType ParameterType;
            public CategorySet Categories;
            public BuiltInParameterGroup Group;
            public bool IsInstance;
            public bool IsHidden;

            public Definition(string name, ParameterType parameterType, CategorySet categories, BuiltInParameterGroup group, bool isInstance, bool isHidden)
            {
                Name = name; ParameterType = parameterType; Categories = categories; Group = group; IsInstance = isInstance; IsHidden = isHidden;
            }
        }

        /// <summary>
        /// Creates each definition as a shared parameter (new GUID, in the group named) and binds it
        /// to the elements of its categories. The options (file handling and messages of the
        /// shared parameter file) are not read: the definitions are bound directly.
        /// </summary>
        public static void CreateSharedParametersNew(Document document, string fileName, string groupName, Dictionary<string, Definition> definitions, params bool[] options)
        {
            if (!document.IsModifiable) throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException();
            foreach (var d in definitions.Values)
            {
                var external = new ExternalDefinition(d.Name, Guid.NewGuid(), d.ParameterType) { ParameterGroup = d.Group };
                var categories = d.Categories.Cast<Category>().Select(c => c.Id).ToList();
                foreach (var element in new FilteredElementCollector(document).ToElements().Where(e => e.Category != null && categories.Contains(e.Category.Id)))
                    element.AddParameter(new Parameter(external, null));
            }
        }
    }
}
