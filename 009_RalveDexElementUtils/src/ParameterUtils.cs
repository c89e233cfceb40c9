using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public static partial class ParameterUtils
    {
        /// <summary>
        /// The element's built-in parameter, or null for a null element or a missing parameter.
        /// </summary>
        public static Parameter GetParameter(Element element, BuiltInParameter parameter) => element?.get_Parameter(parameter);

        /// <summary>
        /// The parameter's text, its value as text when it holds no string, or "" when there is none.
        /// </summary>
        public static string GetParameterValueAsStringNotNullable(this Parameter parameter) =>
            parameter == null ? "" : parameter.AsString() ?? parameter.AsValueString() ?? "";
    }
}
