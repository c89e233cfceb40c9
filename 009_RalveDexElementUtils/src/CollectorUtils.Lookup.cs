/*
 * Thin lookups that find a Revit element by ElementId, integer id or unique ID, list a document's
 * materials, and find a parameter by name. The element and parameter lookups return null for a
 * null document or element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public partial class CollectorUtils
    {
        public static Element GetElement(Document document, ElementId id) => document?.GetElement(id);
        /// <summary>
        /// The integer is wrapped in an ElementId before lookup.
        /// </summary>
        public static Element GetElement(Document document, int id) => document?.GetElement(new ElementId(id));
        public static Element GetElement(Document document, string uniqueId) => document?.GetElement(uniqueId);

        public static List<Material> GetMaterials(Document document) =>
            new FilteredElementCollector(document).OfClass(typeof(Material)).Cast<Material>().ToList();
    }

    public static partial class ParameterUtils
    {
        /// <summary>
        /// Matches on the parameter's name as shown, not on a built-in parameter id.
        /// </summary>
        public static Parameter GetParameter(Element element, string name) => element?.LookupParameter(name);
    }
}
