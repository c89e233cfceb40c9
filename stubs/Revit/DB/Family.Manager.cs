// Stand-in for the host program's API (Autodesk.Revit.DB): a family document's types and family
// parameters, held in memory by its FamilyManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum DisplayUnit { IMPERIAL = 0, METRIC = 1 }

    public partial class Document
    {
        FamilyManager _familyManager;

        ApplicationServices.Application _application;
        public ApplicationServices.Application Application { get => _application ?? (_application = new ApplicationServices.Application()); internal set => _application = value; }
        public Family OwnerFamily { get; set; }
        public DisplayUnit DisplayUnitSystem { get; set; } = DisplayUnit.METRIC;
        public bool IsClosed { get; internal set; }

        /// <summary>The types and parameters of a family document; null in a project.</summary>
        public FamilyManager FamilyManager => IsFamilyDocument ? _familyManager ?? (_familyManager = new FamilyManager(this)) : null;

        public bool Close(bool saveModified)
        {
            if (saveModified) Save();
            IsClosed = true;
            return true;
        }

        public void Save() { if (Application != null && !string.IsNullOrEmpty(PathName)) Application.Files[PathName] = this; }

        /// <summary>Holds the document for the new path and writes its file there: its title, then its type names (no file format).</summary>
        public void SaveAs(string path)
        {
            PathName = path;
            Title = System.IO.Path.GetFileNameWithoutExtension(path);
            Save();
            // An existing file is overwritten without a check. Revit's SaveAs fails on an existing
            // file unless its options allow overwriting.
            System.IO.File.WriteAllLines(path, new[] { Title }.Concat(FamilyManager?.Types.Cast<FamilyType>().Select(t => t.Name) ?? new string[0]));
        }
    }

    public partial class FamilyParameter
    {
        internal FamilyParameter(Definition definition, bool isInstance) { Definition = definition; IsInstance = isInstance; }

        public Definition Definition { get; }
        public bool IsInstance { get; internal set; }
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => (Definition as ExternalDefinition)?.GUID ?? throw new Exceptions.InvalidOperationException("The parameter is not shared.");
        public string Formula { get; internal set; }
        public bool IsDeterminedByFormula => !string.IsNullOrEmpty(Formula);
        public bool IsReadOnly { get; set; }
        public DisplayUnitType DisplayUnitType { get; set; } = DisplayUnitType.DUT_UNDEFINED;
        /// <summary>
        /// Parameters that are not built in take their id from the name's hash, so the id changes
        /// on rename and may differ between runs. Revit gives each one its own element id.
        /// </summary>
        public ElementId Id => new ElementId((Definition as InternalDefinition)?.BuiltInParameter is BuiltInParameter b && b != BuiltInParameter.INVALID ? (int)b : Math.Abs(Definition.Name.GetHashCode()));

        public StorageType StorageType
        {
            get
            {
                switch (Definition.ParameterType)
                {
                    case ParameterType.Text: case ParameterType.URL: return StorageType.String;
                    case ParameterType.Integer: case ParameterType.YesNo: return StorageType.Integer;
                    case ParameterType.FamilyType: case ParameterType.Material: return StorageType.ElementId;
                    case ParameterType.Invalid: return StorageType.None;
                    default: return StorageType.Double;
                }
            }
        }
    }

    public partial class FamilyType
    {
        internal readonly Dictionary<FamilyParameter, object> Values = new Dictionary<FamilyParameter, object>();
        internal FamilyType(string name) { Name = name; }

        public string Name { get; internal set; }
        public bool HasValue(FamilyParameter p) => Values.ContainsKey(p) && Values[p] != null;
        public string AsString(FamilyParameter p) => HasValue(p) && p.StorageType == StorageType.String ? (string)Values[p] : null;
        public double? AsDouble(FamilyParameter p) => HasValue(p) && p.StorageType == StorageType.Double ? Convert.ToDouble(Values[p], CultureInfo.InvariantCulture) : (double?)null;
        public int? AsInteger(FamilyParameter p) => HasValue(p) && p.StorageType == StorageType.Integer ? Convert.ToInt32(Values[p], CultureInfo.InvariantCulture) : (int?)null;
        public ElementId AsElementId(FamilyParameter p) => HasValue(p) && p.StorageType == StorageType.ElementId ? (ElementId)Values[p] : null;

        public string AsValueString(FamilyParameter p)
        {
            if (!HasValue(p)) return null;
            // This gives the raw value in invariant culture with no units. Revit formats the value
            // by the document's units.
            return Values[p] is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : Values[p].ToString();
        }
    }

    public partial class FamilyTypeSet : IEnumerable
    {
        readonly List<FamilyType> _items;
        internal FamilyTypeSet(List<FamilyType> items) { _items = new List<FamilyType>(items); }
        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public partial class FamilyParameterSet : IEnumerable
    {
        readonly List<FamilyParameter> _items;
        internal FamilyParameterSet(List<FamilyParameter> items) { _items = new List<FamilyParameter>(items); }
        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }

    public partial class FamilyManager
    {
        readonly Document _doc;
        readonly List<FamilyType> _types = new List<FamilyType>();
        readonly List<FamilyParameter> _parameters = new List<FamilyParameter>();

        internal FamilyManager(Document doc) { _doc = doc; }

        public FamilyTypeSet Types => new FamilyTypeSet(_types);
        public FamilyParameterSet Parameters => new FamilyParameterSet(_parameters);
        public FamilyType CurrentType { get; set; }

        void CheckModifiable() { if (!_doc.IsModifiable) throw new Exceptions.ModificationOutsideTransactionException(); }

        public FamilyParameter get_Parameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);

        public FamilyParameter AddParameter(string name, BuiltInParameterGroup group, ParameterType type, bool isInstance)
        {
            CheckModifiable();
            if (get_Parameter(name) != null) throw new Exceptions.ArgumentException("A parameter named " + name + " already exists.");
            var p = new FamilyParameter(new InternalDefinition(name, BuiltInParameter.INVALID, type) { ParameterGroup = group }, isInstance);
            _parameters.Add(p);
            return p;
        }

        public FamilyType NewType(string name)
        {
            CheckModifiable();
            if (_types.Any(t => t.Name == name)) throw new Exceptions.ArgumentException("A type named " + name + " already exists.");
            var type = new FamilyType(name);
            if (CurrentType != null) foreach (var v in CurrentType.Values) type.Values[v.Key] = v.Value;
            _types.Add(type);
            return CurrentType = type;
        }

        void SetValue(FamilyParameter p, object value, StorageType storage)
        {
            CheckModifiable();
            if (CurrentType == null) throw new Exceptions.InvalidOperationException("There is no current type.");
            if (p.StorageType != storage) throw new Exceptions.ArgumentException("The value does not fit the parameter's storage type.");
            // A parameter driven by a formula is set here like any other. Revit refuses to set a
            // parameter determined by a formula.
            CurrentType.Values[p] = value;
        }

        public void Set(FamilyParameter p, string value) => SetValue(p, value, StorageType.String);
        public void Set(FamilyParameter p, double value) => SetValue(p, value, StorageType.Double);
        public void Set(FamilyParameter p, int value) => SetValue(p, value, StorageType.Integer);
        public void Set(FamilyParameter p, ElementId value) => SetValue(p, value, StorageType.ElementId);
    }
}
