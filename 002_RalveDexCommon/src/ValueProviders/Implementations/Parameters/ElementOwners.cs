using Autodesk.Revit.DB;

namespace RalveDex.Common.ValueProviders.Implementations.Parameters
{
	static class ElementOwners
	{
		public static Element TypeOf(Element item) => item?.Document?.GetElement(item.GetTypeId());

		public static Element FamilyOf(Element item) => (item as FamilyInstance)?.Symbol?.Family;
	}
}
