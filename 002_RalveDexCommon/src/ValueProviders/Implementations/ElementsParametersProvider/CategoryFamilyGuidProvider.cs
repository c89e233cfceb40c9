/*
 * Builds a grouping key from an element's category id and the manufacturer parameter of its type;
 * for example, category id 12 with manufacturer "X" gives "12-X".
 */
using Autodesk.Revit.DB;
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.ElementUtils;

namespace RalveDex.Common.ValueProviders.Implementations.ElementsParametersProvider
{
	public class CategoryFamilyGuidProvider : IValueProvider<Element, string>
	{
		public string Provide(Element item)
		{
			var manufacturer = ParameterUtils
				.GetParameter(item?.Document.GetElement(item?.GetTypeId()), BuiltInParameter.ALL_MODEL_MANUFACTURER)
				.GetParameterValueAsStringNotNullable();
			// Elements that share both category and type manufacturer get the same key, so the key
			// can pick one representative per pair.
			return $"{item?.Category?.Id.IntegerValue}-{manufacturer}";
		}
	}
}
