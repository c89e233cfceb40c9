using Autodesk.Revit.DB;

namespace Tests
{
    /// <summary>Fills stand-in projects for the tests.</summary>
    static class RevitDocuments
    {
        public static Parameter Text(string name, string value) =>
            new Parameter(new InternalDefinition(name, BuiltInParameter.INVALID, ParameterType.Text), value);

        public static Parameter BuiltIn(string name, BuiltInParameter bip, ParameterType type, object value) =>
            new Parameter(new InternalDefinition(name, bip, type), value);
    }
}
