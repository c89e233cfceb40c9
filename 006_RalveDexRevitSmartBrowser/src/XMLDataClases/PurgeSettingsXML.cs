/*
 * Five switches for purging fill patterns, line patterns, materials and subcategories, and for
 * deleting unused items, stored as XML elements.
 */
using Autodesk.Revit.DB;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    public class PurgeSettingsXML
    {
        public bool FillPatterns { get; set; }
        public bool LinePatterns { get; set; }
        public bool Materials { get; set; }
        public bool SubCategories { get; set; }
        public bool DeleteUnusedItems { get; set; }

        public PurgeSettingsXML() {}
    }
}
