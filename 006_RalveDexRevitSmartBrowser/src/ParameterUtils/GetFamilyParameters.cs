using System.Globalization;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>The value a family type gives a family parameter, as text.</summary>
    public static class GetFamilyParameters
    {
        /// <summary>Text as stored, integers and element ids as numbers, doubles in internal units; empty when the type has no value.</summary>
        public static string GetParameterValueAsString(Document document, FamilyType familyType, FamilyParameter parameter)
        {
            if (!familyType.HasValue(parameter)) return string.Empty;
            switch (parameter.StorageType)
            {
                case StorageType.String: return familyType.AsString(parameter) ?? string.Empty;
                case StorageType.Integer: return familyType.AsInteger(parameter)?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                case StorageType.Double: return familyType.AsDouble(parameter)?.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                case StorageType.ElementId: return familyType.AsElementId(parameter)?.IntegerValue.ToString(CultureInfo.InvariantCulture) ?? string.Empty;
                default: return familyType.AsValueString(parameter) ?? string.Empty;
            }
        }
    }
}
