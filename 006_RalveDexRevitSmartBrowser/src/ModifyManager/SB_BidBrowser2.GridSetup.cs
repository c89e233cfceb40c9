/*
 * Builds and paints the browser grid's parameter columns. The chosen parameters are read from an
 * XML file in application data, checked against the current family parameters, written back, and
 * turned into `_visibleColumns` before the grid is set up again. The parameter dialog first saves
 * the tree state and the GUIDs of the current rows. On OK it stores the new choice and rebuilds
 * the grid. Whatever the result, it then runs FilterRowsByCollectedGUIDS and restores the tree.
 * The data-source handler hides columns and then calls ColorCels, which colors and locks each cell
 * by parameter kind and edit state, using `_groupFields` as set by the grouping dialog.
 */
using Ac;
using RalveDex.Common;
using RalveDex.ElementExtentions;
using RalveDex.Repository;
using RalveDex.Revit.Extentions;
using RalveDex.Revit.Extentions.Common;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Filter;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.Tools;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using RalveDex.Utilities.ExtensionMethods;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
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
        /// Rebuilds `_currentDataGridRows` as the set of GUID cell values of the rows in the grid
        /// now. If the grid has no GUID column, the set ends up empty. Because it is a HashSet,
        /// rows that share a GUID give one entry.
        /// </summary>
        public void CollectCurrentGridRowsGUIDS()
        {
            // Creating the set on first use means the Clear and Add calls below always have a set
            // to work on.
            if (_currentDataGridRows == null)
            {
                _currentDataGridRows = new HashSet<string>();
            }
            if (_currentDataGridRows != null)
            {
                // Clearing drops GUIDs left from an earlier grid state, so only rows present now
                // are kept.
                _currentDataGridRows.Clear();
            }
            foreach (DataGridViewRow row in dataGridView.Rows)
            {
                // The column check runs for each row. If there is no GUID column, no row is added
                // and no cell lookup by that name is tried.
                if (dataGridView.Columns.Contains(GlobalConstants.ColumnName_GUID))
                {
                    _currentDataGridRows.Add((string) row.Cells[GlobalConstants.ColumnName_GUID].Value);
                }
            }
        }

        /// <summary>
        /// Adds the GUIDs of current rows that are not yet in the set and keeps the earlier ones.
        /// It never clears the set, and it does nothing if the set was never created. Example: set
        /// {A,B} and grid rows B,C give {A,B,C}.
        /// </summary>
        public void CollectCurrentMissingGridRowsGUIDS()
        {
            if (_currentDataGridRows != null)
            {
                foreach (DataGridViewRow row in dataGridView.Rows)
                {
                    if (dataGridView.Columns.Contains(GlobalConstants.ColumnName_GUID))
                    {
                        if (!_currentDataGridRows.Contains((string)row.Cells[GlobalConstants.ColumnName_GUID].Value))
                        {
                            _currentDataGridRows.Add((string)row.Cells[GlobalConstants.ColumnName_GUID].Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the column list before the base Init builds the grid. The selection comes from
        /// the saved file. If that gives null, it comes from the controller's
        /// FormDefaultParameters, but only when the controller is an SB_CommonControlers with a
        /// non-empty list. LoadSelectedParameters returns an empty list (not null) when it throws,
        /// so a failed read does not fall back to the defaults.
        /// </summary>
        public void InitForBrowser(UIApplication uiApp, DataTable dataTable, RalveDex.Revit.Extentions.Common.Controls.BidBrowserControler controler)
        {
            // Both fields null means the parameters were never fetched. FillParameters sets both
            // at once, so this runs at most until the first fill.
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }

            // Loading also drops names the current family no longer has and rewrites the file.
            _selectedParametersInfoList = LoadSelectedParameters();
            if (_selectedParametersInfoList == null && controler != null)
            {
                var item = controler as SB_CommonControlers;
                if (item != null && item.FormDefaultParameters != null && item.FormDefaultParameters.Count > 0)
                {
                    _selectedParametersInfoList = item.FormDefaultParameters;
                }
            }

            // `_visibleColumns` is replaced here, not appended to. AddSpecialColumns therefore
            // always starts from a fresh list of selected names, or from an empty one when nothing
            // is selected.
            if (_selectedParametersInfoList != null)
            {
                _visibleColumns = new List<string>(
                  _selectedParametersInfoList.Select(x => x.Name));
            }
            else
            {
                _visibleColumns = new List<string>();
            }

            AddSpecialColumns();
            Init(uiApp, dataTable, controler);
        }

        /// <summary>
        /// Column visibility is set again from `_hiddenColumns` by name each time the data source
        /// changes, since rebinding can create new columns. ColorCels must run after this, because
        /// it only handles editable columns that are Visible, plus the three name columns.
        /// </summary>
        private void SB_BidBrowser2_DataSourceChanged(object sender, EventArgs e)
        {


            foreach (DataGridViewColumn item in ((DataGridView)sender).Columns)
            {
                item.Visible = !_hiddenColumns.Contains(item.Name);
            }
            ColorCels();
        }


        /// <summary>
        /// The tree state and row GUIDs are captured before the dialog, because the OK branch
        /// rebuilds the grid through RefreshConfiguration. The filtering and tree restore at the
        /// end run whether the dialog was confirmed or cancelled.
        /// </summary>
        private void SelectParameters_Click(object sender, EventArgs e)
        {
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }
            _treeStates=TreeViewUtilities.SaveTreeState(this.TreeView);
            CollectCurrentGridRowsGUIDS();
            // The dialog is preselected with the choice read fresh from the saved file, not with
            // `_selectedParametersInfoList`.
            var selectParametersForm = new SelectElementsForm(allParameters, commonParameters, LoadSelectedParameters());
            selectParametersForm.ColorParameterCellsByType = true;
            selectParametersForm.CheckBoxCommonParameters.Visible=false;
            
            selectParametersForm.ShowDialog();

            if (selectParametersForm.DialogResult == DialogResult.OK)
            {
                // This save comes before RefreshConfiguration because RefreshConfiguration reads
                // the selection back from the file. Without it, the grid would be rebuilt with the
                // old columns.
                SaveSelectedParameters(selectParametersForm.SelectedParameters);
                if (_configurationController != null)
                {
                    try
                    {
                        // The named configuration is saved only when a real entry is selected. A
                        // null item, an empty name, or the localized "please select" caption are
                        // skipped. Errors here are swallowed, so the grid refresh still happens.
                        var obj = _configurationController.ComboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (obj != null)
                        {
                            var name = obj[_configurationController.ComboBoxSavedConfiguration.DisplayMember].ToString();
                            if (!string.IsNullOrEmpty(name) && !name.Equals(Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                            {
                                _configurationController.SaveClick();
                            }
                        }
                    }
                    catch { }
                }
                // RefreshConfiguration below reloads both values from the file. So what stays in
                // effect is the saved list after names unknown to the family are dropped.
                _selectedParametersInfoList = selectParametersForm.SelectedParameters;
                _visibleColumns = new List<string>(
                    selectParametersForm.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
                RefreshConfiguration();
            }

            // This uses the GUIDs collected before the dialog opened, so rows can be matched again
            // after the grid was rebuilt.
            FilterRowsByCollectedGUIDS();
            TreeViewUtilities.RestoreTreeState(TreeView,_treeStates);
            // After restoring, the saved state is cleared and set to null, so later code does not
            // see a leftover snapshot.
            if (_treeStates!=null)
            {
                _treeStates.Clear();
                _treeStates = null;
            }
        }

        /// <summary>
        /// Both fields point to the same name-keyed collection returned for UserFamilies.OFamily,
        /// so commonParameters is not a separate subset here. Setting both is what the "both null"
        /// checks elsewhere rely on.
        /// </summary>
        private void FillParameters()
        {
            allParameters = oFamily.GetAllParameterAsParameterInfo(UserFamilies.OFamily, true);
            commonParameters = allParameters;
        }

        /// <summary>
        /// A null or empty tmpFileName writes to the shared selectedParametersFileName. Any other
        /// value writes to that name instead. LoadSelectedParameters only reads the shared name.
        /// </summary>
        public void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string tmpFileName = "")
        {
            if (string.IsNullOrEmpty(tmpFileName))
            {
                AppDomainUtils.ApplicationData.SerializeXml(selectedParameters, SB_CommonControlers.selectedParametersFileName);
            }
            else
            {
                AppDomainUtils.ApplicationData.SerializeXml(selectedParameters, tmpFileName);
            }
        }
        /// <summary>
        /// Reads the saved selection and drops entries whose name is not a key in allParameters.
        /// Each kept entry gets its FamilyParam from the current entry of the same name, and the
        /// result is written back. Example: saved [A,B,C] with a family that has A and C returns
        /// [A,C] and rewrites the file. Null from deserialization is returned as null, and any
        /// exception returns an empty list.
        /// </summary>
        public List<ParameterInfo> LoadSelectedParameters()
        {
            try
            {
                if (allParameters == null)
                {
                    FillParameters();
                }
                var selectedParameters = (List<ParameterInfo>)AppDomainUtils.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SB_CommonControlers.selectedParametersFileName);
                // If allParameters is still null after FillParameters, or the list is empty, it is
                // returned unchanged and the file is not rewritten.
                if(selectedParameters!=null&&selectedParameters.Count>0 && allParameters != null)
                {
                    // Removals are gathered first and applied in a second loop. Removing from
                    // selectedParameters while the foreach walks it would throw
                    // InvalidOperationException.
                    List<ParameterInfo> removedParameters = new List<ParameterInfo>();
                    foreach (var item in selectedParameters)
                    {
                        if (!allParameters.ContainsKey(item.Name))
                            removedParameters.Add(item);
                        else item.FamilyParam = allParameters[item.Name].FamilyParam;

                    }
                    if (removedParameters != null && removedParameters.Count > 0)
                        foreach (var item in removedParameters)
                        {
                            selectedParameters.Remove(item);
                        }

                    // The file is rewritten whenever the list is non-empty, even if nothing was
                    // removed.
                    SaveSelectedParameters(selectedParameters);
                }
                return selectedParameters;
            }
            catch
            {
                return new List<ParameterInfo>();
            }
        }

        /// <summary>
        /// Raises BeforeConfigure, then resets ConfigureGroupingOK so it stays false if the dialog
        /// is cancelled. The filter and its selection come from the controller through out
        /// parameters and go to the dialog with the button's text. On OK, the tree is rebuilt
        /// between CollectUiData and SetUiData. AfterConfigure gets the original sender, while
        /// AfterConfigureQuantity gets `_dataTable` as its sender.
        /// </summary>
        protected override void buttonConfigureGrouping_Click(object sender, EventArgs e)
        {
            if (BeforeConfigure != null)
            {
                BeforeConfigure(sender, e);
            }

            ConfigureGroupingOK = false;
            _controler.GetFilter(out _filter, out _filterSelected);
            var configureForm = new FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);
            configureForm.ShowDialog();

            if (configureForm.DialogResult == DialogResult.OK)
            {
                CollectUiData();
                // `_groupFields` is also what ColorCels compares column names against when it
                // paints subcategory cells.
                _groupFields = _filter.DeserializeSelected().Fields; //Recollect
                UpdateTree();
                ConfigureGroupingOK = true;
                if (AfterConfigure != null)
                {
                    AfterConfigure(sender, e);
                }
                if (AfterConfigureQuantity != null)
                {
                    AfterConfigureQuantity(_dataTable, e);
                }
                SetUiData();
            }
        }
        /// <summary>
        /// A full refresh. It reloads the checked selection, rebuilds the column list, and runs
        /// Init with that explicit list. The sort/filter is applied again afterwards, so it acts on
        /// the rebuilt grid, and only when both controllers exist.
        /// </summary>
        public void RefreshConfiguration()
        {
            this._selectedParametersInfoList = LoadSelectedParameters();
            if (allParameters == null && commonParameters == null)
            {
                FillParameters();
            }
            _visibleColumns = new List<string>(
                    _selectedParametersInfoList.Select(x => x.Name));
            AddSpecialColumns();
            Init(_uiApp, _dataTable, _visibleColumns, _controler);
            if (this.ConfigurationController!=null && this.ConfigurationController.SortFilterController!=null)
                this.ConfigurationController.SetSortFilter();

        }
        /// <summary>
        /// This overload updates the selection and column list but does not call Init. It applies
        /// sort/filter from sfsPath only when that file exists. Otherwise the current sort/filter
        /// is left as it is.
        /// </summary>
        public void RefreshConfiguration(string sfsPath)
        {
            this._selectedParametersInfoList = LoadSelectedParameters();
            _visibleColumns = new List<string>(
                    _selectedParametersInfoList.Select(x => x.Name));

            AddSpecialColumns();
            if (this.ConfigurationController != null && this.ConfigurationController.SortFilterController != null)
                if (System.IO.File.Exists(sfsPath))
                    this.ConfigurationController.SetSortFilter(sfsPath);

        }

        /// <summary>
        /// Colors and locks cells using each row's FamilyTypeInfo, taken from a hidden object
        /// column. Later style writes to the same cell override earlier ones, so the order of the
        /// blocks below sets which color wins. The outer catch ends the whole pass quietly on any
        /// exception, and cells already painted keep their style.
        /// </summary>
        private void ColorCels()
        {
            try
            {
                foreach (DataGridViewColumn column in dataGridView.Columns)
                {
                    // && binds tighter than ||, so the test reads as (editable and visible) or
                    // (type, family or category column). The three name columns are therefore
                    // handled even when hidden or read-only.
                    if (!column.ReadOnly && column.Visible || (column.Name.Equals(GlobalConstants.ColumnName_TypeName) || column.Name.Equals(GlobalConstants.ColumnName_FamilyName) || column.Name.Equals(GlobalConstants.ColumnName_Category)))
                    {
                        foreach (DataGridViewRow row in dataGridView.Rows)
                        {
                            FamilyTypeInfo familyTypeInfo = (FamilyTypeInfo)row.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;
                            // Rows whose type creates subcategories get the subcategory color on
                            // columns that are grouping fields, including name columns. Parameter
                            // columns may have that color replaced below.
                            if (familyTypeInfo != null && familyTypeInfo.createSubcategories)
                            {
                                if (_groupFields.Any(x => x == column.Name))
                                {
                                    row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_CreateSubCategories;
                                }
                            }
                            // Parameter columns take this branch. The type, family and category
                            // columns only get the text-color rules in the else branch.
                            if (!column.Name.Equals(GlobalConstants.ColumnName_TypeName) && !column.Name.Equals(GlobalConstants.ColumnName_FamilyName) && !column.Name.Equals(GlobalConstants.ColumnName_Category))
                            {
                                // The match is by display name or by GUID-based name. A shared
                                // match is dropped when the table also has a column under its GUID
                                // name. That stops a plain-named column from being tied to a
                                // shared parameter that has its own column, and the fallbacks
                                // below are tried instead.
                                ParameterData parameterData = familyTypeInfo == null ? null : familyTypeInfo.typeParamsCurrent.Find(x => x.ParameterName == column.Name || x.ParameterNameGuid == column.Name);
                                if (parameterData != null && !string.IsNullOrWhiteSpace(parameterData.Guid) && _dataTable.Columns.Contains(parameterData.ParameterNameGuid))
                                {
                                    parameterData = null;
                                }
                                // The fallbacks are the row's family-parameter list (by either
                                // name) and then the type parameters by GUID name only. If
                                // familyTypeInfo is null, the second lookup throws, the inner
                                // catch hides it, and the cell is treated as having no parameter.
                                if (parameterData == null)
                                {
                                    try
                                    {
                                        var params1 = row.Cells[GlobalConstants.ColumnName_ZALTEZAFamilyParameters].Value as List<ParameterData>;
                                        if (!params1.IsNullOrEmptyIList())
                                        {
                                            parameterData = params1.Find(x => x.ParameterName == column.Name || x.ParameterNameGuid == column.Name);
                                        }
                                        if (parameterData == null)
                                        {
                                            parameterData = familyTypeInfo.typeParamsCurrent.Find(x => x.ParameterNameGuid == column.Name);
                                        }
                                    }
                                    catch { }

                                }
                                if (parameterData != null)
                                {
                                    // A parameter flagged missingParam is painted and locked
                                    // first. The state colors in the else below are then skipped,
                                    // though the formula, formula-action and read-only rules
                                    // further down still run.
                                    if (parameterData.parameterState!=null && parameterData.parameterState.missingParam)
                                    {
                                        row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_missingParameter;
                                        row.Cells.Cell(column.Name, true).ReadOnly = true;
                                    }
                                    else
                                    {
                                        // A shared parameter marked CreateShared gets the
                                        // new-shared color. A shared parameter that is only
                                        // modified gets the modified color.
                                        if (parameterData.isShared
                                            && parameterData.parameterState != null
                                            && (parameterData.parameterState.parameterStatus == ActionStatus.CreateShared
                                            || parameterData.parameterState.modified))
                                        {
                                            if (parameterData.parameterState.parameterStatus == ActionStatus.CreateShared)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_newSharedParameter;
                                            }
                                            else if (parameterData.parameterState != null && parameterData.parameterState.modified)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_modifiedParameter;
                                            }
                                        }
                                        else if (parameterData.parameterState != null && (parameterData.parameterState.parameterStatus == ActionStatus.CreateFamilyParameter
                                            || parameterData.parameterState.modified
                                            || parameterData.parameterState.lockParameter
                                            || parameterData.parameterState.replaceParam))
                                        {
                                            // This branch does not check isShared. A shared
                                            // parameter with lockParameter or replaceParam set,
                                            // but not CreateShared or modified, lands here and
                                            // gets the modified color. CreateFamilyParameter gets
                                            // the new-parameter color.
                                            if (parameterData.parameterState.parameterStatus == ActionStatus.CreateFamilyParameter)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_newParameter;
                                            }
                                            else if (parameterData.parameterState.replaceParam)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_modifiedParameter;
                                            }
                                            else if (parameterData.parameterState.modified || parameterData.parameterState.lockParameter)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_modifiedParameter;
                                            }
                                        }
                                        else if ((!parameterData.isShared &&
                                                 (
                                                 !parameterData.ParameterIsInstance && parameterData.parameterState == null ||
                                                 !parameterData.ParameterIsInstance && parameterData.parameterState!=null && parameterData.parameterState.parameterStatus == ActionStatus.NONE && parameterData.parameterState.renamedParameter
                                                 || !parameterData.ParameterIsInstance && parameterData.parameterState!=null && parameterData.parameterState.parameterStatus == ActionStatus.ChangeValue && parameterData.parameterState.changedValue
                                                 || !parameterData.ParameterIsInstance && parameterData.parameterState != null && parameterData.parameterState.parameterStatus == ActionStatus.NONE && parameterData.parameterState.changedValue
                                                 || !parameterData.ParameterIsInstance && parameterData.parameterState != null && parameterData.parameterState.parameterStatus == ActionStatus.RenameParameter && parameterData.parameterState.renamedParameter
                                                 ) 
                                            ) 
                                            || (!parameterData.ParameterIsInstance && parameterData.parameterState != null 
                                            && parameterData.parameterState.parameterStatus == ActionStatus.NONE 
                                            && !parameterData.parameterState.changedValue 
                                            && !parameterData.parameterState.missingParam 
                                            && !parameterData.parameterState.modified
                                            && !parameterData.parameterState.newParameter
                                            && !parameterData.parameterState.renamedParameter
                                            && (parameterData.parameterState.oldParameterName == null
                                            || (parameterData.parameterState.oldParameterName != null && parameterData.parameterState.oldParameterName.Count == 0))) 
                                            )
                                        {
                                            // Reached for type (non-instance) parameters. Either
                                            // they are non-shared with no state or only a renamed
                                            // or changed-value state, or they are shared or not
                                            // but have an entirely clean state. So a clean shared
                                            // type parameter gets the family or type color here,
                                            // not the shared color. Family parameters also take
                                            // their read-only flag.
                                            if (parameterData.IsFamilyParameter)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_FamilyParameter;
                                                row.Cells.Cell(column.Name, true).ReadOnly = parameterData.isReadOnly;
                                            }
                                            else
                                                row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_typeParameter;
                                        }
                                        else if ((parameterData.parameterState==null && parameterData.isShared) 
                                            || (parameterData.parameterState != null && parameterData.isShared && parameterData.parameterState.parameterStatus == ActionStatus.NONE && parameterData.parameterState.renamedParameter)
                                            )
                                        {
                                            // Only shared parameters that failed the tests above
                                            // come here, such as an instance parameter with no
                                            // state or only renamed. Instance non-shared
                                            // parameters with no state match no branch and keep
                                            // their default color.
                                            row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_sharedParameter;
                                        }
                                    }
                                   
                                   
                                    // A changed value turns the text to the changed color. For
                                    // shared parameters it also resets the background to the
                                    // shared color, replacing a new or modified color set above.
                                    if (parameterData.parameterState!=null && !parameterData.parameterState.missingParam && parameterData.parameterState.changedValue)
                                    {
                                        row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_changedValue;
                                        if (parameterData.isShared)
                                        {
                                            row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_sharedParameter;
                                        }

                                    }
                                    // Unless flagged missing, formula-driven parameters take the
                                    // formula background and show the formula as the tooltip. This
                                    // overrides every background set above.
                                    if (parameterData.IsDeterminedByFormula)
                                    {
                                        if (parameterData.parameterState==null ||(parameterData.parameterState!=null && !parameterData.parameterState.missingParam))
                                        {
                                            row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_definedByFormula;
                                            row.Cells.Cell(column.Name, true).ToolTipText = parameterData.Formula;
                                        }
                                        
                                        
                                    }
                                    if(parameterData.parameterState != null)
                                    {
                                        // Pending formula additions or removals override the
                                        // formula color with the modified color. Only AddFormula
                                        // also sets the changed-value text color.
                                        if(parameterData.parameterState.parameterStatus==ActionStatus.AddFormula || parameterData.parameterState.parameterStatus == ActionStatus.DeleteFormula)
                                        {
                                            row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_modifiedParameter;
                                            if (parameterData.parameterState.parameterStatus == ActionStatus.AddFormula)
                                            {
                                                row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_changedValue;
                                            }
                                        }
                                    }
                                    // ElementId storage, FamilyType or Material parameter types,
                                    // and that single built-in parameter are always locked. Their
                                    // text is greyed unless the value was changed.
                                    try
                                    {
                                        if (parameterData.BuiltInStorageType==StorageType.ElementId)
                                        {
                                            row.Cells.Cell(column.Name, true).ReadOnly = true;
                                            if (parameterData.parameterState==null || (parameterData.parameterState != null && !parameterData.parameterState.changedValue))
                                            {
                                                row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_readOnlyValue;
                                            }
                                           

                                        }
                                        else if (parameterData.BuiltInParameterType==ParameterType.FamilyType|| parameterData.BuiltInParameterType == ParameterType.Material)
                                        {
                                            row.Cells.Cell(column.Name, true).ReadOnly = true;
                                            if (parameterData.parameterState == null || (parameterData.parameterState != null && !parameterData.parameterState.changedValue))
                                            {
                                                row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_readOnlyValue;
                                            }
                                        }
                                        else if (parameterData.BuiltInParam == BuiltInParameter.RBS_FAMILY_CONTENT_PART_ID)
                                        {
                                            row.Cells.Cell(column.Name, true).ReadOnly = true;
                                            if (parameterData.parameterState == null || (parameterData.parameterState != null && !parameterData.parameterState.changedValue))
                                            {
                                                row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_readOnlyValue;
                                            }
                                        }
                                        // A formula-driven cell is locked unless flagged missing
                                        // or changed. Its text is greyed only when the formula is
                                        // non-blank and fails ValidateFormula.
                                        if (parameterData.IsDeterminedByFormula)
                                        {
                                            if (parameterData.parameterState==null ||(parameterData.parameterState!=null && !parameterData.parameterState.missingParam && !parameterData.parameterState.changedValue))
                                            {
                                                if (parameterData.parameterState == null || (parameterData.parameterState != null && !parameterData.parameterState.missingParam))
                                                {
                                                    row.Cells[column.Name].ReadOnly = true;
                                                    if (!string.IsNullOrWhiteSpace(parameterData.Formula) &&! CommonFunctions.CommonFunctions.ValidateFormula(parameterData.Formula))
                                                    {
                                                        row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_readOnlyValue;
                                                    }
                                                }
                                                
                                            }
                                                                                       
                                        }
                                    }
                                    catch { }

                                }
                                else
                                {
                                    // No parameter was found for this row's family under this
                                    // column's name, so the cell gets the no-parameter color and
                                    // is locked.
                                    row.Cells.Cell(column.Name, true).Style.BackColor = GlobalConstants.Color_noParameter;
                                    row.Cells.Cell(column.Name, true).ReadOnly = true;
                                }
                            }
                            else if (familyTypeInfo != null)
                            {
                                // Name columns only get the changed-value text color, for a
                                // renamed family, a changed category or a renamed type.
                                if (column.Name.Equals(GlobalConstants.ColumnName_FamilyName))
                                {
                                    if(familyTypeInfo.renamedFamily)
                                    {
                                        row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_changedValue;
                                    }
                                    
                                }
                                if (column.Name.Equals(GlobalConstants.ColumnName_Category))
                                {
                                    if(familyTypeInfo.changeCategory)
                                    {
                                        row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_changedValue;
                                    }
                                    
                                }
                                if (column.Name.Equals(GlobalConstants.ColumnName_TypeName))
                                {
                                    if(familyTypeInfo.renamedType)
                                    {
                                        row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_changedValue;
                                    }
                                    try
                                    {
                                        // A type whose status is AddType also gets the
                                        // changed-value text color. A failed cast or lookup of the
                                        // hidden type column is swallowed, so the rest of the row
                                        // is still painted.
                                        var currentType=(oType)row.Cells[GlobalConstants.ColumnName_AGAoType].Value;
                                        if(currentType!=null && currentType.TypeStatus!=null && currentType.TypeStatus.action == ActionStatus.AddType)
                                        {
                                            row.Cells.Cell(column.Name, true).Style.ForeColor = GlobalConstants.Color_changedValue;
                                        }
                                    }
                                    catch { }
                                   
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
