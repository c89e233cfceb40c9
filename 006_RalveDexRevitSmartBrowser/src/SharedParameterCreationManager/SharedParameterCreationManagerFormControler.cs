/*
 * Builds the list of fields for the shared-parameter creation view and loads which of them are
 * selected. GetFilter defines five fields whose Name and mlCode are the same string, and names the
 * XML file used for serialization. It then reads the saved selection. When that fails or returns
 * null, it saves a default of three fields. Every exception is swallowed, so callers must check
 * both outputs for null.
 */
using Ac.AppApi;
using RalveDex.Common;
using RalveDex.Repository;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;
using RalveDex.Revit.UnitUtilities;
using RalveDex.T4RAdds;
using RalveDex.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace RalveDex.Revit.SmartBrowser.SharedParameterCreationManager
{
    internal class SharedParameterCreationManagerFormControler : BidBrowserControler
    {
        /// <summary>
        /// Gets storage of filter and selection.
        /// </summary>
        /// <param name="filter"></param>
        /// <param name="filterSelected"></param>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Both outputs start as null, so an early failure hands the caller null for each.
            filter = null;
            filterSelected = null;

            try
            {
                ElementFilter localFilter = new ElementFilter();
                localFilter.Fields = new List<Field>();
                localFilter.Groups = new List<Group>();
                localFilter.SerializationName = "_SharedParameterCreationConfigurationData.xml";

                #region Global Fields
                // Each field uses one string for both Name and mlCode, and the default selection
                // below refers to fields by that same string.
                Field globalCaptionFileName = new Field();
                globalCaptionFileName.Name = "globalCaptionFileName";
                globalCaptionFileName.mlCode = "globalCaptionFileName";
                localFilter.Fields.Add(globalCaptionFileName);

                Field globalCaptionGroup = new Field();
                globalCaptionGroup.Name = "globalCaptionGroup";
                globalCaptionGroup.mlCode = "globalCaptionGroup";
                localFilter.Fields.Add(globalCaptionGroup);

                Field globalCaptionParameterName = new Field();
                globalCaptionParameterName.Name = "globalCaptionParameterName";
                globalCaptionParameterName.mlCode = "globalCaptionParameterName";
                localFilter.Fields.Add(globalCaptionParameterName);

                Field globalCaptionParameterType = new Field();
                globalCaptionParameterType.Name = "globalCaptionParameterType";
                globalCaptionParameterType.mlCode = "globalCaptionParameterType";
                localFilter.Fields.Add(globalCaptionParameterType);

                Field globalCaptionParameterGroup = new Field();
                globalCaptionParameterGroup.Name = "globalCaptionParameterGroup";
                globalCaptionParameterGroup.mlCode = "globalCaptionParameterGroup";
                localFilter.Fields.Add(globalCaptionParameterGroup);
                #endregion
                // filter is assigned before the selection is read. If a later step throws, the
                // outer catch still leaves the caller with the field list.
                filter = localFilter;

                /* Column layout if present */
                try
                {
                    // A read error is treated the same as having no saved selection.
                    filterSelected = filter.DeserializeSelected();
                }
                catch (Exception)
                {
                    filterSelected = null;
                }
                // The default shows three of the five fields; parameter type and parameter group
                // are defined but left out. It is saved straight away so that later calls find it.
                if (filterSelected == null)
                {
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add("globalCaptionFileName");
                    filterSelected.Fields.Add("globalCaptionGroup");
                    filterSelected.Fields.Add("globalCaptionParameterName");
                    filter.SerializeSelected(filterSelected);
                }
            }
            catch (Exception) { }
        }

    }
}
