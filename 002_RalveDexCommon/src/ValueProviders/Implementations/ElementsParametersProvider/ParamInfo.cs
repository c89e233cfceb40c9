/*
 * Describes one collected parameter: the parameter itself, its name, composite key, source,
 * built-in id and units, plus a getter/setter for reading or writing it on other elements.
 */
using Autodesk.Revit.DB;
using RalveDex.Common.ValueProviders.Interfaces;

namespace RalveDex.Common.ValueProviders.Implementations.ElementsParametersProvider
{
	public class ParamInfo
	{
		public Parameter P { get; set; }
		public string Name { get; set; }
		public string Guid { get; set; }
		public ParameterSource Source { get; set; } 
		public BuiltInParameter BiP { get; set; }
		public ParameterType Type { get; set; }
		public IValueGeterAndSetter<Element, object> ParameterProvider { get; set; }
		public UnitType UT { get; set; } = UnitType.UT_Undefined;
		public DisplayUnitType DUT { get; set; } = DisplayUnitType.DUT_UNDEFINED;
	}
}
