/*
 * Adds shared parameters to, or marks parameters as deleted in, the in-memory family data for the
 * families behind the selected grid rows, then rebuilds the browser. The add handler takes shared
 * parameter definitions from a dialog and runs two passes over the selected family paths. The
 * first pass only decides whether any family type lacks a parameter and builds a change list. The
 * second pass runs only if something would change; it adds a separate copy of each parameter to
 * every type missing it. The delete handler treats the columns of the selected cells as parameter
 * identifiers and marks matching non-built-in parameters with DeleteParameter status. Both
 * handlers copy the XML information, append a timestamped description, refresh data table rows per
 * family and finish through ReininBrowserData, which shares the steps counter and the controllers
 * with them and saves and restores the grid and tree view state around the rebuild.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Ac.Mui;
using RalveDex.ElementUtils;
using RalveDex.ElementUtils.RevitUnitUtils;
using RalveDex.Revit.AcListView;
using RalveDex.Revit.EnvironmentInitialization;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.RatingControl;
using RalveDex.Revit.NetworkLicense;
using RalveDex.Revit.SmartBrowser.SharedParameterCreationManager;
using RalveDex.Revit.SmartBrowser.DataGridViewExtensions.FindAndReplace;
using RalveDex.Revit.SmartBrowser.Model;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowser.SmartBrowserData.SystemConfiguration;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Revit.UnitUtilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using RalveDex.Utilities;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.FamilyMigration;
using Ac.AppApi;
using Ac.Revit.Menu;
using Ac.Products;
using Ac.Gui.Login;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Does nothing unless the dialog returns OK. Pass one leaves UserFamilies untouched and
        /// only sets FamilyChanged and collects descriptions, so the user gets a message instead of
        /// an empty history entry when every type already has every chosen parameter.
        /// </summary>
        private void menuItemCreateSharedParameters_Click(object sender, EventArgs e)
        {
            SharedParameterCreationManagerForm spForm = new SharedParameterCreationManagerForm(_uiApp);
            spForm.Text = Localization.GetString("menuItemCreateSharedParameters");
            spForm.ReturnOnlySelectedRows = true;

            if (spForm.ShowDialog() == DialogResult.OK)
            {
                // If this is null, both passes are skipped and the else-if below is false too, so
                // the handler ends silently with no message.
                List<DataRow> fields = spForm.GetSelectedRowsForCreation;
                List<ParameterData> paramsList = new List<ParameterData>();
                // Holds "FamilyName -> ParameterName" strings, each only once, which become the
                // body of the history text appended to ModificationDescription.
                List<string> List_of_ParameterNames = new List<string>();
                bool FamilyChanged = false;

                // Keeps each family path to a single visit, so several grid rows that point to the
                // same family file are processed once per pass.
                List<string> family_paths_modified = new List<string>();

                var selected_rows = GetSelectedRows();

                // Fetched once and reused for every field's group lookup in the first pass.
                var buildIn_param_groupes = RalveDex.ElementUtils.ParameterUtils.GetListOfStandardGroupes();

                if (fields != null)
                {
                    foreach (var selectedGridRow in selected_rows)
                    {
                        // The full-path cell is the key that links a grid row to
                        // UserFamilies.OFamily entries through their oPath; the cast expects a
                        // string there.
                        String familyPath = (String)selectedGridRow.Cells[GlobalConstants.ColumnName_FullPath].Value;
                        if (!family_paths_modified.Contains(familyPath))
                        {
                            family_paths_modified.Add(familyPath);

                            foreach (var field in fields)
                            {
                                string sharedParameterFilePath = (string)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_FilePath];
                                Autodesk.Revit.DB.ExternalDefinition definition = (Autodesk.Revit.DB.ExternalDefinition)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterDefinition];
                                bool isInstance = (bool)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_IsInstance];
                                // The group column's text is resolved against the standard group
                                // list, with INVALID passed as the default argument.
                                var def_group = RalveDex.ElementUtils.ParameterUtils.FindParameterBuiltInGroup(buildIn_param_groupes, field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterGroup].ToString(), BuiltInParameterGroup.INVALID);

                                string parameterName = (string)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterName];

                                // Each dialog row becomes a ParameterData flagged as a new shared
                                // parameter with CreateShared status, carrying the shared
                                // parameter file it came from.
                                ParameterData param = new ParameterData();
                                param.parameterState = new ParamInfoForModifyState();
                                param.parameterState.newParameter = true;
                                param.parameterState.sharedParameterFile = sharedParameterFilePath;
                                param.parameterState.parameterStatus = ActionStatus.CreateShared;

                                param.isShared = true;
                                param.BuiltInParameterType = definition.ParameterType;
                                param.BuiltInParamGroup = def_group;
                                param.ParameterGroup = LabelUtils.GetLabelFor(def_group);

                                param.ParameterIsInstance = isInstance;
                                param.ParameterName = parameterName;
                                // Only a valid ParameterType is passed to LabelUtils; for Invalid
                                // the enum name itself is stored as the type text.
                                if (definition.ParameterType != ParameterType.Invalid)
                                {
                                    param.ParameterType = LabelUtils.GetLabelFor(definition.ParameterType);
                                }
                                else
                                {
                                    param.ParameterType = definition.ParameterType.ToString();
                                }

                                param.BuiltInStorageType = (Autodesk.Revit.DB.StorageType)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_BuiltInStorageType];
                                param.BuiltInParam = BuiltInParameter.INVALID;
                                // Unboxing the units cell throws when it holds DBNull or a value
                                // of another type, so the catch maps those rows to DUT_UNDEFINED.
                                try
                                {
                                    param.DisplayUnitTypeParameter = (Autodesk.Revit.DB.DisplayUnitType)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_BuiltInUnits];
                                }
                                catch
                                {
                                    param.DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;
                                }

                                // A DBNull value cell leaves ParameterValue unset. A value is
                                // converted to internal units only when the units are known and
                                // the text parses as a double under the current culture; for
                                // example "2.5" with a length unit becomes MyUnit.CovertToAPI(2.5,
                                // unit), while "abc" leaves ParameterApiValue unchanged.
                                if (!(field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterValue] is DBNull))
                                {
                                    param.ParameterValue = field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterValue].ToString();

                                    if (param.DisplayUnitTypeParameter != DisplayUnitType.DUT_UNDEFINED)
                                    {
                                        double ConvertedValue = 0;
                                        if (double.TryParse(param.ParameterValue, out ConvertedValue))
                                        {
                                            param.ParameterApiValue = MyUnit.CovertToAPI(ConvertedValue, param.DisplayUnitTypeParameter);
                                        }
                                    }
                                }
                                // A non-null formula cell marks the parameter as formula driven
                                // and keeps the formula text as given.
                                if (!(field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterFormula] is DBNull))
                                {
                                    param.IsDeterminedByFormula = true;
                                    param.Formula = field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterFormula].ToString();
                                }


                                // One entry is added per field per family path, so the same
                                // parameter name can appear several times here; the list is
                                // deduplicated by name before it is passed on.
                                paramsList.Add(param);

                                // Types are matched by exact, case-sensitive parameter name. A
                                // type with a null Parameters list counts as lacking the
                                // parameter, so it also sets FamilyChanged.
                                var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                                if (selectedFamilies != null && selectedFamilies.Count() > 0)
                                {
                                    foreach (var current_family in selectedFamilies)
                                    {
                                        if (current_family.Types != null)
                                        {
                                            foreach (var current_type in current_family.Types)
                                            {
                                                bool add_new_param = true;
                                                if (current_type.Parameters != null)
                                                {
                                                    var existing_parameters = current_type.Parameters.Where(p => p.ParameterName.Equals(param.ParameterName));
                                                    if (existing_parameters != null && existing_parameters.Count() > 0)
                                                    {
                                                        add_new_param = false;
                                                    }
                                                }
                                                if (add_new_param)
                                                {
                                                    FamilyChanged = true;
                                                    String Desc = current_family.oFamilyName + " -> " + param.ParameterName;
                                                    if (!List_of_ParameterNames.Contains(Desc))
                                                    {
                                                        List_of_ParameterNames.Add(Desc);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Commits only when pass one found at least one type missing a parameter and the
                // dialog returned at least one field.
                if (FamilyChanged && fields != null && fields.Count > 0 && paramsList != null && paramsList.Count > 0)
                {
                    // The description edits below go to the object returned by
                    // DublicateXMLInformation, which ReininBrowserData then assigns to the
                    // controller.
                    var oldXmInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                    string ParameterList = string.Empty;

                    if (paramsList != null && paramsList.Count > 0)
                    {
                        // Keeps the first ParameterData for each name; for example, "Width" chosen
                        // for three families gives three entries here and one after grouping.
                        paramsList = paramsList.GroupBy(p => p.ParameterName).Select(g => g.First()).ToList();
                    }

                    // Joins the descriptions with newlines and no trailing newline; for example,
                    // ["A -> W", "B -> W"] becomes "A -> W\nB -> W".
                    for (int x = 0; x < List_of_ParameterNames.Count; x++)
                    {
                        if (x != List_of_ParameterNames.Count - 1)
                        {
                            ParameterList += List_of_ParameterNames[x] + "\n";
                        }
                        else
                        {
                            ParameterList += List_of_ParameterNames[x];
                        }
                    }

                    // The localized message is formatted with the current hour-and-minute
                    // timestamp and the joined list as its two arguments.
                    string Details = string.Format(Localization.GetString("messageAddedSharedParameters"), RalveDex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), ParameterList);


                    // steps is 0 at the start and again after each save-as in ReininBrowserData,
                    // so the description then holds only the entries made since that point.
                    if (steps == 0)
                    {
                        oldXmInfo.ModificationDescription = String.Empty;
                    }

                    // Each entry is prefixed by two newlines, so the description always begins
                    // with blank lines.
                    oldXmInfo.ModificationDescription += "\n\n" + Details;

                    // Reset so the second pass again visits each family path only once.
                    family_paths_modified = new List<string>();
                    foreach (var selectedGridRow in selected_rows)
                    {
                        String familyPath = (String)selectedGridRow.Cells[GlobalConstants.ColumnName_FullPath].Value;
                        if (!family_paths_modified.Contains(familyPath))
                        {
                            family_paths_modified.Add(familyPath);

                            foreach (var field in fields)
                            {
                                string sharedParameterFilePath = (string)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_FilePath];
                                Autodesk.Revit.DB.ExternalDefinition definition = (Autodesk.Revit.DB.ExternalDefinition)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterDefinition];
                                bool isInstance = (bool)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_IsInstance];
                                // This pass resolves the group through
                                // UnitTypeEnumerator.GetParameterGroup and keeps INVALID when that
                                // returns null. The copies added to the types take their group
                                // from this lookup, while the paramsList entries passed to
                                // ReininBrowserData keep the group from the first pass.
                                var param_group = field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterGroup];

                                BuiltInParameterGroup builtInGroupe = BuiltInParameterGroup.INVALID;
                                var selected_builtINgroup = RalveDex.ElementUtils.RevitUnitUtils.UnitTypeEnumerator.GetParameterGroup(param_group.ToString());
                                if (selected_builtINgroup != null)
                                {
                                    builtInGroupe = (BuiltInParameterGroup)selected_builtINgroup;
                                }


                                string parameterName = (string)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterName];

                                ParameterData param = new ParameterData();

                                param.parameterState = new ParamInfoForModifyState();
                                param.parameterState.newParameter = true;
                                param.parameterState.sharedParameterFile = sharedParameterFilePath;
                                param.parameterState.parameterStatus = ActionStatus.CreateShared;

                                param.isShared = true;
                                param.BuiltInParameterType = definition.ParameterType;
                                param.BuiltInParamGroup = builtInGroupe;
                                param.ParameterGroup = LabelUtils.GetLabelFor(builtInGroupe);

                                param.ParameterIsInstance = isInstance;
                                param.ParameterName = parameterName;
                                if (definition.ParameterType != ParameterType.Invalid)
                                {
                                    param.ParameterType = LabelUtils.GetLabelFor(definition.ParameterType);
                                }
                                else
                                {
                                    param.ParameterType = definition.ParameterType.ToString();
                                }

                                param.BuiltInStorageType = (Autodesk.Revit.DB.StorageType)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_BuiltInStorageType];

                                // ParameterIsDouble is set only for Double storage, and only on
                                // the objects built in this pass.
                                if (param.BuiltInStorageType != StorageType.None && param.BuiltInStorageType == StorageType.Double)
                                {
                                    param.ParameterIsDouble = true;
                                }

                                param.BuiltInParam = BuiltInParameter.INVALID;
                                try
                                {
                                    param.DisplayUnitTypeParameter = (Autodesk.Revit.DB.DisplayUnitType)field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_BuiltInUnits];
                                }
                                catch
                                {
                                    param.DisplayUnitTypeParameter = DisplayUnitType.DUT_UNDEFINED;
                                }

                                if (!(field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterValue] is DBNull))
                                {
                                    param.ParameterValue = field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterValue].ToString();

                                    if (param.DisplayUnitTypeParameter != DisplayUnitType.DUT_UNDEFINED)
                                    {
                                        double ConvertedValue = 0;
                                        if (double.TryParse(param.ParameterValue, out ConvertedValue))
                                        {
                                            param.ParameterApiValue = MyUnit.CovertToAPI(ConvertedValue, param.DisplayUnitTypeParameter);
                                        }
                                    }

                                }
                                if (!(field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterFormula] is DBNull))
                                {
                                    param.IsDeterminedByFormula = true;
                                    param.Formula = field[RalveDex.Revit.SmartBrowser.SharedParameterCreationManager.SharedCreationManagerConstants.column_ParameterFormula].ToString();
                                }

                                #region Xml CleanUp
                                // Serialized once per field and family path so that each type that
                                // needs the parameter can get its own deserialized instance;
                                // without this, all types would share one object and an edit to
                                // one would show in all.
                                string param_xml_txt = RalveDex.Revit.Extentions.Utilities.Serializer.SerializeXml(param);
                                #endregion

                                //ADD param to Xml data structure
                                var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                                if (selectedFamilies != null && selectedFamilies.Count() > 0)
                                {
                                    foreach (var current_family in selectedFamilies)
                                    {
                                        if (current_family.Types != null)
                                        {
                                            foreach (var current_type in current_family.Types)
                                            {
                                                bool add_new_param = true;
                                                // A null list is created so the parameter can be
                                                // added; a type whose list already contains the name
                                                // is skipped, so repeated runs never add it twice.
                                                if (current_type.Parameters == null)
                                                {
                                                    current_type.Parameters = new List<ParameterData>();
                                                }
                                                else if (current_type.Parameters != null)
                                                {
                                                    var existing_parameters = current_type.Parameters.Where(p => p.ParameterName.Equals(param.ParameterName));
                                                    if (existing_parameters != null && existing_parameters.Count() > 0)
                                                    {
                                                        add_new_param = false;
                                                    }
                                                }
                                                if (add_new_param)
                                                {
                                                    #region Clean Up
                                                    // If deserialization returns null the type gets
                                                    // nothing, yet FamilyChanged is still set.
                                                    ParameterData new_param = (ParameterData)(object)RalveDex.Utilities.SerializationUtils.Serializer.DeserializeXml(param_xml_txt, typeof(ParameterData));
                                                    if (new_param != null)
                                                    {
                                                        current_type.Parameters.Add(new_param);
                                                    }
                                                    #endregion
                                                    FamilyChanged = true;
                                                }
                                            }
                                        }

                                        // FamilyChanged is already true on entering this branch,
                                        // so the data table rows are refreshed for every family
                                        // matched by path. _dataTable and _currentDataGridRows are
                                        // passed by ref, so the call may replace them.
                                        if (FamilyChanged)
                                        {
                                            DataManager.UpdateDataTableEntries(ref _dataTable, current_family, _document, UserFamilies, ref _currentDataGridRows);
                                        }
                                    }

                                }


                            }
                        }
                    }

                    // The non-null, deduplicated list takes ReininBrowserData into its resave and
                    // configuration branch; no quick save is requested.
                    ReininBrowserData(paramsList, oldXmInfo, false);
                }
                else if (fields != null && !FamilyChanged)
                {
                    // Reached when the dialog returned fields but no selected family has a type
                    // missing any of them, for example because every type already has those names
                    // or no family matched the row paths.
                    System.Windows.Forms.MessageBox.Show(Localization.GetString("messageParametersWhereNotAdded"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }

        }

        /// <summary>
        /// Each selected cell contributes its column name and its row's family path, and every
        /// collected column is applied to every collected family. For example, selecting (row A,
        /// column W) and (row B, column H) marks both W and H in both families A and B.
        /// </summary>
        public void menuItemDeleteParameter_Click(object sender, EventArgs e)
        {

            if (dataGridView.SelectedCells != null
                 && dataGridView.SelectedCells.Count > 0)
            {
                var list_of_selected_rows = new List<string>();
                var list_of_headers = new List<string>();

                foreach (DataGridViewCell selectedCell in dataGridView.SelectedCells)
                {

                    // The column name is recorded before the row is read, so if reading the
                    // full-path cell throws, the column still counts and only that row's path is
                    // skipped.
                    try
                    {
                        if (!list_of_headers.Contains(selectedCell.OwningColumn.Name))
                        {
                            list_of_headers.Add(selectedCell.OwningColumn.Name);
                        }

                        var selectedGridRow = selectedCell.OwningRow;

                        if (selectedGridRow != null)
                        {
                            String familyPath = (String)selectedGridRow.Cells[GlobalConstants.ColumnName_FullPath].Value;

                            if (!list_of_selected_rows.Contains(familyPath))
                            {
                                list_of_selected_rows.Add(familyPath);
                            }
                        }
                    }
                    catch { }

                }

                bool FamilyChanged = false;


                var paramsList = new List<ParameterData>();
                var List_of_ParameterNames = new List<string>();

                // Pass one matches a column name against ParameterName or ParameterNameGuid and
                // takes only the first match per type. Built-in parameters, whose BuiltInParam is
                // not INVALID, are never marked. An exception while matching, such as a null name,
                // skips that column for that type.
                foreach (var familyPath in list_of_selected_rows)
                {
                    var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));

                    if (selectedFamilies.Any())
                    {
                        foreach (var current_family in selectedFamilies)
                        {
                            if (current_family.Types != null)
                            {
                                foreach (var current_type in current_family.Types)
                                {
                                    if (current_type.Parameters != null)
                                    {
                                        foreach (var parameter in list_of_headers)
                                        {
                                            try
                                            {

                                                var filteredParams = current_type.Parameters.Where(p => p.ParameterName.Equals(parameter) || p.ParameterNameGuid.Equals(parameter));

                                                if (filteredParams.Any())
                                                {
                                                    var currentParam = filteredParams.First();

                                                    if (currentParam.BuiltInParam == BuiltInParameter.INVALID)
                                                    {
                                                        paramsList.Add(currentParam);
                                                        String Desc = current_family.oFamilyName + " -> " + currentParam.ParameterName;
                                                        if (!List_of_ParameterNames.Contains(Desc))
                                                        {
                                                            List_of_ParameterNames.Add(Desc);
                                                        }
                                                        FamilyChanged = true;
                                                    }
                                                }
                                            }
                                            catch { }

                                        }
                                    }
                                }
                            }
                        }
                    }

                }

                // Commits only when at least one non-built-in parameter matched; otherwise the
                // message below is shown.
                if (FamilyChanged)
                {
                    // As in the add handler, the history text goes to the object returned by
                    // DublicateXMLInformation, which ReininBrowserData then assigns to the
                    // controller.
                    var oldXmInfo = XMLInformation.DublicateXMLInformation(_xmlController.XmlInformation);

                    string ParameterList = string.Empty;
                    for (int x = 0; x < List_of_ParameterNames.Count; x++)
                    {
                        if (x != List_of_ParameterNames.Count - 1)
                        {
                            ParameterList += List_of_ParameterNames[x] + "\n";
                        }
                        else
                        {
                            ParameterList += List_of_ParameterNames[x];
                        }
                    }


                    string Details = string.Format(Localization.GetString("messageDeletedParameters"), RalveDex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false), ParameterList);


                    // The description is cleared first only when steps is 0, i.e. at the start or
                    // right after a save-as.
                    if (steps == 0)
                    {
                        oldXmInfo.ModificationDescription = String.Empty;
                    }

                    oldXmInfo.ModificationDescription += "\n\n" + Details;

                    // Pass two does not remove anything from Parameters. It flags the first
                    // matching parameter of each type as missing with DeleteParameter status,
                    // creating its state object when it is null.
                    foreach (var familyPath in list_of_selected_rows)
                    {
                        var selectedFamilies = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                        if (selectedFamilies != null && selectedFamilies.Count() > 0)
                        {
                            foreach (var current_family in selectedFamilies)
                            {
                                if (current_family.Types != null)
                                {
                                    foreach (var current_type in current_family.Types)
                                    {
                                        if (current_type.Parameters != null)
                                        {
                                            foreach (var parameter in list_of_headers)
                                            {
                                                try
                                                {
                                                    var existing_parameters = current_type.Parameters.Where(p => p.ParameterName.Equals(parameter) || p.ParameterNameGuid.Equals(parameter));
                                                    if (existing_parameters.Any())
                                                    {
                                                        var currentParam = existing_parameters.First();

                                                        if (currentParam.BuiltInParam == BuiltInParameter.INVALID)
                                                        {
                                                            if (currentParam.parameterState == null)
                                                            {
                                                                currentParam.parameterState = new ParamInfoForModifyState();
                                                            }
                                                            currentParam.parameterState.missingParam = true;
                                                            currentParam.parameterState.parameterStatus = ActionStatus.DeleteParameter;

                                                            paramsList.Add(currentParam);

                                                            FamilyChanged = true;
                                                        }
                                                    }
                                                }
                                                catch { }
                                            }
                                        }
                                    }
                                }

                                // FamilyChanged stays true from pass one, so each family matched
                                // by path has its data table rows refreshed after its types are
                                // marked.
                                if (FamilyChanged)
                                {
                                    DataManager.UpdateDataTableEntries(ref _dataTable, current_family, _document, UserFamilies, ref _currentDataGridRows);
                                }
                            }
                        }
                    }

                    // Passing null skips the resave, configuration and FillParameters branch in
                    // ReininBrowserData; only the XML information and the view are refreshed.
                    ReininBrowserData(null, oldXmInfo, false);
                }
                else
                {
                    // Shown when none of the selected columns matches a non-built-in parameter in
                    // the selected families, for example when only built-in or path columns are
                    // selected.
                    System.Windows.Forms.MessageBox.Show(Localization.GetString("messageParametersWhereNotSetAsDeleted"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }


        /// <summary>
        /// Swaps in new XML information and rebuilds the browser while keeping what the user sees.
        /// It captures the missing-row GUIDs, sort, scroll and selection before the rebuild, and
        /// the tree state just before ReinitBrowserData, then restores them after it. It also
        /// counts calls in steps and offers a save-as every fifth call.
        /// </summary>
        private void ReininBrowserData(List<ParameterData> addedParameters, XMLInformation xmlInfo, bool withSave = false, bool withSaveAs = true, bool resetInfo = true)
        {
            try
            {
                // The validation handler is detached before the rebuild. Removing a handler that
                // is not attached does nothing in .NET, so the try only guards against other
                // exceptions.
                dataGridView.CellValidating -= dataGridView_CellValidating;
            }
            catch { }

            if (resetInfo)
            {
                // When resetInfo is true and steps is exactly 1, the description on the
                // controller's current XmlInformation is cleared; this happens before xmlInfo
                // replaces it below.
                if (steps != 0 && steps == 1)
                {
                    _xmlController.XmlInformation.ModificationDescription = "";
                }
            }

            #region Save_Rows_User_Initiated_Changes_BEFORE_Modified_TemprareSave_Occurs
            // These GUIDs are taken before the rebuild so that FilterRowsByCollectedGUIDS can
            // apply the same row filter to the rebuilt grid.
            CollectCurrentMissingGridRowsGUIDS();
            #endregion

            #region Temporary_Solution_For_Sorting_DataGridView
            string _sortPropertyName = string.Empty;
            SortOrder _sortOrderCols = SortOrder.None;
            // The sort column and direction are read now and reapplied by SetSortOrderForColumn
            // after the rebuild, which would otherwise lose them.
            GetSortColumnNameAndSortOrder(ref _sortPropertyName, ref _sortOrderCols);
            #endregion

            #region Temporary_Solution_For_Scroll_Bars_Position
            int _firstDisplayedRowIndex;
            int _firstDisplayedColumnIndex;
            Dictionary<int, List<int>> _selectedCellOwningRowsAndColumns;
            // The first visible row and column and the selected cells, as a row index to column
            // indexes map, are captured here and restored last.
            SaveDataGridViewState(out _firstDisplayedRowIndex, out _firstDisplayedColumnIndex, out _selectedCellOwningRowsAndColumns);
            #endregion

            // From here on xmlInfo is the controller's current information, and the short
            // description text box is synced to it.
            _xmlController.XmlInformation = xmlInfo;

            if (_xmlController != null)
            {
                _xmlController.TextBoxShortDescription.Text = xmlInfo.ShortDescription;
            }

            // Only the add path reaches this branch. It resaves the added parameters, then saves
            // the configuration if a real one is selected or clears the configuration name, and
            // then refills the parameter list.
            if (addedParameters != null)
            {
                ResaveSelectedParameters(addedParameters, false);

                // The localized "please select configuration" placeholder text counts as no
                // selection, just like a null SelectedItem.
                if (_configurationController.ComboBoxSavedConfiguration.SelectedItem != null
                    && !_configurationController.ComboBoxSavedConfiguration.Text.Equals(Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                {
                    _configurationController.SaveClick();
                }
                else
                {
                    _configurationController.DeleteConfigurationName();
                }
                FillParameters();
            }

            if (withSave)
            {
                _xmlController.QuickSave();
            }

            // steps counts calls. On every fifth value (5, 10, ...) the information dialog is
            // offered. If it returns true, a save-as runs and steps goes back to 0. If it returns
            // false, steps keeps growing; for example, a cancel at 5 means the next offer comes at
            // 10.
            steps++;

            if (steps != 0 && steps % 5 == 0)
            {
                // xmlInfo is passed by ref, so the information filled in by the dialog comes back
                // here and is assigned to the controller before QuickSaveAs.
                if (RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader.XmlInformationDataFill(ref xmlInfo,
                    false,
                    "",
                    false,
                    Localization.GetString("buttonSave"),
                    false, false
                    ))
                {
                    _xmlController.XmlInformation = xmlInfo;
                    _xmlController.QuickSaveAs();
                    steps = 0;
                    _xmlController.TextBoxShortDescription.Text = _xmlController.XmlInformation.ShortDescription;
                }
            }

            #region Save_TreeNodes_Expanded_State_AFTER_Modified_TemprareSave_Occurs
            // The tree state is captured after any save and just before the rebuild, then restored
            // once ReinitBrowserData has repopulated the tree.
            _treeStates = TreeViewUtilities.SaveTreeState(treeView);
            #endregion

            ReinitBrowserData();

            #region Restore_TreeView_Collapse_Expansion_States
            if (_treeStates != null)
            {
                TreeViewUtilities.RestoreTreeState(TreeView, _treeStates);
            }
            #endregion

            // Filtering and sorting run before the scroll and selection restore, because that
            // state is index-based and the filter and sort change which rows sit at those indexes.
            FilterRowsByCollectedGUIDS();
            SetSortOrderForColumn(_sortPropertyName, _sortOrderCols);
            RestoreDataGridViewState(ref _firstDisplayedRowIndex, ref _firstDisplayedColumnIndex, _selectedCellOwningRowsAndColumns);
        }

        /// <summary>
        /// Reapplies a sort captured before a rebuild. It does nothing for an empty column name,
        /// for SortOrder.None, or when the column no longer exists. Any exception from Sort is
        /// swallowed, which leaves the rows in their rebuilt order.
        /// </summary>
        private void SetSortOrderForColumn(string colSort, SortOrder order)
        {
            if (!String.IsNullOrEmpty(colSort) && order != SortOrder.None)
            {
                try
                {
                    if (dataGridView.Columns.Contains(colSort))
                    {
                        if (order == SortOrder.Ascending)
                        {
                            dataGridView.Sort(dataGridView.Columns[colSort], ListSortDirection.Ascending);
                        }
                        else
                        {
                            dataGridView.Sort(dataGridView.Columns[colSort], ListSortDirection.Descending);
                        }
                    }
                }
                catch { }

            }
        }
    }
}
