/*
 * Builds the grouping filter for the modifier grid from three fixed Common fields (category,
 * family name, type name) and one Selected Parameters field per chosen parameter. The chosen
 * parameters are read from the XML file named by selectedParametersFileName. The stored selection
 * of groups and fields is then read back. When there is none, a default selecting both groups and
 * the three Common fields is created and saved.
 */
using System.Collections.Generic;
using RalveDex.ElementExtentions;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// The modifier's grid: it can be grouped by category, family, type or a selected parameter;
    /// the selected parameters and the grouping of the job open are kept in the two files named here.
    /// </summary>
    public class SB_CommonControlers : BidBrowserControler
    {
        public static string selectedParametersFileName = GlobalConstants.Prefix__sp + ".xml";
        public static string groupingFileName = GlobalConstants.Prefix__sg + ".xml";
        /// <summary>The parameters shown when none are selected yet.</summary>
        public List<ParameterInfo> FormDefaultParameters;

        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // SerializationName ties this filter's stored selection to groupingFileName.
            filter = new ElementFilter { SerializationName = groupingFileName };
            filter.Groups.Add(new Group { Name = "Common", mlCode = "globalCaptionCommon" });
            filter.Groups.Add(new Group { Name = "Selected Parameters", mlCode = "globalCaptionSelectedParameters" });
            foreach (var name in new[] { GlobalConstants.ColumnName_Category, GlobalConstants.ColumnName_FamilyName, GlobalConstants.ColumnName_TypeName })
                filter.Fields.Add(new Field { Name = name, mlCode = name, GroupCollection = { "Common" } });
            var selected = ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), selectedParametersFileName) as List<ParameterInfo>;
            // The file's list wins, then FormDefaultParameters, then no parameter fields at all,
            // so a null FormDefaultParameters leaves only the Common group filled.
            foreach (var parameter in selected ?? FormDefaultParameters ?? new List<ParameterInfo>())
                filter.Fields.Add(new Field { Name = parameter.Name, mlCode = parameter.Name, GroupCollection = { "Selected Parameters" } });
            filterSelected = filter.DeserializeSelected();
            // A null result means no selection was stored. The default written here is what
            // SerializeSelected receives.
            if (filterSelected == null)
            {
                filterSelected = new ElementFilterSelected { Groups = { "Common", "Selected Parameters" }, Fields = { GlobalConstants.ColumnName_Category, GlobalConstants.ColumnName_FamilyName, GlobalConstants.ColumnName_TypeName } };
                filter.SerializeSelected(filterSelected);
            }
        }
    }
}
