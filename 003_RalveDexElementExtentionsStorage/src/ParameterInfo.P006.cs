using Autodesk.Revit.DB;

namespace RalveDex.ElementExtentions
{
    /// <summary>What is stored of a parameter: its definition, and its value where one is carried.</summary>
    public partial class ParameterInfo
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public ParameterType ParameterType { get; set; }
        public StorageType StorageType { get; set; }
        public bool Instance { get; set; }
        public bool IsShared { get; set; }
        public string SharedGUID { get; set; }
        public bool IsReadOnly { get; set; }
        public BuiltInParameter BuiltinParam { get; set; } = BuiltInParameter.INVALID;
        public DisplayUnitType DisplayUnitType { get; set; } = DisplayUnitType.DUT_UNDEFINED;
        public bool IsDeterminedByFormula { get; set; }
        public string Formula { get; set; }
        public BuiltInParameterGroup ParameterGroup { get; set; } = BuiltInParameterGroup.INVALID;
        public string Value { get; set; }
        public double ApiValueDouble { get; set; }
    }
}
