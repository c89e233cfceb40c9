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
        /// Creates each definition in the group groupName of the shared parameter file fileName (in the
        /// application data folder; made when missing), or takes the one there, and binds it to its categories
        /// in its parameter group. With the first option set, the host's shared parameter file is set back to
        /// the one it had before.
        /// </summary>
        public static void CreateSharedParametersNew(Document document, string fileName, string groupName, Dictionary<string, Definition> definitions, params bool[] options)
        {
            var application = document.Application;
            var previousFile = application.SharedParametersFilename;
            application.SharedParametersFilename = RalveDex.Utilities.AppDomainUtils.ApplicationData.GetFileName(fileName, RalveDex.Utilities.AppDomainUtils.ApplicationData.FileExistsAction.Create);
            try
            {
                var groups = application.OpenSharedParameterFile().Groups;
                var group = groups[groupName] ?? groups.Create(groupName);
                foreach (var d in definitions.Values)
                {
                    var external = group.Definitions[d.Name] ?? group.Definitions.Create(new ExternalDefinitionCreationOptions(d.Name, d.ParameterType) { Visible = !d.IsHidden });
                    Binding binding = d.IsInstance ? (Binding)new InstanceBinding(d.Categories) : new TypeBinding(d.Categories);
                    document.ParameterBindings.Insert(external, binding, d.Group);
                }
            }
            finally
            {
                if (options.Length > 0 && options[0]) application.SharedParametersFilename = previousFile;
            }
        }
    }
}
