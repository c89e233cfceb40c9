using Autodesk.Revit.DB;

namespace RalveDex.Common.ValueProviders.Interfaces
{
	/// <summary>
	/// Reads and writes a value of an item through the parameter that ParameterProvider finds on it.
	/// </summary>
	public interface IValueGeterAndSetter<TItem, TValue>
	{
		IValueProvider<Element, Parameter> ParameterProvider { get; set; }
	}
}
