// Stand-in for the host program's API (Autodesk.Revit.DB): renaming and deleting a family's types
// and parameters, formulas, shared parameters from a shared parameter file, subcategories, duct
// connectors placed on a picked face, and the structural section shapes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FamilyManager
    {
        public void RenameCurrentType(string name)
        {
            CheckModifiable();
            if (_types.Any(t => t.Name == name && t != CurrentType)) throw new Exceptions.ArgumentException("A type named " + name + " already exists.");
            CurrentType.Name = name;
        }

        public void DeleteCurrentType()
        {
            CheckModifiable();
            _types.Remove(CurrentType);
            CurrentType = _types.FirstOrDefault();
        }

        public FamilyParameter AddParameter(ExternalDefinition definition, BuiltInParameterGroup group, bool isInstance)
        {
            CheckModifiable();
            if (get_Parameter(definition.Name) != null) throw new Exceptions.ArgumentException("A parameter named " + definition.Name + " already exists.");
            definition.ParameterGroup = group;
            var p = new FamilyParameter(definition, isInstance);
            _parameters.Add(p);
            return p;
        }

        public void RenameParameter(FamilyParameter parameter, string name)
        {
            CheckModifiable();
            if (parameter.IsShared) throw new Exceptions.InvalidOperationException("A shared parameter cannot be renamed.");
            if (get_Parameter(name) != null) throw new Exceptions.ArgumentException("A parameter named " + name + " already exists.");
            parameter.Definition.Name = name;
        }

        public void RemoveParameter(FamilyParameter parameter)
        {
            CheckModifiable();
            _parameters.Remove(parameter);
            foreach (var type in _types) type.Values.Remove(parameter);
        }

        /// <summary>
        /// The formula string is stored unchecked, whereas Revit rejects a formula it cannot parse.
        /// </summary>
        public void SetFormula(FamilyParameter parameter, string formula)
        {
            CheckModifiable();
            parameter.Formula = formula;
        }

        public void MakeInstance(FamilyParameter parameter) { CheckModifiable(); parameter.IsInstance = true; }
        public void MakeType(FamilyParameter parameter) { CheckModifiable(); parameter.IsInstance = false; }
    }

    public partial class DefinitionGroup
    {
        public string Name { get; set; }
        public Definitions Definitions { get; } = new Definitions();
    }

    /// <summary>A shared parameter file: its groups of definitions.</summary>
    public partial class DefinitionFile
    {
        public string Filename { get; set; }
        public DefinitionGroups Groups { get; } = new DefinitionGroups();
    }

    public partial class Categories
    {
        /// <summary>A subcategory of the category, named; the stand-in keeps it on the parent.</summary>
        public Category NewSubcategory(Category parent, string name)
        {
            if (parent.SubCategories.Contains(name)) throw new Exceptions.ArgumentException("The subcategory " + name + " already exists.");
            // Every subcategory made here gets the id of BuiltInCategory.INVALID, so all of them
            // compare equal by Id; in Revit each subcategory gets its own new id.
            var sub = new Category(BuiltInCategory.INVALID, name) { Parent = parent };
            parent.SubCategories.Items.Add(sub);
            return sub;
        }
    }

    public partial class Category
    {
        public Category Parent { get; internal set; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        readonly Dictionary<GraphicsStyleType, int> _weights = new Dictionary<GraphicsStyleType, int>();
        public int? GetLineWeight(GraphicsStyleType type) => _weights.TryGetValue(type, out var w) ? w : (int?)null;
        public void SetLineWeight(int weight, GraphicsStyleType type) => _weights[type] = weight;
        public Color LineColor { get; set; }
        public Material Material { get; set; }
    }

    /// <summary>Categories by name.</summary>
    public partial class CategoryNameMap : IEnumerable
    {
        internal readonly List<Category> Items = new List<Category>();
        public bool Contains(string key) => Items.Any(c => c.Name == key);
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public partial class Color
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }
    }

    public enum GraphicsStyleType { Projection = 1, Cut = 2 }

    /// <summary>A connector placed on a face of a family.</summary>
    public partial class ConnectorElement : Element
    {
        public Reference Face { get; private set; }
        public Mechanical.DuctSystemType SystemType { get; private set; }
        public ConnectorProfileType Shape { get; private set; }

        public static ConnectorElement CreateDuctConnector(Document document, Mechanical.DuctSystemType systemType, ConnectorProfileType profileShape, Reference planarFace) =>
            document.AddInTransaction(new ConnectorElement { Face = planarFace, SystemType = systemType, Shape = profileShape });
    }
}

namespace Autodesk.Revit.DB.Structure.StructuralSections
{
    public enum StructuralSectionShape { NotDefined = 0, RectangleParameterized = 1, RoundBar = 2, IWideFlange = 3 }
}

namespace Autodesk.Revit.DB
{
    public static partial class LabelUtils
    {
        /// <summary>
        /// Returns the enum member name, such as "IWideFlange", rather than Revit's user-visible
        /// label.
        /// </summary>
        public static string GetStructuralSectionShapeName(Structure.StructuralSections.StructuralSectionShape shape) => shape.ToString();
    }
}

namespace Autodesk.Revit.ApplicationServices
{
    using Autodesk.Revit.DB;

    public partial class Application
    {
        /// <summary>The shared parameter files the host can open, by path (there is no file format).</summary>
        public Dictionary<string, DefinitionFile> SharedParameterFiles { get; } = new Dictionary<string, DefinitionFile>();
        public string SharedParametersFilename { get; set; } = "";

        /// <summary>The file at SharedParametersFilename; a file on disk not yet held opens empty; null when none is set or found.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            SharedParameterFiles.TryGetValue(SharedParametersFilename ?? "", out var file) ? file
            : System.IO.File.Exists(SharedParametersFilename) ? SharedParameterFiles[SharedParametersFilename] = new DefinitionFile { Filename = SharedParametersFilename } : null;
    }
}

namespace Autodesk.Revit.UI.Selection
{
    using Autodesk.Revit.DB;

    public enum ObjectType { Nothing = 0, Element = 1, PointOnElement = 2, Edge = 3, Face = 4 }

    public partial class Selection
    {
        /// <summary>What the user picks next (set by the host's session); none cancels the pick.</summary>
        public Queue<Reference> Picks { get; } = new Queue<Reference>();

        /// <summary>
        /// objectType and statusPrompt are ignored: the next queued reference is returned whatever
        /// it refers to, while Revit limits the pick to the given object type.
        /// </summary>
        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            if (Picks.Count == 0) throw new Exceptions.OperationCanceledException("The pick was cancelled.");
            return Picks.Dequeue();
        }
    }
}
