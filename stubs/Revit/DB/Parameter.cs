// Stand-in for the host program's API (Autodesk.Revit.DB): parameters hold their value in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.Revit.DB
{
    public enum StorageType { None, Integer, Double, String, ElementId }

    public abstract partial class Definition
    {
        protected Definition(string name, ParameterType parameterType)
        {
            Name = name;
            ParameterType = parameterType;
        }

        public string Name { get; internal set; }
        public ParameterType ParameterType { get; }
        public UnitType UnitType => ParameterType == ParameterType.Length ? UnitType.UT_Length
            : ParameterType == ParameterType.Area ? UnitType.UT_Area
            : ParameterType == ParameterType.Volume ? UnitType.UT_Volume
            : ParameterType == ParameterType.Angle ? UnitType.UT_Angle
            : ParameterType == ParameterType.Number ? UnitType.UT_Number
            : UnitType.UT_Undefined;
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;
    }

    public partial class InternalDefinition : Definition
    {
        public InternalDefinition(string name, BuiltInParameter builtInParameter, ParameterType parameterType)
            : base(name, parameterType) { BuiltInParameter = builtInParameter; }

        public BuiltInParameter BuiltInParameter { get; }
        public new BuiltInParameterGroup ParameterGroup { get => base.ParameterGroup; set => base.ParameterGroup = value; }
    }

    public partial class ExternalDefinition : Definition
    {
        public ExternalDefinition(string name, Guid guid, ParameterType parameterType) : base(name, parameterType) { GUID = guid; }
        public Guid GUID { get; }
    }

    public partial class Parameter
    {
        object _value;

        public Parameter(Definition definition, object value)
        {
            Definition = definition;
            _value = value;
        }

        public Definition Definition { get; }
        public Element Element { get; internal set; }
        public bool IsReadOnly { get; set; }
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => (Definition as ExternalDefinition)?.GUID
            ?? throw new Exceptions.InvalidOperationException("The parameter is not shared.");
        public bool HasValue => _value != null;
        public DisplayUnitType DisplayUnitType { get; set; } = DisplayUnitType.DUT_UNDEFINED;
        /// <summary>
        /// For a parameter without a built-in id, the stub takes the hash of the definition's name
        /// as the id. Revit gives the id of the parameter's own element.
        /// </summary>
        public ElementId Id => new ElementId((Definition as InternalDefinition)?.BuiltInParameter is BuiltInParameter b ? (int)b : Definition.Name.GetHashCode());

        public StorageType StorageType
        {
            get
            {
                switch (Definition.ParameterType)
                {
                    // A Material parameter holding a string reports String storage here. In Revit
                    // a Material parameter always stores an ElementId.
                    case ParameterType.Text: case ParameterType.URL: case ParameterType.Material when _value is string: return StorageType.String;
                    case ParameterType.Integer: case ParameterType.YesNo: return StorageType.Integer;
                    case ParameterType.FamilyType: case ParameterType.Material: return StorageType.ElementId;
                    case ParameterType.Invalid: return _value is string ? StorageType.String : _value is int ? StorageType.Integer : StorageType.None;
                    default: return StorageType.Double;
                }
            }
        }

        public string AsString() => StorageType == StorageType.String ? _value as string : null;
        public double AsDouble() => _value is IConvertible c && StorageType == StorageType.Double ? c.ToDouble(CultureInfo.InvariantCulture) : 0;
        public int AsInteger() => _value is IConvertible c && StorageType == StorageType.Integer ? c.ToInt32(CultureInfo.InvariantCulture) : 0;
        public ElementId AsElementId() => _value as ElementId ?? ElementId.InvalidElementId;

        /// <summary>
        /// The stub gives raw values in invariant culture, with no unit symbol or display-unit
        /// conversion, and an ElementId as its number. Revit's AsValueString formats the value in
        /// the project's display units, for example a length as "1200 mm", and gives an element's
        /// name for an id.
        /// </summary>
        public string AsValueString()
        {
            switch (StorageType)
            {
                case StorageType.String: return AsString();
                case StorageType.Integer: return AsInteger().ToString(CultureInfo.InvariantCulture);
                case StorageType.Double: return AsDouble().ToString(CultureInfo.InvariantCulture);
                case StorageType.ElementId: return AsElementId().ToString();
                default: return null;
            }
        }

        bool SetValue(object value)
        {
            if (IsReadOnly) throw new Exceptions.InvalidOperationException("The parameter is read-only.");
            if (Element?.Document != null && !Element.Document.IsModifiable) throw new Exceptions.ModificationOutsideTransactionException();
            _value = value;
            return true;
        }

        public bool Set(string value) => StorageType == StorageType.String && SetValue(value);
        public bool Set(double value) => StorageType == StorageType.Double && SetValue(value);
        public bool Set(int value) => StorageType == StorageType.Integer && SetValue(value);
        public bool Set(ElementId value) => StorageType == StorageType.ElementId && SetValue(value);
    }

    public partial class ParameterSet : IEnumerable
    {
        readonly List<Parameter> _items;
        internal ParameterSet(List<Parameter> items) { _items = new List<Parameter>(items); }
        public int Size => _items.Count;
        public bool IsEmpty => _items.Count == 0;
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}
