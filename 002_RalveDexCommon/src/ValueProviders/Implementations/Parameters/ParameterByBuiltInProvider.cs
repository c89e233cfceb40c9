using Autodesk.Revit.DB;
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.ElementUtils;

namespace RalveDex.Common.ValueProviders.Implementations.Parameters
{
	/// <summary>
	/// The built-in parameter of the element itself.
	/// </summary>
	public class ParameterByBuiltInProvider : IValueProvider<Element, Parameter>
	{
		readonly BuiltInParameter _parameter;

		public ParameterByBuiltInProvider(BuiltInParameter parameter)
		{
			_parameter = parameter;
		}

		public virtual Parameter Provide(Element item) => ParameterUtils.GetParameter(item, _parameter);
	}

	/// <summary>
	/// The built-in parameter of the element's type.
	/// </summary>
	public class ParameterByTypeBuiltInProvider : ParameterByBuiltInProvider
	{
		public ParameterByTypeBuiltInProvider(BuiltInParameter parameter) : base(parameter) { }

		public override Parameter Provide(Element item) => base.Provide(ElementOwners.TypeOf(item));
	}

	/// <summary>
	/// The built-in parameter of the family of a family instance.
	/// </summary>
	public class ParameterByFamilyBuiltInProvider : ParameterByBuiltInProvider
	{
		public ParameterByFamilyBuiltInProvider(BuiltInParameter parameter) : base(parameter) { }

		public override Parameter Provide(Element item) => base.Provide(ElementOwners.FamilyOf(item));
	}
}
