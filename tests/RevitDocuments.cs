/*
 * Builds parameters and family documents for the tests. HeldFamily makes a family document, adds a
 * length Width parameter and one type per entry inside one transaction, then registers the
 * document in app.Files under its path. Opening that path later returns this document.
 */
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

        /// <summary>A family document of the category, a length Width set on each type, held by the host at the path.</summary>
        public static Document HeldFamily(Autodesk.Revit.ApplicationServices.Application app, string path, BuiltInCategory category, params (string name, double width)[] types)
        {
            // Substring(4) drops the enum name's prefix, so "OST_Doors" becomes the category name
            // "Doors".
            var doc = new Document { IsFamilyDocument = true, PathName = path, OwnerFamily = new Family { FamilyCategory = new Category(category, category.ToString().Substring(4)) } };
            using (var t = new Transaction(doc, "make"))
            {
                t.Start();
                var width = doc.FamilyManager.AddParameter("Width", BuiltInParameterGroup.INVALID, ParameterType.Length, false);
                foreach (var type in types)
                {
                    // NewType makes the new type current, so the following Set writes its width on
                    // that type.
                    doc.FamilyManager.NewType(type.name);
                    doc.FamilyManager.Set(width, type.width);
                }
                t.Commit();
            }
            // Overwrites any document already held for the path.
            app.Files[path] = doc;
            return doc;
        }
    }
}
