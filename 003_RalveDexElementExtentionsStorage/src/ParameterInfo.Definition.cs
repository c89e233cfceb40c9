using Autodesk.Revit.DB;

namespace RalveDex.ElementExtentions
{
    /// <summary>What is stored of a parameter: its definition, and its value where one is carried.</summary>
    public partial class ParameterInfo
    {
        public ParameterType ParameterType { get; set; }
        public bool Instance { get; set; }
        public bool IsShared { get; set; }
        public string SharedGUID { get; set; }
        public bool IsReadOnly { get; set; }
        public DisplayUnitType DisplayUnitType { get; set; } = DisplayUnitType.DUT_UNDEFINED;
        public bool IsDeterminedByFormula { get; set; }
        public string Formula { get; set; }
        public double ApiValueDouble { get; set; }
    }
}
