using System.Collections.Generic;
using System.Linq;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>One level the family tree can be grouped by: a built-in field (by MlCode) or a type parameter.</summary>
    public partial class TreeViewConfigurationData
    {
        public string FilterFieldCaption { get; set; }
        public string MlCode { get; set; }
        public bool FilterFieldSelected { get; set; }
        public string FilterFieldName { get; set; }
        public bool IsTypeParameter { get; set; }

        public TreeViewConfigurationData() { }

        public TreeViewConfigurationData(string caption, string mlCode, bool selected, string fieldName)
        {
            FilterFieldCaption = caption;
            MlCode = mlCode;
            FilterFieldSelected = selected;
            FilterFieldName = fieldName;
        }

        /// <summary>Unselected type-parameter levels, one per name.</summary>
        public static List<TreeViewConfigurationData> ConvertToTreeViewConfiguration(List<string> parameterNames) =>
            parameterNames.Distinct().Select(n => new TreeViewConfigurationData(n, n, false, n) { IsTypeParameter = true }).ToList();
    }
}
