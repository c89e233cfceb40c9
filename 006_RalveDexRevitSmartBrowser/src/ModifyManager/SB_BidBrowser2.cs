/*
 * Lets the user edit Revit family type and family parameter values in a data grid, and sets up the
 * grid's context menu. Grid events share one lookup, ExtractParameterDataFromCell, which finds the
 * ParameterData behind a cell by matching the column name against a parameter's name or GUID. It
 * searches the row's current FamilyTypeInfo first and the row's family parameter list second.
 * Edits are checked when they start and when they are validated, converted to API values, logged
 * in batches into the XML modification description, and may reload the browser data. Each time the
 * context menu opens, its items are enabled or disabled from the cells selected at that moment.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure.StructuralSections;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using RalveDex.ElementExtentions;
using RalveDex.ElementUtils;
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Utilities;
using RalveDex.Utilities.Generic;
using Ac.Mui;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        /// <summary>
        /// Parameter data lists keyed by string. The backing field starts as an empty dictionary,
        /// so the getter returns null only after null has been assigned.
        /// </summary>
        public Dictionary<string, List<XMLDataClases.ParameterData>> ParameterNamesWithAllData
        {
            get
            {
                return _parameterNamesWithAllData;
            }
            set
            {
                _parameterNamesWithAllData = value;
            }
        }
        List<ParameterInfo> _selectedParametersInfoList;
        ConfigController _configurationController;
        /// <summary>
        /// XmlInformation on this controller receives the change log when an edit batch ends and is
        /// passed to ReininBrowserData, so it must be set before the first batch of cell edits
        /// completes.
        /// </summary>
        XMLController _xmlController;
        string _originalFilePath;
        XMLDataClases.Families _originalFamilies;

        /// <summary>
        /// Extra context-menu items; the Manage methods below check each one for null before
        /// changing it, so an item that was never created is skipped.
        /// </summary>
        ToolStripMenuItem menuItemCopyValue;
        ToolStripMenuItem menuItemCreateSharedParameters;
        ToolStripMenuItem menuItemAddSelectedParameters;
        ToolStripMenuItem menuItemCreateFamilyParameters;
        ToolStripMenuItem menuItemDeleteParameter;
        ToolStripMenuItem menuItemRenameParameters;
        ToolStripMenuItem menuItemChangeParameterTypeAndGroup;
        ToolStripMenuItem menuItemAddFormula;
        ToolStripMenuItem menuItemChangeFormula;
        ToolStripMenuItem menuItemRemoveFormula;
        ToolStripMenuItem menuItemLockParameter;
        ToolStripMenuItem menuItemRenameFamilyName;
        ToolStripMenuItem menuItemDeleteFamily;
        ToolStripMenuItem menuItemRenameTypeName;
        ToolStripMenuItem menuItemRenameTypeNameByConfiguration;
        ToolStripMenuItem menuItemDeleteType;
        ToolStripMenuItem menuItemAddNewType;
        ToolStripMenuItem menuItemModifyCategory;
        ToolStripMenuItem menuItemReplaceWithFamily;
        ToolStripMenuItem menuItemAddSubCategories;

        /// <summary>
        /// UserFamilies.OFamily is searched by file path after a family parameter edit, and
        /// UserFamilies itself is passed on to DataManager.UpdateDataTableEntries.
        /// </summary>
        public XMLDataClases.Families UserFamilies;
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> commonParameters;

        private IContainer components;

        public ConfigController ConfigurationController
        {
            get { return _configurationController; }
            set { _configurationController = value; }
        }

        public XMLController XmlController
        { get { return _xmlController; } set { _xmlController = value; } }


        public string OriginalFilePath
        {
            get { return _originalFilePath; }
            set { _originalFilePath = value; }
        }


        /// <summary>
        /// Several of these columns, such as the current FamilyTypeInfo column and the family
        /// parameter column, hold objects that the handlers below read back from each row, not
        /// display text.
        /// </summary>
        List<string> _hiddenColumns = new List<string>() { GlobalConstants.ColumnName_GUID, GlobalConstants.ColumnName_FullPath, GlobalConstants.ColumnName_PngPath, GlobalConstants.ColumnName_DwfxPath, GlobalConstants.ColumnName_ZALTEZAOriginalFamily, GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo, GlobalConstants.ColumnName_AGAoType, GlobalConstants.ColumnName_ZALTEZAFamilyParameters };
        /// <summary>
        /// The localized text is read once, when the instance is created.
        /// </summary>
        string _readingData = Localization.GetString("messageReadingData");

        private Dictionary<string, List<XMLDataClases.ParameterData>> _parameterNamesWithAllData = new Dictionary<string, List<XMLDataClases.ParameterData>>();

        /// <summary>
        /// Passed by ref to DataManager.UpdateDataTableEntries when a family parameter changes, so
        /// that call can read and update the set.
        /// </summary>
        private HashSet<string> _currentDataGridRows = new HashSet<string>();
        Dictionary<string, TreeState> _treeStates = new Dictionary<string, TreeState>();
        public Dictionary<string, TreeState> TreeStates
        {
            get { return _treeStates; }
            set { _treeStates = value; }
        }

        /// <summary>
        /// Both flags are checked first in dataGridView_CellValueChanged; _writingBackValue is only
        /// held around the single write-back inside that handler and is reset in a finally block.
        /// </summary>
        bool _formulaDelete = false;
        bool _writingBackValue = false;

        /// <summary>
        /// Wires the grid, context-menu and configuration events to this class's handlers and adds
        /// the extra menu items after the designer controls are built.
        /// </summary>
        public SB_BidBrowser2()
        {
            InitializeComponent();

            GenericButton.Click += SelectParameters_Click;

            AddNewMenuItems();

            DataSourceChanged += SB_BidBrowser2_DataSourceChanged;

            BeforeConfigure += bidBrowser_BeforeConfigure;
            AfterConfigure += bidBrowser_AfterConfigure;
            cmGrid.Opening += cmGrid_Opening;
            dataGridView.Sorted += dataGridView_Sorted;
            dataGridView.CellValueChanged += dataGridView_CellValueChanged;
            dataGridView.CellBeginEdit += dataGridView_CellBeginEdit;
            dataGridView.CellDoubleClick += dataGridView_CellDoubleClick;

            // RemoveAt runs before menuItemDeleteRows is hidden, so if finding or removing the
            // separator throws, the catch swallows it and the delete-rows item stays visible.
            try
            {
                // Remove last item separator
                var i = cmGrid.Items.GetLastMenuSeparatorIndex();
                cmGrid.Items.RemoveAt(i);
                menuItemDeleteRows.Visible = false;
            }
            catch
            {

            }
        }



        /// <summary>
        /// Looks up the parameter behind the first selected cell with the same name-or-GUID match
        /// as ExtractParameterDataFromCell, and cancels the edit for two built-in parameter ids so
        /// those cells cannot be typed into.
        /// </summary>
        void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (dataGridView.SelectedCells.Count > 0)
            {
                var p = ((FamilyTypeInfo)dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value).typeParamsCurrent.Find(x => x.ParameterName == dataGridView.SelectedCells[0].OwningColumn.Name || x.ParameterNameGuid == dataGridView.SelectedCells[0].OwningColumn.Name);
                if (p == null)
                {
                    // A column that matches no type parameter is looked up in the row's family
                    // parameter list instead.
                    var familyParams = (dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZAFamilyParameters].Value as List<XMLDataClases.ParameterData>);
                    if (!familyParams.IsNullOrEmptyIList())
                        p = familyParams.Find(x => x.ParameterName == dataGridView.SelectedCells[0].OwningColumn.Name || x.ParameterNameGuid == dataGridView.SelectedCells[0].OwningColumn.Name);
                }

                if (p != null)
                {
                    // The -1005501 id is the one that dataGridView_CellValueChanged maps to a
                    // StructuralSectionShape by label.
                    if ((int)p.BuiltInParam == -1002502 || (int)p.BuiltInParam == -1005501)
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // Arms one validation pass: dataGridView_CellValidating checks values only while
                // this flag is set, and clears it once a value passes.
                _validateCellValue = true;
            }
        }

        bool _validateCellValue = false;
        /// <summary>
        /// Rejects typed text in string-typed columns when ParameterUtils.ValidateValue finds it
        /// unfit for the parameter's storage, parameter and unit types. Cancelling keeps the cell
        /// in edit mode. The parameter comes from the first selected cell, not from the cell in e.
        /// </summary>
        public void dataGridView_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (_validateCellValue && dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0 && dataGridView.Columns[e.ColumnIndex].ValueType == typeof(string))
            {
                FamilyTypeInfo familyTypeInfo = null;
                var p = ExtractParameterDataFromCell(dataGridView.SelectedCells[0], ref familyTypeInfo);
                if (p != null)
                {
                    // The text checked is the editor's FormattedValue, read against the current
                    // document's units.
                    var valid = RalveDex.ElementUtils.ParameterUtils.ValidateValue(_document, p.ParameterIsDouble, p.BuiltInStorageType, p.BuiltInParameterType, p.UnitTypeByDisplayUnitType, e.FormattedValue.ToString());
                    // When no parameter is found or the value is rejected, the flag stays set, so
                    // the next validation runs again.
                    if (!valid)
                    {
                        e.Cancel = true;
                        return;
                    }
                    else
                        _validateCellValue = false;
                }
            }
        }

        /// <summary>
        /// Returns the ParameterData whose ParameterName or ParameterNameGuid equals the cell's
        /// column name, searching typeParamsCurrent of the row's FamilyTypeInfo first and the row's
        /// family parameter list second. familyTypeInfo is assigned through ref before the search,
        /// so callers get it even when no parameter matches; any exception yields null.
        /// </summary>
        private XMLDataClases.ParameterData ExtractParameterDataFromCell(DataGridViewCell cell, ref FamilyTypeInfo familyTypeInfo)
        {
            try
            {
                // A value that is not a FamilyTypeInfo gives null here; the Find call below then
                // throws and the outer catch returns null.
                familyTypeInfo = cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value as FamilyTypeInfo;
                XMLDataClases.ParameterData parameterData = familyTypeInfo.typeParamsCurrent.Find(p => p.ParameterName == cell.OwningColumn.Name || p.ParameterNameGuid == cell.OwningColumn.Name);

                if (parameterData == null)
                {
                    try
                    {
                        var familyParams = (cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZAFamilyParameters].Value as List<XMLDataClases.ParameterData>);
                        if (!familyParams.IsNullOrEmptyIList())
                            parameterData = familyParams.Find(x => x.ParameterName == cell.OwningColumn.Name || x.ParameterNameGuid == cell.OwningColumn.Name);
                    }
                    catch
                    {
                    }
                }

                return parameterData;
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Counts finished edit batches. While it is 0, the next batch clears
        /// ModificationDescription before appending its entry.
        /// </summary>
        public int steps = 0;

        /// <summary>
        /// Batch state for dataGridView_CellValueChanged: cellCount holds the number of selected
        /// cells when a batch begins, i counts the change events handled in it,
        /// atLeasOneFamilyParameter records whether any of them touched a family parameter, and
        /// cellValueChanges gathers the log text.
        /// </summary>
        bool atLeasOneFamilyParameter = false;
        int cellCount = 0;
        int i = 0;

        string cellValueChanges = string.Empty;
        /// <summary>
        /// Handles one cell change: converts the new cell value to an API value, adds an old -&gt;
        /// new log entry, normalizes the stored text and marks the parameter as changed. A batch
        /// holds as many events as there were selected cells at its first event; the last event
        /// logs the batch and may reload the browser data.
        /// </summary>
        void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Value changes made while formulas are being removed, or while a value is written
            // back in display units below, are neither logged nor converted.
            if (_formulaDelete || _writingBackValue)
                return;

            // A batch starts whenever cellCount is 0. Example: with 3 cells selected, cellCount
            // becomes 3 and the events get i = 0, 1 and 2.
            if (cellCount == 0)
            {
                cellCount = dataGridView.SelectedCells.Count;
                i = 0;
                atLeasOneFamilyParameter = false;
            }

            try
            {
                var colName = dataGridView.Columns[e.ColumnIndex].Name;
                FamilyTypeInfo familyTypeInfo = null;
                var p = ExtractParameterDataFromCell(dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex], ref familyTypeInfo);
                // Work is done only when the cell text differs from the stored ParameterValue, so
                // an unchanged value is neither logged nor marked. A null cell value throws in
                // ToString, and the outer catch then skips the event.
                if (p != null && p.ParameterValue != dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString())
                {
                    // Parameters whose DisplayUnitTypeParameter is -2 keep their previous
                    // ParameterApiValue at this step.
                    if ((int)p.DisplayUnitTypeParameter != -2)
                    {
                        // In a double column the cell holds a number in display units, which
                        // CovertToAPI converts; a DBNull or blank cell stores 0.
                        if (dataGridView.Columns[e.ColumnIndex].ValueType == typeof(double))
                        {
                            var v = 0.0;
                            if (!(dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value is DBNull) && !string.IsNullOrWhiteSpace(dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString()))
                            {
                                v = (double)dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
                             
                                v = UnitUtilities.MyUnit.CovertToAPI(v, p.DisplayUnitTypeParameter);
                            }

                            p.ParameterApiValue = v;
                        }
                        else
                        {
                            // In a text column, conversion from the visible string is tried first
                            // for defined, non-custom unit types, then a plain double.TryParse. If
                            // both fail, TryParse leaves val at 0, so ParameterApiValue becomes 0.
                            string valRawText = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                            double val = 0;
                            var hasConverted = false;
                            if (!string.IsNullOrWhiteSpace(valRawText))
                            {
                                if (p.UnitTypeByDisplayUnitType != UnitType.UT_Undefined && p.UnitTypeByDisplayUnitType != UnitType.UT_Custom)
                                    val = UnitUtilities.MyUnit.ConvertToApiFromVisibleStringValue(valRawText, _document, p.UnitTypeByDisplayUnitType, ref hasConverted);

                                if (!hasConverted)
                                {
                                    hasConverted = double.TryParse(valRawText, out val);
                                }
                                p.ParameterApiValue = val;
                            }
                            else
                                p.ParameterApiValue = val;
                        }
                    }

                    // The entry is built before ParameterValue is overwritten below, so it reads
                    // old -> new. Every entry except the one with i == cellCount - 1 ends with ",
                    // ". Example: with cellCount 2, the first entry gets the separator and the
                    // second does not.
                    if (familyTypeInfo != null)
                    {
                        if (i != cellCount - 1)
                            cellValueChanges += familyTypeInfo.familyName + ":" + familyTypeInfo.typeName + " - " + p.ParameterName + ": " + p.ParameterValue + " -> " + dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString() + ", ";
                        else
                            cellValueChanges += familyTypeInfo.familyName + ":" + familyTypeInfo.typeName + " - " + p.ParameterName + ": " + p.ParameterValue + " -> " + dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                    }

                    try
                    {
                        string cellTxt = dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                        if (p.BuiltInStorageType == StorageType.Double || p.BuiltInStorageType == StorageType.Integer)
                        {
                            // The cell text is kept as it is, and ParameterApiValue is replaced by
                            // the StructuralSectionShape member whose label equals that text. If
                            // no label matches, the value from the conversion above remains.
                            // Members whose label lookup throws are skipped.
                            if ((int)p.BuiltInParam == -1005501)
                            {
                                p.ParameterValue = cellTxt;

                                foreach (StructuralSectionShape item in System.Enum.GetValues(typeof(StructuralSectionShape)))
                                {
                                    try
                                    {
                                        if (LabelUtils.GetStructuralSectionShapeName(item) == cellTxt)
                                        {
                                            p.ParameterApiValue = (int)item;
                                            break;
                                        }
                                    }
                                    catch
                                    {

                                    }
                                }
                            }
                            else if (p.DisplayUnitTypeParameter != DisplayUnitType.DUT_UNDEFINED && p.DisplayUnitTypeParameter != DisplayUnitType.DUT_CUSTOM)
                            {
                                // The value is reformatted from the API value so the cell shows it
                                // in display units. Writing it back raises CellValueChanged again
                                // for this cell, which is skipped while _writingBackValue is set.
                                p.ParameterValue = UnitUtilities.MyUnit.ConvertFromApiToVisibleStringValue(p.ParameterApiValue, _document, p.UnitTypeByDisplayUnitType);
                                _writingBackValue = true;
                                try
                                {
                                    dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = p.ParameterValue;
                                }
                                finally
                                {
                                    _writingBackValue = false;
                                }
                            }
                            else
                            {
                                // Without a usable display unit, a blank cell is stored as "0",
                                // and the cell is set to 0 or "0" depending on the column's value
                                // type.
                                p.ParameterValue = string.IsNullOrWhiteSpace(cellTxt) ? "0" : cellTxt;

                                if (string.IsNullOrWhiteSpace(cellTxt))
                                {
                                    if (dataGridView.Columns[e.ColumnIndex].ValueType == typeof(double))
                                    {
                                        dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = 0;
                                    }
                                    else
                                    {
                                        dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = "0";
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Non-numeric storage keeps the cell text unchanged.
                            p.ParameterValue = cellTxt;
                        }
                    }
                    catch { }

                    // Marks the parameter as changed, creating its state object on its first
                    // change.
                    if (p.parameterState == null)
                        p.parameterState = new ParamInfoForModifyState();
                    p.parameterState.changedValue = true;

                    // A family parameter edit refreshes the table rows of the family whose oPath
                    // equals the row's file path, and marks the batch for a reload when it ends.
                    if (p.IsFamilyParameter)
                    {
                        var of = UserFamilies.OFamily.Find(f => f.oPath == familyTypeInfo.filePath);
                        if (of != null)
                        {
                            if (!of.FamilyParameters.IsNullOrEmptyIList())
                                DataManager.UpdateDataTableEntries(ref _dataTable, of, _document, UserFamilies, ref _currentDataGridRows);
                        }
                        atLeasOneFamilyParameter = true;
                    }
                }
            }
            catch { }

            // i advances even when the change was skipped or failed inside the try, so the batch
            // still completes after cellCount events.
            i++;
            if (i == cellCount)
            {
                i = 0;
                cellCount = 0;

                // When steps is 0, the description is cleared so it starts fresh; later batches
                // append after a blank line.
                if (steps == 0)
                    _xmlController.XmlInformation.ModificationDescription = string.Empty;
                // The entry joins a timestamp with hours and minutes to the collected changes,
                // which are then reset for the next batch.
                _xmlController.XmlInformation.ModificationDescription += "\n\n" + string.Format(Localization.GetString("messageParametersValuesChanged"),
                    RalveDex.Revit.SmartBrowser.CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now), cellValueChanges);
                cellValueChanges = string.Empty;

                steps++;

                // When steps reaches a multiple of five, it steps back by one and the browser data
                // is reloaded with the extra flag. Example: batches 1 to 4 take steps to 4; batch
                // 5 takes it to 5, reloads and sets it back to 4, so each later batch takes this
                // branch again.
                if (steps % 5 == 0)
                {
                    steps--;
                    ReininBrowserData(null, _xmlController.XmlInformation, false, true, true);
                }

                else if (atLeasOneFamilyParameter)
                {
                    // Otherwise a batch that touched a family parameter reloads the data without
                    // the fifth argument, and the flag is cleared first. When the five-batch
                    // branch runs instead, the flag stays set until the next batch begins.
                    atLeasOneFamilyParameter = false;

                    ReininBrowserData(null, _xmlController.XmlInformation, false, true);
                }
            }

            // Cell colouring is refreshed after every change event, not only at the end of a
            // batch.
            ColorCels();

        }


        #region new Events
        /// <summary>
        /// Recomputes the enabled state of the context-menu items each time the menu opens, from
        /// the rows, columns and cells selected at that moment.
        /// </summary>
        void cmGrid_Opening(object sender, CancelEventArgs e)
        {
            var selectedRows = GetSelectedRows();
            var selectedColumns = GetSelectedColumns();

            MangeRenameFamilyMenuItem(selectedRows);

            ManageDeleteFamilyMenuItem();

            ManageAddSubcategoriesMenuItem();

            ManageAddNewTypeMenuItem(selectedRows);

            ManageRenameTypeAndDeleteTypeMenuItems(selectedRows);

            ManageRenameTypeByConfiguration(selectedColumns);

            ManageDeleteTypeMenuItem(selectedRows);

            ManageCreateSharedParametersMenuItem();

            ManageCreateFamilyParametersMenuItem();

            ManageAddSelectedParametersMenuItem();

            ManageRenameParametersMenuItem();
            ManageModifyParameterMenuItem(selectedColumns);
            ManageDeleteParameterMenuItem(selectedRows, selectedColumns);

            ManageReplaceParameterMenuItems(selectedRows, selectedColumns);
            ManageLockParameterMenuItem(selectedRows, selectedColumns);
            ManageCopyValueMenuItem(selectedColumns);

            ManageAddFormulaMenuItem(selectedRows, selectedColumns);
            ManageChangeFormulaMenuItem(selectedRows, selectedColumns);
            ManageRemoveFormulaMenuItem(selectedRows, selectedColumns);

            ManageChangeValueClick(selectedColumns);

            // This runs after all Manage calls, so it overrides them: any selected cell in the
            // type name column disables renaming parameters, changing parameter type and group,
            // and deleting parameters.
            foreach (DataGridViewCell c in dataGridView.SelectedCells)
            {
                if (c.OwningColumn.Name == GlobalConstants.ColumnName_TypeName)
                {
                    if (menuItemRenameParameters != null)
                        menuItemRenameParameters.Enabled = false;
                    if (menuItemChangeParameterTypeAndGroup != null)
                        menuItemChangeParameterTypeAndGroup.Enabled = false;
                    if (menuItemDeleteParameter != null)
                        menuItemDeleteParameter.Enabled = false;
                    break;
                }
            }

            // The selection lists are cleared once every item has been set.
            if (selectedRows != null)
                selectedRows.Clear();
            if (selectedColumns != null)
                selectedColumns.Clear();

        }



        #region MENU ITEMS

        /// <summary>
        /// Only enables menuItemChangeValue and never disables it here. With exactly one selected
        /// column, the item is enabled when every FamilyTypeInfo from GetFamilyTypeInfos has a
        /// parameter under that column name whose type is Material. An exception leaves the item as
        /// it was.
        /// </summary>
        void ManageChangeValueClick(List<DataGridViewColumn> selectedColumns)
        {
            if (menuItemChangeValue != null && selectedColumns.Count == 1)
            {
                var t = GetFamilyTypeInfos();
                try
                {
                    if (!t.IsNullOrEmptyIList() && t.All(x => x[selectedColumns[0].Name] != null && x[selectedColumns[0].Name].BuiltInParameterType == ParameterType.Material))
                    {
                        menuItemChangeValue.Enabled = true;
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// The item starts disabled and is enabled only if every selected cell passes. A cell stays
        /// blocked if it is in a group field column, in a column named after one of the row's
        /// family parameters (matched by ParameterName only), or in the type name, family name or
        /// category column. An exception also leaves the item disabled; with no selected cells the
        /// loop is skipped and the item is enabled.
        /// </summary>
        void ManageLockParameterMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (menuItemLockParameter != null)
            {
                menuItemLockParameter.Enabled = false;

                try
                {
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (base.GroupFields.Contains(cell.OwningColumn.Name))
                        {
                            return;
                        }

                        try
                        {
                            var familyParams = (cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZAFamilyParameters].Value as List<XMLDataClases.ParameterData>);
                            if (!familyParams.IsNullOrEmptyIList() && familyParams.Any(x => x.ParameterName == cell.OwningColumn.Name))
                            {
                                return;
                            }
                        }
                        catch
                        {

                        }

                        if (cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_TypeName) ||
                            cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_FamilyName) ||
                            cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_Category))
                            return;
                    }

                    menuItemLockParameter.Enabled = true;
                }
                catch { }
            }
        }
        /// <summary>
        /// Uses the same per-cell checks as the lock item, except that the category column is
        /// allowed. It also requires each cell's type parameter, found by name or GUID, to have
        /// Double, Integer or String storage and to have no formula yet. A row without a
        /// FamilyTypeInfo, or a column that matches no type parameter, leaves the item disabled.
        /// </summary>
        void ManageAddFormulaMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (menuItemAddFormula != null )
            {
                menuItemAddFormula.Enabled = false;

                try
                {
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (base.GroupFields.Contains(cell.OwningColumn.Name))
                        {
                            return;
                        }
                        try
                        {
                            var familyParams = (cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZAFamilyParameters].Value as List<XMLDataClases.ParameterData>);
                            if (!familyParams.IsNullOrEmptyIList() && familyParams.Any(x => x.ParameterName == cell.OwningColumn.Name))
                            {
                                return;
                            }
                        }
                        catch
                        {

                        }

                        if (cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_TypeName) ||
                            cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_FamilyName))
                            return;

                        // A direct cast: a value of another type throws, and the outer catch
                        // leaves the item disabled.
                        var ftp = (FamilyTypeInfo)cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;

                        if (ftp == null)
                            return;

                        var p = ftp.typeParamsCurrent.Find(x => x.ParameterName == cell.OwningColumn.Name || x.ParameterNameGuid == cell.OwningColumn.Name);
                        if (p != null)
                        {
                            if (p.BuiltInStorageType != StorageType.Double && p.BuiltInStorageType != StorageType.Integer && p.BuiltInStorageType != StorageType.String)
                            {
                                return;
                            }

                            // continue is the only way a cell passes; every other path returns
                            // with the item still disabled.
                            if (!p.IsDeterminedByFormula)
                            {
                                continue;
                            }
                        }
                        return;
                    }

                    menuItemAddFormula.Enabled = true;
                }
                catch (Exception e)
                {

                }
            }

        }

        /// <summary>
        /// Same as ManageAddFormulaMenuItem with the formula test reversed: every selected cell
        /// must hold a Double, Integer or String type parameter that is already determined by a
        /// formula.
        /// </summary>
        void ManageChangeFormulaMenuItem(List<DataGridViewRow> selectedRows, List<DataGridViewColumn> selectedColumns)
        {
            if (menuItemChangeFormula != null)
            {
                menuItemChangeFormula.Enabled = false;

                try
                {
                    foreach (DataGridViewCell cell in dataGridView.SelectedCells)
                    {
                        if (base.GroupFields.Contains(cell.OwningColumn.Name))
                        {
                            return;
                        }
                        try
                        {
                            var familyParams = (cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZAFamilyParameters].Value as List<XMLDataClases.ParameterData>);
                            if (!familyParams.IsNullOrEmptyIList() && familyParams.Any(x => x.ParameterName == cell.OwningColumn.Name))
                            {
                                return;
                            }
                        }
                        catch
                        {

                        }

                        if (cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_TypeName) ||
                            cell.OwningColumn.Name.Equals(GlobalConstants.ColumnName_FamilyName))
                            return;

                        var ftp = (FamilyTypeInfo)cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;

                        if (ftp == null)
                            return;

                        var p = ftp.typeParamsCurrent.Find(x => x.ParameterName == cell.OwningColumn.Name || x.ParameterNameGuid == cell.OwningColumn.Name);
                        if (p != null)
                        {
                            if (p.BuiltInStorageType != StorageType.Double && p.BuiltInStorageType != StorageType.Integer && p.BuiltInStorageType != StorageType.String)
                            {
                                return;
                            }

                            // A matching parameter that has no formula, or no matching parameter
                            // at all, falls through to the return and keeps the item disabled.
                            if (p.IsDeterminedByFormula)
                                continue;
                        }
                        return;
                    }

                    menuItemChangeFormula.Enabled = true;
                }
                catch (Exception e)
                {

                }
            }
        }


        #endregion MENU ITEMS



        #endregion new Events

    }
}
