using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace RalveDex.ElementExtentions
{
    /// <summary>Names a parameter of an element: by built-in id, by shared GUID or by name, in that order.</summary>
    public partial class ParameterInfoBase
    {
        public string Name { get; set; } = "";
        public string Value { get; set; } = "";
        public StorageType StorageType { get; set; }
        public int ParameterId { get; set; } = (int)BuiltInParameter.INVALID;
        public BuiltInParameter BuiltinParam { get; set; } = BuiltInParameter.INVALID;
        public Guid Guid { get; set; } = Guid.Empty;
        public BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.INVALID;
        public string Group { get; set; } = "";

        /// <summary>The definition of this parameter in the host's shared parameter file (by GUID when one is set, else
        /// by name), else a new one in the file's group Group, typed by the storage type; null without a shared parameter file.</summary>
        public Definition CreateSharedParameterDefinition(UIApplication uiApp, bool visible)
        {
            var file = uiApp.Application.OpenSharedParameterFile();
            if (file == null) return null;
            var found = file.Groups.SelectMany(g => g.Definitions).OfType<ExternalDefinition>().FirstOrDefault(d => Guid == Guid.Empty ? d.Name == Name : d.GUID == Guid);
            if (found != null) return found;
            var type = StorageType == StorageType.Double ? ParameterType.Number : StorageType == StorageType.Integer ? ParameterType.Integer : ParameterType.Text;
            var options = new ExternalDefinitionCreationOptions(Name, type) { Visible = visible };
            if (Guid != Guid.Empty) options.GUID = Guid;
            return (file.Groups[Group] ?? file.Groups.Create(Group)).Definitions.Create(options);
        }
    }

    public partial class ParameterInfo : ParameterInfoBase
    {
        public ParameterInfo() { }
        public ParameterInfo(string name, StorageType storageType) { Name = name; StorageType = storageType; }

        public static ParameterInfo GetMarkParameterInfo() =>
            new ParameterInfo(LabelUtils.GetLabelFor(BuiltInParameter.ALL_MODEL_MARK), StorageType.String)
            { ParameterId = (int)BuiltInParameter.ALL_MODEL_MARK, BuiltinParam = BuiltInParameter.ALL_MODEL_MARK };

        public static Parameter GetParameter(Element element, ParameterInfoBase info)
        {
            if (element == null || info == null) return null;
            if (info.BuiltinParam != BuiltInParameter.INVALID) return element.get_Parameter(info.BuiltinParam);
            if (info.Guid != Guid.Empty) return element.get_Parameter(info.Guid);
            return element.LookupParameter(info.Name);
        }

        public static string GetParameterInfoName(ParameterInfo info) =>
            info.BuiltinParam != BuiltInParameter.INVALID ? LabelUtils.GetLabelFor(info.BuiltinParam) : info.Name;

        public void ClonePi(ParameterInfo target)
        {
            target.Name = Name; target.Value = Value; target.StorageType = StorageType; target.ParameterId = ParameterId;
            target.BuiltinParam = BuiltinParam; target.Guid = Guid; target.ParameterGroup = ParameterGroup; target.Group = Group;
        }
    }

    /// <summary>An element with its host, as the tree lists show it, carrying the caller's own data.</summary>
    public partial class ElementInfoCS
    {
        public Element Element { get; set; }
        public Element HostElement { get; set; }
        public bool ReadOnly { get; set; }
        public object AdditionalData { get; set; }
        public object AdditionalElement { get; set; }

        public void Init(Element element)
        {
            Element = element;
            HostElement = (element as FamilyInstance)?.Host;
        }

        /// <summary>The element with its host; null for no element.</summary>
        public static ElementInfoCS GetHostData(Element element)
        {
            if (element == null) return null;
            var info = new ElementInfoCS();
            info.Init(element);
            return info;
        }

        public static Level GetLevelByElementInfoCS(Element element) => element.GetLevel();
    }

    public static partial class ElementParameterExtentions
    {
        public static Level GetLevel(this Element element) => element?.Document?.GetElement(element.LevelId) as Level;

        public static double GetParameterValueAsDoubleNotNullable(this Element element, BuiltInParameter parameter) =>
            element?.get_Parameter(parameter)?.AsDouble() ?? 0;

        public static LocationCurve GetLocationCurve(this Wall wall) => wall?.Location as LocationCurve;

        public static double GetFloorThickness(this Floor floor) => floor.FloorType?.GetCompoundStructure()?.GetWidth() ?? 0;

        /// <summary>Copies the values of the source's parameters in the group onto the target's parameters named
        /// with the prefix before the same name; parameters the target lacks or cannot take are passed over.</summary>
        public static void CopyParameterValues(this Element source, Element target, BuiltInParameterGroup group, string prefix)
        {
            foreach (var parameter in source.Parameters.Cast<Parameter>().Where(p => p.Definition.ParameterGroup == group && p.HasValue))
            {
                var copy = target.LookupParameter(prefix + parameter.Definition.Name);
                if (copy == null || copy.IsReadOnly || copy.StorageType != parameter.StorageType) continue;
                switch (parameter.StorageType)
                {
                    case StorageType.String: copy.Set(parameter.AsString()); break;
                    case StorageType.Double: copy.Set(parameter.AsDouble()); break;
                    case StorageType.Integer: copy.Set(parameter.AsInteger()); break;
                    case StorageType.ElementId: copy.Set(parameter.AsElementId()); break;
                }
            }
        }
    }
}
