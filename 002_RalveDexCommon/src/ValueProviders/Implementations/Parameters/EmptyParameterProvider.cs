using Autodesk.Revit.DB;
using RalveDex.Common.ValueProviders.Interfaces;

namespace RalveDex.Common.ValueProviders.Implementations.Parameters
{
	/// <summary>
	/// Finds no parameter on any element.
	/// </summary>
	public class EmptyParameterProvider : IValueProvider<Element, Parameter>
	{
		public Parameter Provide(Element item) => null;
	}
}
