/*
 * A grid browser that lists family and type rows with user-chosen parameter columns, hides
 * bookkeeping columns, and colours cells by parameter comparison results. InitForBrowser fills the
 * parameter dictionaries, loads the saved column selection (or falls back to the controller
 * defaults), builds _visibleColumns with special columns appended, and then hands over to the base
 * Init. Selecting parameters or reconfiguring grouping captures the GUIDs of the rows shown before
 * the rebuild and filters back to them afterwards. After every data-source change or sort,
 * ColorCels styles the cells and stores colour lists in style tags, which CellPainting draws as
 * vertical stripes.
 */
namespace RalveDex.Revit.SmartBrowser.ProjectManager {
    using RalveDex.ElementExtentions;
    using RalveDex.Revit.Extentions.Common.Controls;
    using RalveDex.Revit.Extentions.Utilities;
    using RalveDex.Revit.SmartBrowser.ModifyManager;
    using RalveDex.Revit.SmartBrowser.XMLDataClases;
    using Autodesk.Revit.UI;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Extends BidBrowserModify2. The constructor wires the handlers that keep the column
    /// visibility, the row filtering and the cell colouring in step with the base grid's refresh
    /// cycle.
    /// </summary>
    public class SB_Reload_BidBrowser2 : BidBrowserModify2 {

        /// <summary>
        /// buttonDrawTable_Click dereferences this label without a check, so it must be assigned
        /// before that handler can run.
        /// </summary>
        public ToolStripStatusLabel MessageLabel { get; set; }

        #region #### Variables
        /// <summary>
        /// The parameters whose names become the visible grid columns. Set by InitForBrowser and by
        /// an accepted parameter dialog.
        /// </summary>
        private List<ParameterInfo> _selectedParametersInfoList;
        /// <summary>
        /// Keyed by parameter name. LoadSelectedParameters drops saved selections whose Name is not
        /// a key here. FillParameters makes commonParameters the same dictionary instance.
        /// </summary>
        public Dictionary<string, ParameterInfo> allParameters;
        public Dictionary<string, ParameterInfo> commonParameters;
        /// <summary>
        /// Its OFamily is read by FillParameters, so it must be set before InitForBrowser, the
        /// parameter button or LoadSelectedParameters first run.
        /// </summary>
        public Families UserFamilies;
        private System.ComponentModel.IContainer components;
        #endregion

        /// <summary>
        /// Columns hidden on every data-source change. ColumnName_ZALTEZAFamilyParameters is not
        /// listed, so it stays visible although AddSpecialColumns adds it.
        /// ColumnName_ZALTEZAOriginalFamily is hidden here but is not added by AddSpecialColumns.
        /// </summary>
        List<string> _hiddenColumns = new List<string> { GlobalConstants.ColumnName_GUID,
                                                         GlobalConstants.ColumnName_FullPath,
                                                         GlobalConstants.ColumnName_PngPath,
                                                         GlobalConstants.ColumnName_DwfxPath,
                                                         GlobalConstants.ColumnName_ZALTEZAOriginalFamily,
                                                         GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo,
                                                         GlobalConstants.ColumnName_AGAoType };
        /// <summary>
        /// GUIDs of the rows the grid showed just before a rebuild. An empty set means
        /// FilterRowsByCollectedGUIDS leaves the rows untouched.
        /// </summary>
        HashSet<string> _currentDataGridRows = new HashSet<string>();

        /// <summary>
        /// InitializeComponent runs first so the designer container exists before the handlers are
        /// attached. The draw-table button is hidden, and failures there are swallowed.
        /// </summary>
        public SB_Reload_BidBrowser2() : base() {
            InitializeComponent();
            try {
                if (this.buttonDrawTable != null) {
                    this.buttonDrawTable.Visible = false;
                }
            } catch (Exception) { }

            // The generic button opens the parameter selection dialog. The
            // BeforeConfigure/AfterConfigure pair brackets the grouping dialog so the rows can be
            // captured before it and re-filtered after it.
            GenericButton.Click += new EventHandler(GenericButton_SelectParameters_Click);
            DataSourceChanged += new EventHandler(SB_BidBrowser2_DataSourceChanged);
            dataGridView.Sorted += new EventHandler(dataGridView_Sorted);
            BeforeConfigure += new EventHandler(bidBrowser_BeforeConfigure);
            AfterConfigure += new EventHandler(bidBrowser_AfterConfigure);
            this.dataGridView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.dataGridView_CellPainting);

            //Remove delete option
            try {
                // Removes the last separator from the grid context menu and hides the delete item.
                // Any exception is swallowed so the constructor still completes.
                int lastIndex = RalveDex.Utilities.GuiControlUtils.GetLastMenuSeparatorIndex(this.cmGrid.Items);
                this.cmGrid.Items.RemoveAt(lastIndex);
                this.menuItemDeleteRows.Visible = false;
            } catch { }
        }

        /// <summary>
        /// Inicilaizacna fucnkcia pre DANDELION okno  
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="dataTable"></param>
        public void InitForBrowser(UIApplication uiApp, DataTable dataTable, BidBrowserControler controler) {
            // Both dictionaries are filled together, so checking both for null limits the fill to
            // the first call.
            if (allParameters == null && commonParameters == null) {
                // na pociatku iba poupluje kolekciu v ktorej je ulozenych viac families a ich parametrov. Plné parametre
                FillParameters();
            }
            //
            //Naplni vybrane parametre ktore su zobrazene v gride
            _selectedParametersInfoList = LoadSelectedParameters();
            //jesli _selectedParametersInfoList je null a  controler != null tak _selectedParametersInfoList sa vytvori
            //z FormDefaultParameters controlera
            if (_selectedParametersInfoList == null && controler != null) {
                // The fallback applies only when the controller is an SB_CommonControlers with a
                // non-empty default list. LoadSelectedParameters returns an empty list, not null,
                // when it throws, so the fallback only follows a null deserialization result.
                var localControler = controler as SB_CommonControlers;
                if (localControler != null && localControler.FormDefaultParameters != null && localControler.FormDefaultParameters.Count > 0) {
                    _selectedParametersInfoList = localControler.FormDefaultParameters;
                }
            }
            //naplni viditeľné column
            if (_selectedParametersInfoList != null) {
                // Column order follows the selection order. For example, [Width, Height] yields
                // visible columns Width, Height, followed by the special columns.
                _visibleColumns = new List<string>(_selectedParametersInfoList.Select(x => x.Name));
            } else {
                _visibleColumns = new List<string>();
            }
            // The special columns are appended after the user's choices so the GUID, path and
            // type-info data reach the grid even though most of them are hidden later.
            AddSpecialColumns();
            // The base Init runs last so it sees the finished _visibleColumns list.
            this.Init(uiApp, dataTable, controler);
        }

        /// <summary>
        /// Opens the family file named in the FullPath cell of the row that owns the first selected
        /// cell. The constructor hides this button, but the override stays callable.
        /// </summary>
        public override void buttonDrawTable_Click(object sender, EventArgs e) {
            if (dataGridView.SelectedCells != null && dataGridView.SelectedCells.Count > 0) {
                this.MessageLabel.Text = "";
                string filePath = dataGridView.SelectedCells[0].OwningRow.Cells[GlobalConstants.ColumnName_FullPath].Value.ToString();
                if (!string.IsNullOrEmpty(filePath)) {
                    // If the file exists but _uiApp is null, nothing happens. Only a missing file
                    // produces the not-found message.
                    if (File.Exists(filePath) && _uiApp != null) {
                        try {
                            _uiApp.OpenAndActivateDocument(filePath);
                        } catch (Exception ex) {
                            MessageBox.Show(ex.Message, this.buttonDrawTable.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                    } else if (!File.Exists(filePath)) {
                        MessageBox.Show(string.Format(Ac.Mui.Localization.GetString("messageFileNotFound"), filePath), this.buttonDrawTable.Text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
            }
        }

        #region ### DANDELION methods ####
        /// <summary>
        /// Skryva special columns v tabulke
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private void SB_BidBrowser2_DataSourceChanged(object sender, EventArgs e) {
            //skry stlpce z _hiddenColumns
            foreach (DataGridViewColumn item in ((DataGridView)sender).Columns) {
                // Visibility is reset for every column on each change, so a column not in
                // _hiddenColumns is shown even if something hid it earlier.
                item.Visible = !_hiddenColumns.Contains(item.Name);
            }
            // The cell styles are rebuilt for the new rows right after the visibility pass, so
            // only columns visible at this point get coloured.
            ColorCels();
        }

        /// <summary>
        /// Zvivraznuje zmenene a pridane hodnoty
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_Sorted(object sender, EventArgs e) {
            // Re-runs the colouring over the rows in their new sorted order.
            ColorCels();
        }

        /// <summary>
        /// odfiltruje ostavajuce riadky z tabulky podla _currentDataGridRows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bidBrowser_AfterConfigure(object sender, EventArgs e) {
            //vymaze riadky ktore nie su zbrazene v gride
            FilterRowsByCollectedGUIDS();
        }

        /// <summary>
        /// Skopiruje guids z grid riadkov ostavajucich po aplikovani dalsich filtrov
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void bidBrowser_BeforeConfigure(object sender, EventArgs e) {
            //2023-09-08 I needed to store current datagridview rows before refreshing
            this.CollectCurrentGridRowsGUIDS();
        }

        /// <summary>
        /// Holds the tree expansion state across the parameter dialog. It is cleared and nulled
        /// after each restore, and the next click assigns a fresh dictionary.
        /// </summary>
        Dictionary<string, TreeState> _treeStates = new Dictionary<string, TreeState>();
        /// <summary>
        /// vymaze TableData a naplni ju novymi parametrami
        /// </summary>
        private void GenericButton_SelectParameters_Click(object sender, EventArgs e) {
            // Makes sure the dictionaries exist before they are passed to the dialog.
            if (allParameters == null && commonParameters == null) {
                FillParameters();
            }
            //2023-11-30 Save tree state to Restore it after SelectParameters
            _treeStates = TreeViewUtilities.SaveTreeState(this.TreeView);
            // The GUIDs are captured before the dialog, so the grid can be filtered back to the
            // same rows whether or not the dialog is accepted.
            this.CollectCurrentGridRowsGUIDS();

            // The dialog's preselection is reloaded from disk (pruned against allParameters), not
            // taken from _selectedParametersInfoList.
            var frmSelectParameters = new SelectElementsForm(allParameters, commonParameters, this.LoadSelectedParameters());
            // The common-parameters checkbox is hidden because commonParameters is the same
            // dictionary as allParameters here.
            frmSelectParameters.CheckBoxCommonParameters.Visible = false;
            frmSelectParameters.ShowDialog();

            // On OK the selection is persisted first, then applied in memory. On cancel the
            // columns stay unchanged, but the filter and the tree restore below still run.
            if (frmSelectParameters.DialogResult == DialogResult.OK) {
                this.SaveSelectedParameters(frmSelectParameters.SelectedParameters);
                _selectedParametersInfoList = frmSelectParameters.SelectedParameters;

                //prida nove hodnoty do visible columns v grid
                _visibleColumns = new List<string>(frmSelectParameters.SelectedParameters.Select(x => x.Name));
                AddSpecialColumns();
            }
            // Consumes the GUIDs collected above and empties the set.
            this.FilterRowsByCollectedGUIDS();
            TreeViewUtilities.RestoreTreeState(this.TreeView, _treeStates);
            if (_treeStates != null) {
                _treeStates.Clear();
                _treeStates = null;
            }
        }

        //2023-11-29 prepisane verzia do BidBrowser
        protected override void buttonConfigureGrouping_Click(object sender, EventArgs e) {
            // BeforeConfigure fires first, so the current row GUIDs are captured before the filter
            // dialog can change the data.
            if (BeforeConfigure != null) BeforeConfigure(sender, e);

            ConfigureGroupingOK = false;
            // Fetches the current and selected filter from the controller into the base fields
            // that the dialog edits.
            _controler.GetFilter(out _filter, out _filterSelected);
            
            var frmFilterConfigure = new FormConfgirueFilterModify2(_filter, _filterSelected, ((Button)sender).Text);
            frmFilterConfigure.ShowDialog();
            // On cancel, ConfigureGroupingOK stays false and the captured GUIDs remain in the set
            // until the next collect clears them.
            if (frmFilterConfigure.DialogResult == DialogResult.OK) {
                CollectUiData();
                // The grouping fields come from the deserialized selected filter. UpdateTree must
                // run after this assignment to use them.
                _groupFields = _filter.DeserializeSelected().Fields;
                UpdateTree();
                ConfigureGroupingOK = true;
                
                // AfterConfigure filters the rows back to the captured GUIDs before quantity
                // listeners receive _dataTable (as the sender) and before the UI data is restored
                // by SetUiData.
                if (AfterConfigure != null) AfterConfigure(sender, e);
                if (AfterConfigureQuantity != null) AfterConfigureQuantity(_dataTable, e);
                this.SetUiData();
            }
        }
        #endregion

        #region ### DANDELION supporting methods ####
        /// <summary>
        /// Clears the set and refills it from every grid row. If the GUID column is absent, the set
        /// stays empty, which disables the later filter. Duplicate GUIDs collapse into one entry.
        /// </summary>
        public void CollectCurrentGridRowsGUIDS() {
            if (_currentDataGridRows == null) {
                _currentDataGridRows = new HashSet<string>();
            }
            if (_currentDataGridRows != null) {
                _currentDataGridRows.Clear();
            }
            foreach (DataGridViewRow row in dataGridView.Rows) {
                // The column check sits inside the loop but does not depend on the row, so the
                // result is all rows or none.
                if (dataGridView.Columns.Contains(GlobalConstants.ColumnName_GUID)) {
                    _currentDataGridRows.Add((string)row.Cells[GlobalConstants.ColumnName_GUID].Value);
                }
            }
        }

        /// <summary>
        /// Runs only when GUIDs were captured. FilterRows gets a predicate that reads each
        /// DataRow's GUID and is true only for captured ones. For example, captured {A,B} and a
        /// rebuilt table with A, B, C gives true for A and B only.
        /// </summary>
        public void FilterRowsByCollectedGUIDS() {
            if (_currentDataGridRows != null && _currentDataGridRows.Count > 0) {
                FilterRows(row => _currentDataGridRows.Contains((string)((DataRow)row)[GlobalConstants.ColumnName_GUID]));
                try {
                    // The set is emptied after use so a stale capture cannot filter a later
                    // refresh.
                    _currentDataGridRows.Clear();
                } catch {
                    _currentDataGridRows = new HashSet<string>();
                }
            }
        }

        //Attention the order of parameters in tmpFileName!
        public void SaveSelectedParameters(List<ParameterInfo> selectedParameters, string tmpFileName = "") {
            // A null or empty name writes the shared default selection file from
            // SB_CommonControlers. Any other name writes that file instead.
            if (string.IsNullOrEmpty(tmpFileName)) {
                RalveDex.Utilities.AppDomainUtils.ApplicationData.SerializeXml(selectedParameters, SB_CommonControlers.selectedParametersFileName);
            } else {
                RalveDex.Utilities.AppDomainUtils.ApplicationData.SerializeXml(selectedParameters, tmpFileName);
            }
        }

        //Attention the order of parameters in tmpFileName!
        public List<ParameterInfo> LoadSelectedParameters() {
            // Any exception, including one from FillParameters or deserialization, yields an empty
            // list.
            try {
                if (this.allParameters == null) {
                    FillParameters();
                }

                // Null is returned unchanged when nothing is stored, and InitForBrowser relies on
                // that null for its fallback.
                List<ParameterInfo> selectedParameters = (List<ParameterInfo>)
                    RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), SB_CommonControlers.selectedParametersFileName);
                if (selectedParameters != null && selectedParameters.Count > 0 && allParameters != null) {
                    // Stale entries are gathered first and removed in a second loop, because
                    // removing while iterating with foreach would throw.
                    List<ParameterInfo> removeList = new List<ParameterInfo>();
                    foreach (var sel in selectedParameters) {
                        if (!allParameters.ContainsKey(sel.Name)) {
                            removeList.Add(sel);
                        }
                    }
                    // For example, saved [Width, Height, Old] with no Old key in allParameters
                    // returns [Width, Height].
                    if (removeList != null && removeList.Count > 0) {
                        foreach (var del in removeList) {
                            selectedParameters.Remove(del);
                        }
                    }
                    //Attention the order of parameters in tmpFileName!
                    SaveSelectedParameters(selectedParameters);
                }
                return selectedParameters;
            } catch {
                return new List<ParameterInfo>();
            }
        }

        /// <summary>
        /// Reads every parameter of UserFamilies.OFamily, passing false to the call. Both public
        /// dictionaries then reference the same result.
        /// </summary>
        private void FillParameters() {
            allParameters = oFamily.GetAllParameterAsParameterInfo(UserFamilies.OFamily, false);
            commonParameters = allParameters;
        }

        /// <summary>
        /// Get selected rows
        /// </summary>
        /// <returns></returns>
        public List<DataGridViewRow> GetSelectedRows() {
            // Derives rows from selected cells, so a partially selected row is included once.
            // Distinct removes the repeats when several cells share a row. Returns null if
            // enumeration throws.
            try {
                return dataGridView.SelectedCells
                    .Cast<DataGridViewCell>()
                    .Select(cell => cell.OwningRow)
                    .Distinct()
                    .ToList();
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Returns every grid row in display order. If enumeration throws, the partial list is
        /// discarded and an empty list is returned.
        /// </summary>
        public List<DataGridViewRow> GetAllRows() {
            var allRows = new List<DataGridViewRow>();
            try {
                foreach (DataGridViewRow row in dataGridView.Rows) {
                    if (row != null) {
                        allRows.Add(row);
                    }
                }
            } catch {
                allRows = new List<DataGridViewRow>();
            }
            return allRows;
        }

        /// <summary>
        /// Unlike GetSelectedRows, this returns only rows selected as whole rows (SelectedRows). It
        /// returns an empty list when none are selected or on error.
        /// </summary>
        public List<DataGridViewRow> GetDataGridViewSelectedRows() {
            var allRows = new List<DataGridViewRow>();
            try {
                if (dataGridView.Rows != null && dataGridView.SelectedRows != null && dataGridView.SelectedRows.Count > 0) {
                    foreach (DataGridViewRow row in dataGridView.SelectedRows) {
                        if (row != null) {
                            allRows.Add(row);
                        }
                    }
                }
            } catch {
                allRows = new List<DataGridViewRow>();
            }
            return allRows;
        }

        /// <summary>
        /// Appends each special column only if it is missing, so repeated calls are harmless and
        /// leave the user's columns first.
        /// </summary>
        protected void AddSpecialColumns() {
            if (_visibleColumns == null) {
                _visibleColumns = new List<string>();
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_GUID)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_GUID);
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_FullPath)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_FullPath);
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_PngPath)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_PngPath);
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_DwfxPath)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_DwfxPath);
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo);
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_AGAoType)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_AGAoType);
            }
            if (!_visibleColumns.Contains(GlobalConstants.ColumnName_ZALTEZAFamilyParameters)) {
                _visibleColumns.Add(GlobalConstants.ColumnName_ZALTEZAFamilyParameters);
            }
        }
        #endregion

        #region ### DANDELION colors ####
        /// <summary>
        /// Zobrazi farebne riadky ktore boli zmenene (viditelne stlpce)
        /// </summary>
        private void ColorCels() {
            // For each row carrying a type-info object, every editable visible column except the
            // type and family names is made read-only and coloured from the matching parameter.
            // Any exception stops the colouring for all remaining rows, and it is swallowed.
            try {
                foreach (DataGridViewRow row in dataGridView.Rows) {

                    // The cast and the column lookup throw if the value is not that type or the
                    // column is missing, which ends the whole pass through the outer catch.
                    oType oTypeInfo = (oType)row.Cells[GlobalConstants.ColumnName_AGAoType].Value;
                    if (oTypeInfo != null) {

                        foreach (DataGridViewColumn cell in dataGridView.Columns) {
                            // The test reads the column's ReadOnly flag, while the line below
                            // changes only the cell. The column stays eligible on the next run.
                            if (!cell.ReadOnly && cell.Visible &&
                                !cell.Name.Equals(GlobalConstants.ColumnName_TypeName) &&
                                !cell.Name.Equals(GlobalConstants.ColumnName_FamilyName)) {

                                row.Cells[cell.Name].ReadOnly = true;
                                // Only the first parameter with a matching name is used. No match
                                // gives the no-parameter colour below.
                                var parameter = oTypeInfo.Parameters.Where(p => p.ParameterName == cell.Name);
                                if (parameter != null && parameter.Count() > 0) {
                                    //2023-08-22 colors in tag to paint half and half by cell level, earlier colors by family/type level
                                    var tmpParam = parameter.FirstOrDefault();
                                    if (tmpParam != null) {
                                        List<Color> cellColors = new List<Color>();
                                        // Shared parameters get the shared colour, and non-shared
                                        // type parameters get the type colour. Non-shared instance
                                        // parameters keep their current back colour.
                                        if (tmpParam.isShared || tmpParam.isShared && (!tmpParam.ParameterIsInstance || tmpParam.ParameterIsInstance)) {
                                            //shared parameter
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_sharedParameter;
                                        } else if (!tmpParam.isShared && !tmpParam.ParameterIsInstance) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_typeParameter;
                                        }
                                        // Each comparison flag overwrites BackColor in this fixed
                                        // order, so the last true flag wins the solid colour,
                                        // while every true flag is also collected for the stripes.
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentParameterNotFound && tmpParam.isShared) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_newSharedParameter;
                                            cellColors.Add(GlobalConstants.Color_newSharedParameter);
                                        } else if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentParameterNotFound && !tmpParam.isShared) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_newParameter;
                                            cellColors.Add(GlobalConstants.Color_newParameter);
                                        }
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentIsInstance) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_changedInstanceType;
                                            cellColors.Add(GlobalConstants.Color_changedInstanceType);
                                        }
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentParameterGroup) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_changedGroup;
                                            cellColors.Add(GlobalConstants.Color_changedGroup);
                                        }
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentParameterType) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_changedParameterType;
                                            cellColors.Add(GlobalConstants.Color_changedParameterType);
                                        }
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentBuiltInParameter) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_changedBuiltInParameter;
                                            cellColors.Add(GlobalConstants.Color_changedBuiltInParameter);
                                        }
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentIsShared) {
                                            row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_changedIsShared;
                                            cellColors.Add(GlobalConstants.Color_changedIsShared);
                                        }
                                        // A changed type value only recolours the text and adds
                                        // nothing to the stripe list.
                                        if (tmpParam.comparisionResult != null && tmpParam.comparisionResult.differentTypeParameterValue) {
                                            row.Cells[cell.Name].Style.ForeColor = GlobalConstants.Color_changedValue;
                                        }
                                        // For example, differentIsInstance plus
                                        // differentParameterGroup gives a Tag of
                                        // [changedInstanceType, changedGroup] and a BackColor of
                                        // changedGroup.
                                        if (cellColors.Count > 0) {
                                            row.Cells[cell.Name].Style.Tag = cellColors;
                                        }
                                    }
                                } else {
                                    // A column with no same-named parameter on this type is marked
                                    // with the no-parameter colour.
                                    row.Cells[cell.Name].Style.BackColor = GlobalConstants.Color_noParameter;
                                }
                            } else {
                                //if compared element has been changed, create new type
                                if (cell.Name.Equals(GlobalConstants.ColumnName_TypeName) && oTypeInfo.comparisionResult != null && oTypeInfo.comparisionResult.typeNotFound) {
                                    // The TypeName cell text is recoloured when the comparison
                                    // reports that the type was not found.
                                    row.Cells[cell.Name].Style.ForeColor = GlobalConstants.Color_changedValue;
                                }
                            }
                        }
                    }


                }
            } catch (Exception) {

            }
        }

        private void dataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e) {
            // Custom painting applies only to data cells whose style has a Tag and that are not
            // selected. Selected cells fall through to default painting, so the selection
            // highlight still shows.
            if (e != null && e.RowIndex >= 0 && e.ColumnIndex >= 0 && e.CellStyle.Tag != null && !e.State.HasFlag(DataGridViewElementStates.Selected)) {
                var tmp2 = (e.CellStyle.Tag as List<Color>);

                if (tmp2 != null && tmp2.Count > 0) {
                    // The cell is split into equal stripes, and the last stripe absorbs the
                    // rounding rest. For example, width 100 with 3 colours gives stripes of 33 at
                    // x 0 and 33, and 34 at x 66.
                    int splitWidth = e.CellBounds.Width / tmp2.Count;
                    int splitRestLastWith = e.CellBounds.Width - (splitWidth * (tmp2.Count - 1));
                    for (int i = 0; i < tmp2.Count; i++) {
                        Color color = (Color)tmp2[i];
                        if (i == tmp2.Count - 1) {
                            e.Graphics.FillRectangle(new SolidBrush(tmp2[i]), new Rectangle(e.CellBounds.X + (splitWidth * i), e.CellBounds.Y, splitRestLastWith, e.CellBounds.Height));
                        } else {
                            e.Graphics.FillRectangle(new SolidBrush(tmp2[i]), new Rectangle(e.CellBounds.X + (splitWidth * i), e.CellBounds.Y, splitWidth, e.CellBounds.Height));
                        }
                        
                    }

                }
                // Only the border and the content are drawn over the stripes. Setting Handled
                // stops the grid from painting its own background on top. A Tag that is not a
                // colour list therefore gets no background at all.
                e.Paint(e.CellBounds, DataGridViewPaintParts.Border | DataGridViewPaintParts.ContentForeground);
                e.Handled = true;
            }
        }
        #endregion

        #region Region: Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // Disposes the designer container only on explicit disposal, then lets the base class
            // release its own resources.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// Do not change the method contents inside the source code editor. The Forms designer might
        /// not be able to load this method if it was changed manually.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion
    }
}
