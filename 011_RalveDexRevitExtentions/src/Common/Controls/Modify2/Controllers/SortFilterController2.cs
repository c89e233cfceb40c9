using System;
using System.IO;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.Extentions.Common.Controls.Modify2.Controllers
{
    /// <summary>A browser's sort and filters as stored.</summary>
    public class SortFilterSettings
    {
        public string Sort;
        public string RowFilter;
        public string RowFilterGrid;
    }

    /// <summary>
    /// Stores a browser's sort and filters under a name in a folder of the application data
    /// (AppSubFolder, then the category's subfolder).
    /// </summary>
    public class SortFilterController2
    {
        public string AppSubFolder;
        /// <summary>Set when the user picks rows in the browser's tree since the last save.</summary>
        public bool FromSelection;

        public SortFilterController2(string appSubFolder) { AppSubFolder = appSubFolder; }

        string PathOf(string categoryName, string serializationName) =>
            ApplicationData.GetFileName(Path.Combine(AppSubFolder ?? "", categoryName ?? "", serializationName));

        public SortFilterSettings Deserialize(string categoryName, string serializationName) => Deserialize(PathOf(categoryName, serializationName));

        public SortFilterSettings Deserialize(string path) => ApplicationData.DeserializeXmlFromPath(typeof(SortFilterSettings), path, true) as SortFilterSettings;

        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 browser) => Serialize(PathOf(categoryName, serializationName), browser);

        public void Serialize(string path, BidBrowserModify2 browser) =>
            ApplicationData.SerializeXmlWithPath(new SortFilterSettings { Sort = browser.Sort, RowFilter = browser.RowFilter, RowFilterGrid = browser.RowFilterGrid }, path);

        public void Delete(string categoryName, string name) => File.Delete(PathOf(categoryName, name + ".xml"));

        public void Rename(string categoryName, string oldName, string newName)
        {
            var from = PathOf(categoryName, oldName + ".xml");
            if (File.Exists(from)) File.Move(from, PathOf(categoryName, newName + ".xml"));
        }

        public void SetRowFilter(object sender, EventArgs e) => FromSelection = true;
    }
}
