/*
 * Helper members for the family-type browser grid. They cover remembering and restoring the grid's
 * scroll position, sort and cell selection around a refill, and gathering selected rows, paths,
 * types and formulas from the selected cells. They also merge newly chosen parameters into
 * _selectedParametersInfoList and save it, mark a parameter for family or shared replacement, open
 * a family file in Revit, and export the visible columns to Excel. Refills end in InitializeData,
 * which rebuilds the data table from a family list, replaces UserFamilies.OFamily, then either
 * initializes the browser or reapplies the configuration. It also restores the tree state saved
 * earlier in _treeStates.
 */
using Ac.Mui;
using RalveDex.ElementExtentions;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Constants;
using RalveDex.Revit.Extentions.Export;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Revit.SmartBrowser;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// Bid browser class, modifyed version
    /// </summary>
    public partial class SB_BidBrowser2 : BidBrowserModify2
    {
        #region functions
        #region functions SortOrder RestoreState SaveState
        /// <summary>
        /// Get and save sort settings
        /// </summary>
        /// <param name="colSort">output name of the sorted column</param>
        /// <param name="order">output string - ascending or descending sorting</param>
        private void GetSortColumnNameAndSortOrder(ref string colSort, ref SortOrder order)
        {
            // Any failure leaves colSort and order as the caller passed them in, so callers should
            // preset sensible defaults.
            try
            {
                DataGridViewColumn sortCol = this.dataGridView.SortedColumn;

                // When the grid is unsorted SortedColumn is null and colSort keeps its incoming
                // value.
                if (sortCol != null)
                {
                    colSort = sortCol.Name;
                }

                try
                {
                    order = this.dataGridView.SortOrder;
                }
                catch
                {
                    // If reading the sort order fails, the grid is reported as unsorted.
                    order = SortOrder.None;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set the view at the previously visible rows and columns
        /// </summary>
        /// <param name="rowIndex">input row index</param>
        /// <param name="columnIndex">input column index</param>
        private void RestoreDataGridViewState(ref int rowIndex, ref int columnIndex, Dictionary<int, List<int>> selectedCellsIndexes)
        {
            // Row, column and selection restores run independently, so a failure in one does not
            // stop the others.
            try
            {
                // Clamps an index past the end to the last row, e.g. rowIndex 50 with 20 rows
                // becomes 19. Because rowIndex is by ref, the caller sees the clamped value.
                if (rowIndex > this.dataGridView.Rows.Count)
                {
                    rowIndex = this.dataGridView.Rows.Count - 1;
                }
                this.dataGridView.FirstDisplayedScrollingRowIndex = rowIndex;
            }
            catch
            {
            }

            // Same clamp for the horizontal position, e.g. 12 with 8 columns becomes 7. An index
            // the grid rejects is ignored by the catch.
            try
            {
                if (columnIndex > this.dataGridView.Columns.Count)
                {
                    columnIndex = this.dataGridView.Columns.Count - 1;
                }
                this.dataGridView.FirstDisplayedScrollingColumnIndex = columnIndex;
            }
            catch
            {
            }

            // The selection is only touched when state was actually saved, so an empty dictionary
            // leaves the grid's own selection alone.
            if (selectedCellsIndexes != null && selectedCellsIndexes.Count > 0)
            {
                try
                {
                    // Deselects the top-left cell so it is not left selected alongside the
                    // restored cells. A grid without rows just throws into the catch.
                    this.dataGridView.Rows[0].Cells[0].Selected = false;
                }
                catch
                {
                }

                // Keys are row indexes and values are column indexes, as built by
                // SaveDataGridViewState. Cells that no longer exist after a refill throw and are
                // skipped one by one.
                foreach (var item in selectedCellsIndexes)
                {
                    if (item.Value != null && item.Value.Count > 0)
                    {
                        foreach (var subItem in item.Value)
                        {
                            try
                            {
                                this.dataGridView.Rows[item.Key].Cells[subItem].Selected = true;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Save the visiwe row and column indexes after filtering
        /// </summary>
        /// <param name="rowIndex">output row index</param>
        /// <param name="columnIndex">output column index</param>
        /// <param name="selectedCellsIndexes">output selected cells indexes</param>
        private void SaveDataGridViewState(out int rowIndex, out int columnIndex, out Dictionary<int, List<int>> selectedCellsIndexes)
        {
            // Out parameters must all be assigned before returning, so the current first displayed
            // row and column are read up front.
            rowIndex = this.dataGridView.FirstDisplayedScrollingRowIndex;
            // Provisional value; it is replaced below when the last displayed column can be found.
            columnIndex = this.dataGridView.FirstDisplayedScrollingColumnIndex;

            selectedCellsIndexes = new Dictionary<int, List<int>>();

            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                // Groups selected cells by row, e.g. cells (2,1), (2,3) and (5,1) give {2: [1, 3],
                // 5: [1]}.
                foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
                {
                    if (!selectedCellsIndexes.ContainsKey(cell.RowIndex))
                    {
                        selectedCellsIndexes.Add(cell.RowIndex, new List<int>());
                    }
                    selectedCellsIndexes[cell.RowIndex].Add(cell.ColumnIndex);
                }
            }
            try
            {
                // Replaces columnIndex with the DisplayIndex of the last column currently on
                // screen. If no column is displayed, GetLastColumn returns null, the access throws
                // and the first displayed index from above is kept.
                DataGridViewColumn lastVisibleColumn = this.dataGridView.Columns.GetLastColumn(DataGridViewElementStates.Displayed, DataGridViewElementStates.None);

                columnIndex = lastVisibleColumn.DisplayIndex;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Invoke a new configuration controller
        /// </summary>
        private void ReinitBrowserData()
        {
            // Without a configuration controller the browser is fully initialized from the stored
            // _uiApp, _dataTable and _controler. Otherwise only the configuration is reapplied,
            // with the combo box items allowed to be cleared.
            if (_configurationController == null)
            {
                InitForBrowser(_uiApp, _dataTable, _controler);
            }
            else
            {
                _configurationController.InvokeConfiguration(true);
            }
        }
        #endregion

        #region  functions GetSelectedRows, GetSelectedRowsParams, RefillData
        /// <summary>
        /// Get selected rows
        /// </summary>
        /// <returns>List of datagridview row objects selected on this form</returns>
        public List<DataGridViewRow> GetSelectedRows()
        {
            try
            {
                // A row with several selected cells is returned once thanks to Distinct; the order
                // follows the grid's SelectedCells enumeration.
                return (from DataGridViewCell cell in this.dataGridView.SelectedCells
                        select cell.OwningRow).Distinct().ToList();
            }
            catch
            {
                // On failure callers receive null, not an empty list.
                return null;
            }
        }

        /// <summary>
        /// Save selected parameters for selected datagridview rows
        /// </summary>
        private void ResaveSelectedParameters(List<ParameterData> addedParameters, bool saveTMP)
        {
            #region parameters for after selection, set column visible, this parameters will be writed
            // Keeps only the first entry per parameter name, e.g. three ParameterData named
            // "Width" from different types collapse to one. Only the local reference is
            // reassigned; the caller's list is unchanged.
            addedParameters = (from p in addedParameters
                               group p by p.ParameterName into g
                               select g.First()).ToList();
            var convertedParameters = ParameterData.ConvertParameterDataToParameterInfo(addedParameters);
            // Nothing is merged or written when the conversion yields null or no entries.
            if (convertedParameters != null && convertedParameters.Count > 0)
            {
                // save the changes
                if (saveTMP)
                {
                    // Both branches merge into _selectedParametersInfoList first, so the in-memory
                    // list grows either way. Only the target differs: the temporary file constant
                    // here, the default location of SaveSelectedParameters below.
                    ResaveSelectedParametersWithCopy(convertedParameters);
                }
                else
                {
                    AddNewParametersToExistingSelectedParameters(convertedParameters);
                    SaveSelectedParameters(_selectedParametersInfoList);
                }
            }
            #endregion
        }

        /// <summary>
        /// Merges, then writes the list to GlobalConstants.File_SelectedParametersTMP. Any
        /// exception from either step is swallowed, so a failed temp save is silent.
        /// </summary>
        private void ResaveSelectedParametersWithCopy(List<ParameterInfo> convertedParameters)
        {
            if (convertedParameters != null && convertedParameters.Count > 0)
            {
                try
                {
                    AddNewParametersToExistingSelectedParameters(convertedParameters);
                    /* User filters for requested parameter names of assembly component or its type */
                    SaveSelectedParameters(_selectedParametersInfoList, GlobalConstants.File_SelectedParametersTMP);
                }
                catch { }
            }
        }

        /// <summary>
        /// Creates the shared list on first use. It appends only parameters whose Name is not
        /// already present, so existing entries and their order win over incoming ones.
        /// </summary>
        private void AddNewParametersToExistingSelectedParameters(List<ParameterInfo> convertedParameters)
        {
            if (_selectedParametersInfoList == null)
            {
                _selectedParametersInfoList = new List<ParameterInfo>();
            }

            var newParameters = from o1 in convertedParameters
                                where !_selectedParametersInfoList.Select(o2 => o2.Name).Contains(o1.Name)
                                select o1;
            _selectedParametersInfoList.AddRange(newParameters);
        }

        /// <summary>
        /// Tree expansion state is captured before anything changes. InitializeData, reached
        /// through RefillData, restores it from _treeStates at its end.
        /// </summary>
        private void RefreshDataGridViewWithNewParameter(List<ParameterData> addedParameters)
        {
            _treeStates = TreeViewUtilities.SaveTreeState(treeView);
            // Same first-per-name reduction as in ResaveSelectedParameters, so repeated names from
            // several selected rows are merged once.
            addedParameters = (from p in addedParameters
                               group p by p.ParameterName into g
                               select g.First()).ToList();
            var convertedParameters = ParameterData.ConvertParameterDataToParameterInfo(addedParameters);
            if (convertedParameters != null && convertedParameters.Count > 0)
            {
                // Inline form of AddNewParametersToExistingSelectedParameters followed by a save
                // to the default location.
                if (_selectedParametersInfoList == null)
                {
                    _selectedParametersInfoList = new List<ParameterInfo>();
                }

                var newParameters = from o1 in convertedParameters
                                    where !_selectedParametersInfoList.Select(o2 => o2.Name).Contains(o1.Name)
                                    select o1;
                _selectedParametersInfoList.AddRange(newParameters);

                SaveSelectedParameters(_selectedParametersInfoList);
            }

            // The grid is refilled even when no new parameter was converted. Passing
            // UserFamilies.OFamily itself makes InitializeData see the same instance and skip
            // clearing it.
            this.RefillData(UserFamilies.OFamily);
        }

        /// <summary>
        /// GetSelectedRows ParentElementTypes for column names
        /// </summary>
        /// <returns>Parameter atrib list</returns>
        private List<ParameterData> GetSelectedRowsParams()
        {
            // For every selected row and every selected column it looks up the row's current type
            // parameter by name or GUID string. The result can hold the same parameter name once
            // per row; callers reduce duplicates afterwards.
            var selectedRows = GetSelectedRows();
            var selectedCols = base.GetSelectedColumns();
            var selectedParameters = new List<ParameterData>();

            foreach (var row in selectedRows)
            {
                // Each row is expected to carry its FamilyTypeInfo object in the
                // ZALTEZACurrentFamilyTypeInfo column.
                FamilyTypeInfo typeInfo = (FamilyTypeInfo)row.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;

                foreach (var col in selectedCols)
                {
                    // look for the value with the key column_name with all of its values
                    ParameterData param = typeInfo.typeParamsCurrent.Find(p => p.ParameterName == col.Name || p.ParameterNameGuid == col.Name);
                    // Columns that are not parameters of this type (path, GUID and similar) find
                    // nothing and are skipped.
                    if (param != null)
                    {
                        selectedParameters.Add(param);
                    }
                }
            }
            return selectedParameters;
        }

        /// <summary>
        /// Set the replacement status of a parameter
        /// </summary>
        /// <param name="paramData">input parameter</param>
        /// <param name="replaceAction">with family oder with shared replacement status</param>
        /// <param name="sharedParametersSettings">settings for resaving replacing shared parameters - for shared parameter with family</param>
        private void SetReplaceParamAction(ParameterData paramData, ActionStatus replaceAction, SharedParametersSettings sharedParametersSettings)
        {
            // Actions other than ReplaceWithFamily and ReplaceWithShared, or a null paramData, do
            // nothing at all.
            try
            {
                if (paramData != null)
                {
                    if (replaceAction == ActionStatus.ReplaceWithFamily || replaceAction == ActionStatus.ReplaceWithShared)
                    {
                        var paramName = paramData.ParameterName;
                        var changedObjects = new List<string>();
                        // One entry per distinct full path among the selected cells, so several
                        // selected types of one family yield a single path.
                        var selectedFamilyPaths = GetFamilyPathsFromSelectedCells();
                        bool changesMade = false;
                        foreach (var familyPath in selectedFamilyPaths)
                        {
                            // All loaded families stored under that path are candidates.
                            var families = UserFamilies.OFamily.Where(f => f.oPath.Equals(familyPath));
                            if (families != null && families.Count() > 0)
                            {
                                foreach (var family in families)
                                {
                                    // Records whether any type of this family has the parameter
                                    // behind the selected column.
                                    bool flag = false;
                                    if (family.Types != null)
                                    {
                                        foreach (var type in family.Types)
                                        {
                                            if (type.Parameters != null)
                                            {

                                                // The parameter is located by the column of the
                                                // first selected cell, matched by name or GUID.
                                                // paramName is used only for the message text.
                                                var selectedParameter = type.Parameters.Find(p => p.ParameterName == this.dataGridView.SelectedCells[0].OwningColumn.Name || p.ParameterNameGuid == this.dataGridView.SelectedCells[0].OwningColumn.Name);

                                                if (selectedParameter != null)
                                                {
                                                    // The modify state is created lazily, so parameters
                                                    // never touched keep a null parameterState.
                                                    if (selectedParameter.parameterState == null)
                                                    {
                                                        selectedParameter.parameterState = new ParamInfoForModifyState();
                                                    }
                                                    // Every matching type's parameter gets the same
                                                    // flag, status and shared settings. A later call
                                                    // overwrites earlier values.
                                                    selectedParameter.parameterState.replaceParam = true;
                                                    selectedParameter.parameterState.parameterStatus = replaceAction;
                                                    selectedParameter.parameterState.sharedParametersSettings = sharedParametersSettings;
                                                    flag = true;
                                                }
                                            }
                                        }
                                    }
                                    // When no type of the family has the parameter, the loop over
                                    // families for this path ends. After a successful update the
                                    // break below ends it too, so at most one family per path is
                                    // changed.
                                    if (!flag)
                                    {
                                        break;
                                    }
                                    // Message entries have the form "FamilyName -> ParameterName"
                                    // and are listed once even if several paths lead to the same
                                    // family name.
                                    if (!changedObjects.Contains(family.oFamilyName + " -> " + paramName))
                                    {
                                        changedObjects.Add(family.oFamilyName + " -> " + paramName);
                                    }
                                    /* Update only the entries in the data table the new parameters or changes of properties in the xml-file stored */
                                    DataManager.UpdateDataTableEntries(ref this._dataTable, family, this._document, UserFamilies, ref _currentDataGridRows);
                                    // Marks that at least one family was updated, which triggers
                                    // the XML description and browser reinit below.
                                    changesMade = true;
                                    break;
                                }
                            }
                        }
                        // Without any updated family, no description is written and the browser is
                        // not reinitialized.
                        if (changesMade)
                        {
                            // The description is built on the object returned by
                            // XMLInformation.DublicateXMLInformation rather than on the
                            // controller's XmlInformation directly.
                            var newXmlInformation = XMLInformation.DublicateXMLInformation(this._xmlController.XmlInformation);
                            string tempStrEdited = string.Empty;
                            // Joins entries with newlines and no trailing one, e.g. ["A -> W", "B
                            // -> W"] gives "A -> W\nB -> W".
                            for (int i = 0; i < changedObjects.Count; i++)
                            {
                                if (i != changedObjects.Count - 1)
                                {
                                    tempStrEdited += changedObjects[i] + "\n";
                                }
                                else
                                {
                                    tempStrEdited += changedObjects[i];
                                }
                            }
                            // The localized message receives a timestamp with hours and minutes
                            // and the joined list of changed entries.
                            string text = string.Format(Localization.GetString("messageModifiedParameters"), CgTraderWeb.Functions.GetTimestampWithHoursAndMinutes(DateTime.Now), tempStrEdited);
                            // When steps is 0 the previous description is discarded. Otherwise the
                            // new text is appended after a blank line.
                            if (this.steps == 0)
                            {
                                newXmlInformation.ModificationDescription = string.Empty;
                            }
                            newXmlInformation.ModificationDescription += "\n\n" + text;
                            var param = new List<ParameterData>() { paramData };
                            // Hands the single changed parameter and the new XML information to
                            // ReininBrowserData with the flags false, true, true.
                            ReininBrowserData(param, newXmlInformation, false, true, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception during the marking or rebuild is shown in an error box titled with
                // the component's display name.
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Open selected file in revit
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        public override void buttonDrawTable_Click(object sender, EventArgs e)
        {
            // Only the row of the first selected cell is used, even when several rows are
            // selected.
            if (this.dataGridView.SelectedCells != null && this.dataGridView.SelectedCells.Count > 0)
            {
                var fullpath = this.dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value.ToString();
                if (!string.IsNullOrEmpty(fullpath))
                {
                    // The file is opened only when it exists on disk and a UI application is
                    // available. With a missing UI application and an existing file nothing
                    // happens.
                    if (File.Exists(fullpath) && _uiApp != null)
                    {
                        try
                        {
                            // Revit opens the file and makes it the active document; errors such
                            // as a failed open are reported below.
                            _uiApp.OpenAndActivateDocument(fullpath);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else if (!File.Exists(fullpath))
                    {
                        // A missing file is reported as information with its path, not as an
                        // error.
                        MessageBox.Show(string.Format(Localization.GetString("messageFileNotFound"), fullpath), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
        }

        /// <summary>
        /// Save data to excel for visible columns
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event object</param>
        public override void buttonExport2Excel_Click(object sender, EventArgs e)
        {
            // Export runs in two passes: first the column schema is built from visible grid
            // columns, then one data row is copied per grid row.
            if (this.dataGridView != null && this.dataGridView.DataSource != null)
            {
                DataTable dataTable = new DataTable();

                // Kopiere die Spaltenstruktur
                foreach (DataGridViewColumn col in this.dataGridView.Columns)
                {
                    if (col.Visible)
                    {
                        // Each visible grid column becomes a column with the same name and the
                        // grid column's value type.
                        dataTable.Columns.Add(col.Name, col.ValueType);

                        // All rows are scanned, and if any row's parameter for this column is
                        // driven by a non-blank formula, one extra string column is added. E.g.
                        // "Width" then gets "Width (Formula)" right after it.
                        foreach (DataGridViewRow row in this.dataGridView.Rows)
                        {
                            var parameterData = ((FamilyTypeInfo)row.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value).typeParamsCurrent.Find(p => p.ParameterName == col.Name || p.ParameterNameGuid == col.Name);
                            if (parameterData != null && parameterData.IsDeterminedByFormula && !string.IsNullOrWhiteSpace(parameterData.Formula))
                            {
                                var newColumnName = string.Format("{0} (Formula)", col.Name);
                                if (!dataTable.Columns.Contains(newColumnName))
                                {
                                    dataTable.Columns.Add(newColumnName, typeof(string));
                                }
                            }
                        }
                    }
                }

                // Kopiere die Zeilen
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    // The same visible-column filter as above keeps the row layout in step with
                    // the schema.
                    DataRow newRow = dataTable.NewRow();

                    foreach (DataGridViewColumn col in this.dataGridView.Columns)
                    {
                        if (col.Visible)
                        {
                            // The displayed cell value is copied as-is under the same column name.
                            newRow[col.Name] = row.Cells[col.Name].Value;
                            var parameterData = ((FamilyTypeInfo)row.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value).typeParamsCurrent.Find(p => p.ParameterName == col.Name || p.ParameterNameGuid == col.Name);
                            if (parameterData != null && parameterData.IsDeterminedByFormula && !string.IsNullOrWhiteSpace(parameterData.Formula))
                            {
                                var newColumnName = string.Format("{0} (Formula)", col.Name);
                                // The formula column is filled only for rows whose parameter has a
                                // formula; other rows keep the column empty (DBNull).
                                if (dataTable.Columns.Contains(newColumnName))
                                {
                                    newRow[newColumnName] = parameterData.Formula;
                                }
                            }
                        }
                    }

                    dataTable.Rows.Add(newRow);
                }

                // The finished table, with visible columns and any formula columns, is passed to
                // the Excel export helper.
                Excel.ExportToExcel(dataTable);
            }
        }

        /// <summary>
        /// Add special column names to the visible columns
        /// </summary>
        protected void AddSpecialColumns()
        {
            // Ensures seven special columns are listed exactly once. Existing order is kept and
            // missing names are appended in the order below, so repeated calls do not add
            // duplicates.
            if (this._visibleColumns == null)
            {
                this._visibleColumns = new List<string>();
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_GUID))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_GUID);
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_FullPath))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_FullPath);
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_PngPath))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_PngPath);
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_DwfxPath))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_DwfxPath);
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo);
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_AGAoType))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_AGAoType);
            }
            if (!this._visibleColumns.Contains(GlobalConstants.ColumnName_ZALTEZAFamilyParameters))
            {
                this._visibleColumns.Add(GlobalConstants.ColumnName_ZALTEZAFamilyParameters);
            }
        }

        /// <summary>
        /// Refill datagridview with new families and its types
        /// </summary>
        /// <param name="families">list with new families</param>
        public void RefillData(List<oFamily> families)
        {
            // A null family list is ignored and the grid keeps its current data.
            if (families != null)
            {
                this.InitializeData(families);
            }
        }

        /// <summary>
        /// Initialize the the data on the form and fill the datagridview
        /// </summary>
        /// <param name="families"></param>
        private void InitializeData(List<oFamily> families)
        {
            // A cancellable marquee progress window stays open for the whole rebuild and is hidden
            // at the end if still shown.
            Ac.Gui.Forms.Progress.Show(Localization.GetString("globalCaptionProceedingData"), true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            Dictionary<string, List<ParameterData>> allParameterDataByParameterName = null;
            // Collects, keyed by parameter name, every ParameterData found across the families;
            // the data table builder uses this map to create parameter columns.
            oFamily.GetAllParameterNamesWithAllParameterDataForThem(families, ref allParameterDataByParameterName, true);
            var currentUserFamilies = new Families()
            {
                OFamily = families
            };
            // The table is built from a temporary Families wrapper around the incoming list,
            // before UserFamilies is replaced.
            var dataTable = DataManager.BuildDataTableWithoutWorker(currentUserFamilies, allParameterDataByParameterName, this._uiApp.ActiveUIDocument.Document, FormModifyFamilies.FamilyTypesAndParameters);
            // The old list is cleared only when it is a different instance. When RefillData passes
            // UserFamilies.OFamily itself, clearing it would empty the data just built from.
            if (this.UserFamilies.OFamily != null && !ReferenceEquals(this.UserFamilies.OFamily, families))
            {
                this.UserFamilies.OFamily.Clear();
            }
            this.UserFamilies.OFamily = families;
            // Runs after the new family list is assigned to UserFamilies.
            FillParameters();
            // First use initializes the whole browser with the new table; later refills keep the
            // existing configuration controller and only reapply its configuration.
            if (this._configurationController == null)
            {
                this.InitForBrowser(this._uiApp, dataTable, this._controler);
            }
            else
            {
                // Stored so ReinitBrowserData can later pass the same table to InitForBrowser.
                this._dataTable = dataTable;
                bool isComboBoxItemsClearable = true;
                // During a Save As with the combo box still showing the select-a-configuration
                // placeholder, its items are kept instead of being cleared.
                if (this._xmlController.SavingAs && this._configurationController.ComboBoxSavedConfiguration.Text.Equals(Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                {
                    isComboBoxItemsClearable = false;
                }
                this._configurationController.InvokeConfiguration(isComboBoxItemsClearable);
                // SavingAs is reset after this one refill, so the exception above applies to a
                // single pass.
                this._xmlController.SavingAs = false;
            }

            // Restores the expansion state captured in RefreshDataGridViewWithNewParameter.
            // _treeStates is not cleared, so later refills restore the same saved state.
            if (_treeStates != null)
            {
                TreeViewUtilities.RestoreTreeState(this.TreeView, _treeStates);
            }

            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }
        }

        /// <summary>
        /// Returns distinct full paths of the selected rows in selection order. Cells whose lookup
        /// throws are skipped.
        /// </summary>
        private List<string> GetFamilyPathsFromSelectedCells()
        {
            var outList = new List<string>();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                try
                {
                    if (cell.OwningRow != null)
                    {
                        var fullpath = (string)cell.OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value;
                        if (!outList.Contains(fullpath))
                        {
                            outList.Add(fullpath);
                        }
                    }
                }
                catch { }
            }
            return outList;
        }

        /// <summary>
        /// Maps each full path to the oType values of selected cells. There is no de-duplication,
        /// so a row with three selected cells adds its type three times.
        /// </summary>
        private Dictionary<string, List<oType>> GetFamilyTypesFromSelectedCells()
        {
            var outDic = new Dictionary<string, List<oType>>();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                try
                {
                    if (cell.OwningRow != null)
                    {
                        var fullpath = (string)cell.OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value;
                        var type = cell.OwningRow.Cells[GlobalConstants.ColumnName_AGAoType].Value as oType;
                        // Rows with a blank path, or whose AGAoType cell does not hold an oType,
                        // are left out.
                        if (type != null && !string.IsNullOrWhiteSpace(fullpath))
                        {
                            if (!outDic.ContainsKey(fullpath))
                            {
                                outDic.Add(fullpath, new List<oType>());
                            }
                            outDic[fullpath].Add(type);
                        }
                    }
                }
                catch { }
            }
            return outDic;
        }

        /// <summary>
        /// Maps each full path to the distinct type names selected under it. A null path makes the
        /// dictionary throw, and the catch skips that cell.
        /// </summary>
        private Dictionary<string, List<string>> GetFamilyPathsAndTypeNamesFromSelectedCells()
        {
            var outDic = new Dictionary<string, List<string>>();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                try
                {
                    if (cell.OwningRow != null)
                    {
                        var fullpath = (string)cell.OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value;
                        // The key is added before the type check, so a path can map to an empty
                        // list when its row carries no FamilyTypeInfo.
                        if (!outDic.ContainsKey(fullpath))
                        {
                            outDic.Add(fullpath, new List<string>());
                        }
                        var typeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;
                        if (typeInfo != null && !outDic[fullpath].Contains(typeInfo.typeName))
                        {
                            outDic[fullpath].Add(typeInfo.typeName);
                        }
                    }

                }
                catch { }
            }
            return outDic;
        }

        /// <summary>
        /// Returns one FamilyTypeInfo per file path and type name pair; the first occurrence in
        /// selection order is kept.
        /// </summary>
        private List<FamilyTypeInfo> GetFamilyTypeInfos()
        {
            var outList = new List<FamilyTypeInfo>();
            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                try
                {
                    if (cell.OwningRow != null)
                    {
                        FamilyTypeInfo typeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;
                        if (typeInfo != null && !outList.Any(x => x.filePath == typeInfo.filePath && x.typeName == typeInfo.typeName))
                        {
                            outList.Add(typeInfo);
                        }
                    }

                }
                catch { }
            }
            return outList;
        }

        /// <summary>
        /// There is no catch here, so a cell whose row lacks a FamilyTypeInfo makes the whole call
        /// fail.
        /// </summary>
        private List<string> GetFormulasFromSelectedCells(ref ParameterData selectedParameter)
        {
            var outList = new List<string>();

            foreach (DataGridViewCell cell in this.dataGridView.SelectedCells)
            {
                FamilyTypeInfo typeInfo = (FamilyTypeInfo)cell.OwningRow.Cells[GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo].Value;
                if (typeInfo != null)
                {
                    // look for the value with the key column_name with all of its values
                    var parameterData = typeInfo.typeParamsCurrent.Find(p => p.ParameterName == cell.OwningColumn.Name || p.ParameterNameGuid == cell.OwningColumn.Name);
                    // selectedParameter is overwritten for every matching cell, so after the loop
                    // it holds the parameter of the last matching cell enumerated.
                    if (parameterData != null)
                    {
                        selectedParameter = parameterData;
                        // Collects each distinct, non-blank formula of formula-driven parameters
                        // only.
                        if (selectedParameter.IsDeterminedByFormula && !string.IsNullOrWhiteSpace(selectedParameter.Formula) && !outList.Contains(selectedParameter.Formula))
                        {
                            outList.Add(selectedParameter.Formula);
                        }
                    }
                }
            }

            if (outList != null && outList.Count > 0)
            {
                // Formulas are sorted with the default string comparer, e.g. ["b", "A"] becomes
                // ["A", "b"]. With no formulas an empty list is returned.
                outList = outList.OrderBy(x => x).ToList();
            }

            return outList;
        }
    }
}
