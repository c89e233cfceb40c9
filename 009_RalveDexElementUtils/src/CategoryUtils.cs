using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils
{
    public static partial class CategoryUtils
    {
        /// <summary>
        /// The category's name as the document shows it; the given default when there is no document or
        /// the document does not know the category.
        /// </summary>
        public static string GetCategoryName(Document document, BuiltInCategory category, string defaultName)
        {
            if (document == null) return defaultName;
            return Category.GetCategory(document, category)?.Name ?? defaultName;
        }
    }
}
