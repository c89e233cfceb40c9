using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public static partial class ParameterUtils
    {
        /// <summary>The named parameter's text (or its value as text), null when the element has no such parameter.</summary>
        public static string GetParameterValueString(Element element, string name)
        {
            var parameter = element?.LookupParameter(name);
            return parameter == null ? null : parameter.AsString() ?? parameter.AsValueString();
        }

        /// <summary>The named integer parameter's value, or the default when it is missing or holds no integer.</summary>
        public static int GetParameterValueAsInteger(Element element, string name, int defaultValue)
        {
            var parameter = element?.LookupParameter(name);
            return parameter != null && parameter.HasValue && parameter.StorageType == StorageType.Integer ? parameter.AsInteger() : defaultValue;
        }

        /// <summary>The named parameter's number, 0 when it is missing.</summary>
        public static double GetParameterValueAsDoubleNotNullable(Element element, string name) => element?.LookupParameter(name)?.AsDouble() ?? 0;
    }
}
