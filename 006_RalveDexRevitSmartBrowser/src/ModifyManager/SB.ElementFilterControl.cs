/*
 * The file adapts three base components for the browser. The first is a field-filter control whose
 * list views keep at least one field checked, falling back to the field tagged "Category", and
 * keep the "Common" group checked. The second is a sort/filter controller that loads a saved sort
 * and row filter set into a bid browser. The third is a pick-item dialog that rebuilds its base
 * form's layout around a category combo box, a grid and a button row. In that dialog the
 * constructor stores a dictionary of tables keyed by caption, and FillComboBox lists the keys and
 * selects the first, which through SelectedIndexChanged binds that table to the grid. The
 * _isLoaded flag is cleared around every grid rebind so that selection events raised during
 * binding leave the Select checkboxes alone.
 */
using System;
using System.Windows.Forms;
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;
using RalveDex.Revit.Extentions.Common.Controls.Modify2;
using RalveDex.Revit.Extentions.Common.Controls.Modify2.Controllers;
using RalveDex.Revit.Extentions.Common.Forms;
using System.Collections.Generic;
using System.Linq;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    /// <summary>
    /// Field-filter control that overrides the base list-view handlers to enforce check rules, and
    /// overrides the field-filling step to order and group the fields.
    /// </summary>
    public class SB_ElementFilterControl : ElementFilterControlModify2
    {
        /// <summary>
        /// ItemCheck fires before the check state changes, so CheckedItems still includes the item
        /// being toggled. Checking an item makes it the only selected one. For the "Category" item,
        /// unchecking it when it is the last checked item is vetoed. For any other tagged item,
        /// unchecking the last checked item checks the "Category" item instead. Items without a
        /// string tag are ignored, and exceptions are swallowed.
        /// </summary>
        public override void listViewFields_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            try
            {
                // Selection is cleared first, so at most the newly checked item ends up selected.
                foreach (ListViewItem item in listViewFields.SelectedItems)
                    item.Selected = false;

                // CurrentValue Unchecked means the item is being checked now. Nothing happens
                // before the base control sets _isLoaded, so checks applied while the list is
                // filled leave the selection alone.
                if (e.CurrentValue == CheckState.Unchecked && _isLoaded)
                    listViewFields.Items[e.Index].Selected = true;
                else if (_isLoaded)
                {
                    var tag = listViewFields.Items[e.Index].Tag as string;
                    if (!String.IsNullOrWhiteSpace(tag))
                    {
                        if (tag == "Category")
                        {
                            // Overriding NewValue cancels the uncheck. For example, if only
                            // "Category" is checked and the user clears it, the box stays ticked.
                            if (e.NewValue == CheckState.Unchecked)
                                if (listViewFields.CheckedItems.Count == 1)
                                    e.NewValue = CheckState.Checked;
                        }
                        else
                        {
                            // A count of 1 here means the toggled item is the only checked one,
                            // because the change has not yet been applied.
                            if(listViewFields.CheckedItems.Count == 1)
                                if (e.NewValue == CheckState.Unchecked)
                                {
                                    ListViewItem categoryItem = null;
                                    // Scans every item and keeps the last one tagged "Category";
                                    // if there is none, nothing is checked.
                                    foreach (ListViewItem item in listViewFields.Items)
                                    {
                                        var itemTag = item.Tag as string;
                                        if (!String.IsNullOrWhiteSpace(itemTag))
                                        {
                                            if (itemTag == "Category")
                                            {
                                                categoryItem = item;
                                            }
                                        }
                                    }
                                    if (categoryItem != null)
                                    {
                                        // Setting Checked raises ItemCheck again, this time for
                                        // the "Category" item. That item goes from unchecked, so
                                        // the branch above makes it the selected item.
                                        listViewFields.Items[listViewFields.Items.IndexOf(categoryItem)].Checked = true;
                                    }
                                }
                        }
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Any selection change refreshes the move-button state through the base SetMoveButtons.
        /// </summary>
        public override void listViewFields_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
        {
            SetMoveButtons();
        }

        /// <summary>
        /// ItemChecked fires after the change. The group tagged "Common" cannot be unchecked: it is
        /// re-checked, and the method returns without refreshing fields. That re-check raises this
        /// handler again, and the same branch returns at once. For any other group the fields are
        /// refreshed, and if no field is left checked, the "Category" field is checked. Exceptions
        /// are swallowed.
        /// </summary>
        public override void listViewGroups_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            try
            {
                if (_isLoaded)
                {
                    var tag = e.Item.Tag as string;
                    if (!String.IsNullOrWhiteSpace(tag))
                    {

                        if (tag == "Common")
                        {
                            if (!e.Item.Checked)
                                e.Item.Checked = true;
                            // Returning here skips RefreshFieldData for the "Common" group on both
                            // its uncheck and its re-check.
                            return;
                        }
                    }
                    // The checked-field count below is read only after RefreshFieldData has run
                    // for the toggled group.
                    RefreshFieldData(e.Item);
                    if (listViewFields.CheckedItems.Count == 0)
                    {
                        // Same fallback as in the ItemCheck handler: the last item tagged
                        // "Category" is checked when nothing else is.
                        ListViewItem categoryItem = null;
                        foreach (ListViewItem item in listViewFields.Items)
                        {
                            var itemTag = item.Tag as string;
                            if (!String.IsNullOrWhiteSpace(itemTag))
                            {
                                if (itemTag == "Category")
                                {
                                    categoryItem = item;
                                }
                            }
                        }
                        if (categoryItem != null)
                        {
                            listViewFields.Items[listViewFields.Items.IndexOf(categoryItem)].Checked = true;
                        }
                    }
                }
            }
            catch
            {}
        }

        /// <summary>
        /// Fills the field list by group. When "Common" is among the selected groups, "Path" and
        /// then "Category" are added first so they lead the list, followed by every field of the
        /// "Common" group and then every field of "Selected Parameters". Without "Common", only
        /// "Selected Parameters" fields are added. With neither group selected, nothing is added.
        /// </summary>
        public override void FillFieldsListView(ElementFilter filter,
            ElementFilterSelected filterSelected)
        {
            if (filterSelected.Groups.Any(x => x == "Common"))
            {
                var pathField = filter.GetField("Path");
                var categoryField = filter.GetField("Category");
                AddFieldEPP2(pathField);
                AddFieldEPP2(categoryField);
                if (filterSelected.Groups.Any(x => x == "Common"))
                {
                    // "Path" and "Category" also belong to this group, but AddFieldEPP2 adds a
                    // field only when ContainsField reports it absent.
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Common"))
                        {
                            if (field.Name != "Path" || field.Name != "Category")
                            {
                                AddFieldEPP2(field);
                            }
                        }
                    }
                }

                if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
                {
                    foreach (var field in filter.Fields)
                    {
                        if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                        {
                            AddFieldEPP2(field);
                        }
                    }
                }
            }
            else if (filterSelected.Groups.Any(x => x == "Selected Parameters"))
            {
                foreach (var field in filter.Fields)
                {
                    if (field.GroupCollection.Any(x => x == "Selected Parameters"))
                    {
                        AddFieldEPP2(field);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a field once. The flag passed to AddNewField is true only for names listed in
        /// _filterSelected.Fields. The second test runs after the first add, so a field already
        /// added through the first branch is checked for again before any second add.
        /// </summary>
        public override void AddFieldEPP2(Field field)
        {
            if (_filterSelected.Fields.Any(x => x == field.Name) && !ContainsField(field.Name))
            {
                AddNewField(field, true);
            }
            if (!ContainsField(field.Name))
            {
                AddNewField(field, false);
            }
        }
    }

    /// <summary>
    /// Sort/filter controller for the bid browser; appSubFolder is handed unchanged to the base
    /// controller.
    /// </summary>
    public class SB_SortFilterContr : SortFilterController2
    {
        public SB_SortFilterContr(string appSubFolder) : base(appSubFolder) { }

        /// <summary>
        /// Loads a sort/filter set by category and serialization name. It copies Sort, RowFilter
        /// and RowFilterGrid into the browser, then calls CollectUiData and SetUiData in that
        /// order. A null result leaves the browser untouched. Exceptions are swallowed, so a
        /// failure partway keeps whatever properties were already assigned.
        /// </summary>
        public void SetSortAndFilter(ref SB_BidBrowser2 bidBrowser, string categoryName, string serializationName)
        {
            try
            {
                var sfs = Deserialize(categoryName, serializationName);
                if (sfs != null)
                {
                    bidBrowser.Sort = sfs.Sort;
                    bidBrowser.RowFilter = sfs.RowFilter;
                    bidBrowser.RowFilterGrid = sfs.RowFilterGrid;
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch(Exception)
            {}
        }
        /// <summary>
        /// Same as the overload above, but reads the set from a file path.
        /// </summary>
        public void SetSortAndFilter(ref SB_BidBrowser2 bidBrowser, string sfsPath)
        {
            try
            {
                var sfs = Deserialize(sfsPath);
                if (sfs != null)
                {
                    bidBrowser.Sort = sfs.Sort;
                    bidBrowser.RowFilter = sfs.RowFilter;
                    bidBrowser.RowFilterGrid = sfs.RowFilterGrid;
                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch (Exception)
            {}
        }
    }

    /// <summary>
    /// Dialog for picking a row from one of several tables chosen in a combo box. For the saved
    /// jobs table it can also delete the ticked jobs and show a job's history.
    /// </summary>
    public class FormSelectItem : FormShowData
    {
        /// <summary>
        /// When false, SetMultiSelection keeps at most one row's Select checkbox ticked.
        /// </summary>
        bool _multiSelect = false;
        public bool MultiSelect
        {
            get { return _multiSelect; }
            set { _multiSelect = value; }
        }

        System.Windows.Forms.TableLayoutPanel tableLayoutPanelMain;
        System.Windows.Forms.TableLayoutPanel tableLayoutPanelSuper;
        System.Windows.Forms.ComboBox comboBoxSelectItemCategory;
        System.Windows.Forms.Button buttonDelete;

        System.Windows.Forms.Button buttonShowHistory;
        public Button ButtonShowHistory
        {
            get
            {
                return buttonShowHistory;
            }
            set
            {
                buttonShowHistory = value;
            }
        }

        public Button ButtonDelete
        {
            get
            {
                return buttonDelete;
            }
            set
            {
                buttonDelete = value;
            }
        }

        public ComboBox ComboBoxSelectItemCategory
        {
            get
            {
                return comboBoxSelectItemCategory;
            }
            set
            {
                comboBoxSelectItemCategory = value;
            }
        }
        /// <summary>
        /// False while the grid is being rebound. It stays false after construction if the
        /// dictionary is empty, because only the combo handler and the delete path set it to true.
        /// </summary>
        bool _isLoaded = false;

        /// <summary>
        /// The view passed to the constructor; the grid is rebound to it when the saved jobs
        /// category disappears.
        /// </summary>
        System.Data.DataView _emptyDataView = null;

        /// <summary>
        /// Caption-to-table map. Keys fill the combo box, values are bound to the grid, and the key
        /// equal to the localized saved jobs caption enables deleting.
        /// </summary>
        System.Collections.Generic.Dictionary<string, System.Data.DataTable> _filesDictionary = null;

        /// <summary>
        /// Construction order matters. SetFormFields runs on the grid built by the base from
        /// dataView, so that view needs a Select column. RemakeFormDesign creates the combo box and
        /// hooks its handler. The dictionary is stored before FillComboBox, whose first selection
        /// fires the handler that binds the first table to the grid.
        /// </summary>
        public FormSelectItem(
            System.Collections.Generic.Dictionary<string, System.Data.DataTable> filesDictionary,
            System.Data.DataView dataView,
            string capture,
            System.Windows.Forms.DataGridViewSelectionMode selectionMode,
            bool[] columnsVisibilityMatrix,
            int[] columnsWidthsMatrix,
            string[] columnsHeaderTextsMatrix) : base(
                dataView,
            capture,
            selectionMode,
            columnsVisibilityMatrix,
            columnsWidthsMatrix,
            columnsHeaderTextsMatrix,
            true)
        {
            _emptyDataView = dataView;
            SetFormFields();
            _msg.Visible = false;
            Width = 677;
            Height = 300;

            // Grid-level multi-select is turned off; "selection" in this dialog means the Select
            // checkbox column.
            dataGrid.MultiSelect = false;
            dataGrid.SelectionChanged += dataGrid_SelectionChanged;
            
            RemakeFormDesign();

            _filesDictionary = filesDictionary;
            FillComboBox();
        }

        /// <summary>
        /// Detaches the grid and the base button panel and builds a hidden, disabled history button
        /// and a disabled delete button. The button panel is widened to four columns in the order
        /// history, delete, OK, Cancel. Combo (auto height), grid (fills the rest) and buttons
        /// (auto height) are stacked in one column, inside a padded outer panel docked to fill the
        /// form.
        /// </summary>
        private void RemakeFormDesign()
        {
            Controls.Remove(dataGrid);
            Controls.Remove(TableLayoutPanel1);

            buttonShowHistory = new System.Windows.Forms.Button();

            buttonShowHistory.Anchor = ((System.Windows.Forms.AnchorStyles)
                ((System.Windows.Forms.AnchorStyles.Right)));
            buttonShowHistory.AutoSize = true;
            buttonShowHistory.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonShowHistory.Location = new System.Drawing.Point(3, 3);
            buttonShowHistory.MinimumSize = new System.Drawing.Size(80, 0);
            buttonShowHistory.Name = "buttonShowHistory";
            buttonShowHistory.Size = new System.Drawing.Size(80, 23);
            buttonShowHistory.TabIndex = 27;
            buttonShowHistory.Text = Ac.Mui.Localization.GetString("buttonShowHistory");
            buttonShowHistory.UseVisualStyleBackColor = true;
            buttonShowHistory.Click += buttonShowHistory_Click;
            buttonShowHistory.Enabled = false;
            // While hidden, ManageShowHistoryButtonState leaves this button disabled; the
            // ButtonShowHistory property exposes it to callers.
            buttonShowHistory.Visible = false;

            buttonDelete = new System.Windows.Forms.Button();

            buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right)));
            buttonDelete.AutoSize = true;
            buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            buttonDelete.Location = new System.Drawing.Point(3, 3);
            buttonDelete.MinimumSize = new System.Drawing.Size(80, 0);
            buttonDelete.Name = "buttonDelete";
            buttonDelete.Size = new System.Drawing.Size(80, 23);
            buttonDelete.TabIndex = 27;
            buttonDelete.Text = Ac.Mui.Localization.GetString("buttonDelete");
            buttonDelete.UseVisualStyleBackColor = true;
            buttonDelete.Click += buttonDelete_Click;
            buttonDelete.Enabled = false;

            TableLayoutPanel1.Controls.Remove(buttonOK);
            TableLayoutPanel1.Controls.Remove(buttonCancel);

            TableLayoutPanel1.ColumnCount = 4;

            // Two default column styles are appended for the two new buttons so that all four
            // columns have a style.
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            TableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            TableLayoutPanel1.Controls.Add(buttonShowHistory, 0, 0);
            TableLayoutPanel1.Controls.Add(buttonDelete, 1, 0);
            TableLayoutPanel1.Controls.Add(buttonOK, 2, 0);
            TableLayoutPanel1.Controls.Add(buttonCancel, 3, 0);

            this.comboBoxSelectItemCategory = new System.Windows.Forms.ComboBox();
            this.comboBoxSelectItemCategory.Anchor = ((System.Windows.Forms.AnchorStyles)
                ((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxSelectItemCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSelectItemCategory.FormattingEnabled = true;
            this.comboBoxSelectItemCategory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxSelectItemCategory.Location = new System.Drawing.Point(3, 3);
            this.comboBoxSelectItemCategory.Name = "comboBoxSelectItemCategory";
            this.comboBoxSelectItemCategory.Size = new System.Drawing.Size(221, 21);
            this.comboBoxSelectItemCategory.TabIndex = 16;
            this.comboBoxSelectItemCategory.SelectedIndexChanged += comboBoxSelectItemCategory_SelectedIndexChanged;

            this.tableLayoutPanelMain = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelMain.AutoSize = true;
            this.tableLayoutPanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelMain.ColumnCount = 1;
            this.tableLayoutPanelMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelMain.Controls.Add(comboBoxSelectItemCategory, 0, 0);
            this.tableLayoutPanelMain.Controls.Add(dataGrid, 0, 1);
            this.tableLayoutPanelMain.Controls.Add(TableLayoutPanel1, 0, 2);
            this.tableLayoutPanelMain.Location = new System.Drawing.Point(3, 3);
            this.tableLayoutPanelMain.Name = "tableLayoutPanelMain";
            this.tableLayoutPanelMain.RowCount = 3;
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            // Only the grid row takes percent height, so the combo and button rows keep their
            // natural size when the form is resized.
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanelMain.Size = new System.Drawing.Size(400, 390);
            this.tableLayoutPanelMain.TabIndex = 0;

            this.tableLayoutPanelSuper = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanelSuper.AutoSize = true;
            this.tableLayoutPanelSuper.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanelSuper.ColumnCount = 1;
            this.tableLayoutPanelSuper.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Controls.Add(this.tableLayoutPanelMain, 0, 0);
            this.tableLayoutPanelSuper.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanelSuper.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanelSuper.Name = "tableLayoutPanelSuper";
            this.tableLayoutPanelSuper.Padding = new System.Windows.Forms.Padding(8, 8, 8, 2);
            this.tableLayoutPanelSuper.RowCount = 0;
            this.tableLayoutPanelSuper.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanelSuper.Size = new System.Drawing.Size(400, 390);
            this.tableLayoutPanelSuper.TabIndex = 1;
            //
            // FormSelectItem
            //
            this.Controls.Add(this.tableLayoutPanelSuper);
        }

        /// <summary>
        /// Reads the SavedJob object stored in the first selected row's SavedJob column and shows
        /// its history. The button is enabled only when exactly one row is selected, that row's job
        /// folder has a history subfolder and its run date is not blank.
        /// </summary>
        void buttonShowHistory_Click(object sender, EventArgs e)
        {
            var rowsSelected = DgvUtils.GetSelectedRows(dataGrid);

            var row = rowsSelected[0].Cells[GlobalConstants.ColumnName_SavedJob].Value as SavedJob;
            row.ShowHistory();
        }

        /// <summary>
        /// Deletes every ticked saved job, and only while the saved jobs caption is selected and
        /// the user confirms. For each ticked row it removes the matching record, deletes the job's
        /// top files and then its folder. The updated list is serialized once, after all rows are
        /// handled. Then either the saved jobs category is dropped when no jobs remain, or its
        /// table is rebuilt.
        /// </summary>
        void buttonDelete_Click(object sender, EventArgs e)
        {
            if (comboBoxSelectItemCategory != null)
                if (comboBoxSelectItemCategory.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("globalCaptionSavedJobs")))
                {
                    if (MessageBox.Show(
                        Ac.Mui.Localization.GetString("messageAreYouSureDeleteSavedJobs"),
                        CurrentComponent.Component.DisplayName,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Deferred query over all grid rows whose Select cell is true; it is
                        // evaluated when the loop below enumerates it.
                        var checked_records = DgvUtils.GetDataGridViewRows(this.dataGrid).
                            Select(item => new { item, value = (bool)item.Cells[GlobalConstants.ColumnName_Select].Value }).
                            Where(a => a.value).
                            Select(a => a.item);

                        if (checked_records != null)
                        {
                            // Loaded once before the loop so that every removal accumulates in one
                            // object, which is written back after the loop.
                            var existingSavedJobsData = SavedJobsData.GetExistingSavedJobs();
                            foreach (var dgvRow in checked_records)
                            {
                                try
                                {
                                    var fullPath = dgvRow.Cells[GlobalConstants.ColumnName_FullPath].Value as string;
                                    var jobFolder = dgvRow.Cells[GlobalConstants.ColumnName_JobFolder].Value as string;
                                    var jobName = dgvRow.Cells[GlobalConstants.ColumnName_JobName].Value as string;
                                    var originalPath = dgvRow.Cells[GlobalConstants.ColumnName_OriginailFilePath].Value;
                                    SavedJob savedJob = null;
                                    if (existingSavedJobsData != null)
                                        if (existingSavedJobsData.SavedJobs != null)
                                            if (existingSavedJobsData.SavedJobs.Count > 0)
                                            {
                                                // The FullPath cell holds JobOriginalFilePath (see
                                                // FormDataTableForSavedJobsForFormSelectItem), so a
                                                // record matches on job name plus that path. Only
                                                // the first match is removed.
                                                var results = existingSavedJobsData.SavedJobs.
                                                    Where(
                                                      s => s.JobName.Equals(jobName) &&
                                                     s.JobOriginalFilePath.Equals(fullPath)
                                                     );
                                                if (results != null)
                                                    if (results.Count() > 0)
                                                    {
                                                        savedJob = results.First();
                                                    }
                                            }
                                    if (savedJob != null)
                                        existingSavedJobsData.SavedJobs.Remove(savedJob);


                                    // Top files go first; then the whole folder is deleted
                                    // recursively. A failure in either is swallowed, so the
                                    // remaining rows are still processed.
                                    SavedJobsData.DeleteAllTopFilesofSavedJob(jobFolder, jobName);

                                    try
                                    {
                                        System.IO.Directory.Delete(jobFolder, true);
                                    }
                                    catch { }
                                }
                                catch
                                {
                                }
                            }
                            AppDomainUtils.ApplicationData.SerializeXml(existingSavedJobsData,
                                GlobalConstants.File_SavedJobs
                                );
                            // No jobs left: the caption is removed from both the combo box and the
                            // dictionary, and the grid is rebound to the constructor's view with
                            // _isLoaded cleared. The first remaining category is then selected,
                            // which rebinds the grid through the combo handler.
                            if (existingSavedJobsData.SavedJobs.Count == 0)
                            {
                                comboBoxSelectItemCategory.Items.Remove(
                                    Ac.Mui.Localization.GetString("globalCaptionSavedJobs"));
                                _filesDictionary.Remove(Ac.Mui.Localization.GetString("globalCaptionSavedJobs"));
                                _isLoaded = false;
                                this.dataGrid.DataSource = _emptyDataView;
                                _isLoaded = true;
                                if(comboBoxSelectItemCategory.Items.Count > 0)
                                {
                                    comboBoxSelectItemCategory.SelectedIndex = 0;
                                }
                                if (buttonDelete != null)
                                    buttonDelete.Enabled = false;
                            }
                            else
                            {
                                // Rebuilding also drops records whose job file no longer exists
                                // and re-sorts them. The new table is stored back so that
                                // switching categories later shows the updated rows.
                                var savedJobsDataTable = FormDataTableForSavedJobsForFormSelectItem(existingSavedJobsData);
                                _filesDictionary[Ac.Mui.Localization.GetString("globalCaptionSavedJobs")] = savedJobsDataTable;
                                _isLoaded = false;
                                this.dataGrid.DataSource = savedJobsDataTable;
                                _isLoaded = true;
                            }
                        }
                    }
                }
        }

        /// <summary>
        /// Adds the dictionary keys in enumeration order and selects the first. That selection runs
        /// the combo handler, which binds the grid. Delete is enabled when the first key is the
        /// saved jobs caption.
        /// </summary>
        public void FillComboBox()
        {
            if (comboBoxSelectItemCategory != null)
                if (_filesDictionary != null)
                    if (_filesDictionary.Count > 0)
                    {
                        foreach (var knvp in _filesDictionary)
                        {
                            comboBoxSelectItemCategory.Items.Add(knvp.Key);
                        }
                        if (comboBoxSelectItemCategory.Items.Count > 0)
                        {
                            comboBoxSelectItemCategory.SelectedIndex = 0;
                            if (comboBoxSelectItemCategory.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("globalCaptionSavedJobs")))
                            {
                                buttonDelete.Enabled = true;
                            }
                        }

                    }
        }

        /// <summary>
        /// Binds the grid to the default view of the table under the selected caption, with
        /// _isLoaded cleared during the rebind. Delete is enabled only for the saved jobs caption.
        /// </summary>
        void comboBoxSelectItemCategory_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_filesDictionary != null)
                if (_filesDictionary.Count > 0)
                {
                    _isLoaded = false;
                    dataGrid.DataSource = _filesDictionary[comboBoxSelectItemCategory.SelectedItem.ToString()].DefaultView;
                    buttonDelete.Enabled = comboBoxSelectItemCategory.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("globalCaptionSavedJobs"));
                    _isLoaded = true;
                }
        }

        /// <summary>
        /// Enforces the single ticked row once loaded, and always re-evaluates the history button.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, EventArgs e)
        {
            if(_isLoaded)
                SetMultiSelection(sender, true);
            ManageShowHistoryButtonState();
        }

        /// <summary>
        /// The history button is disabled first, so any failure keeps it off. For example, a null
        /// job folder makes Path.Combine throw, and the exception is swallowed. It is enabled only
        /// while visible, and only for exactly one selected row whose job folder contains the
        /// history subfolder and whose run date is not blank.
        /// </summary>
        private void ManageShowHistoryButtonState()
        {
            if (buttonShowHistory != null)
                if (buttonShowHistory.Visible)
                {
                    buttonShowHistory.Enabled = false;
                    try
                    {
                        var rowsSelected = DgvUtils.GetSelectedRows(dataGrid);
                        if (rowsSelected.Count == 1)
                        {
                            if (System.IO.Directory.Exists(System.IO.Path.Combine(rowsSelected[0].Cells[GlobalConstants.ColumnName_JobFolder].Value as string, GlobalConstants.Folder_History)))
                            {
                                if (!string.IsNullOrWhiteSpace(rowsSelected[0].Cells[GlobalConstants.ColumnName_ModificationRunDate].Value as string))
                                {
                                    buttonShowHistory.Enabled = true;
                                }
                            }
                        }
                    }
                    catch { }
                }
        }

        /// <summary>
        /// Acts only when the sender is a grid on a FormShowData whose _isLoded is set. In single
        /// mode every row's Select cell is cleared and the current row's is ticked. For example, if
        /// row 1 is ticked and the user moves to row 3, row 1 becomes false and row 3 true. A null
        /// current cell throws after the clearing loop, so all rows are left unticked.
        /// </summary>
        private void SetMultiSelection(object sender, bool setNewValue)
        {
            try
            {
                var dgv = sender as DataGridView;
                if (dgv != null)
                {
                    var fsd = dgv.FindForm() as FormShowData;
                    if (fsd != null)
                        if (fsd._isLoded)
                        {

                            if (!_multiSelect)
                            {
                                foreach (System.Windows.Forms.DataGridViewRow row in dgv.Rows)
                                {
                                    row.Cells[GlobalConstants.ColumnName_Select].Value = false;
                                }
                                if (setNewValue)
                                    dgv.CurrentCell.OwningRow.Cells[GlobalConstants.ColumnName_Select].Value = true;
                            }
                        }
                }
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Makes the Select checkbox the only editable cell: the grid allows editing, but every
        /// other column is read-only. Rows are selected whole, and the Select column can be sorted
        /// by clicking its header.
        /// </summary>
        private void SetFormFields()
        {
            dataGrid.ReadOnly = false;
            foreach (DataGridViewColumn column in dataGrid.Columns)
                column.ReadOnly = true;
            dataGrid.Columns[GlobalConstants.ColumnName_Select].ReadOnly = false;

            dataGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            dataGrid.Columns[GlobalConstants.ColumnName_Select].SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
        }


        /// <summary>
        /// Builds the saved jobs table with columns in the same order as each row's value array.
        /// Records whose JobOriginalFilePath file is missing are removed from the passed list. The
        /// rest are sorted newest first by that file's last write time, and the sorted list is
        /// assigned back. A null or empty input yields an empty table with all columns. Any
        /// exception returns null.
        /// </summary>
        public static System.Data.DataTable FormDataTableForSavedJobsForFormSelectItem(SavedJobsData savedJobs)
        {
            try
            {
                System.Data.DataTable dt = new System.Data.DataTable();
                dt.Columns.Add(GlobalConstants.ColumnName_SavedJob, typeof(SavedJob));
                dt.Columns.Add(GlobalConstants.ColumnName_FullPath, typeof(string));
                dt.Columns.Add(GlobalConstants.ColumnName_JobFolder, typeof(string));
                dt.Columns.Add(GlobalConstants.ColumnName_OriginailFilePath, typeof(string));
                dt.Columns.Add(GlobalConstants.ColumnName_Select, typeof(bool));
                dt.Columns.Add(GlobalConstants.ColumnName_OriginalFileName, typeof(string));
                dt.Columns.Add(GlobalConstants.ColumnName_JobName, typeof(string));
                dt.Columns.Add(GlobalConstants.ColumnName_Date, typeof(string));
                dt.Columns.Add(GlobalConstants.ColumnName_ModificationRunDate, typeof(string));
                if (savedJobs != null)
                    if (savedJobs.SavedJobs != null)
                        if (savedJobs.SavedJobs.Count > 0)
                        {
                            savedJobs.SavedJobs.RemoveAll(x => !System.IO.File.Exists(x.JobOriginalFilePath));
                            // For example, if job A's file was written after job B's, A becomes
                            // the first row.
                            savedJobs.SavedJobs = savedJobs.SavedJobs.OrderByDescending(x => System.IO.File.GetLastWriteTime(x.JobOriginalFilePath)).ToList();
                            foreach (var savedJob in savedJobs.SavedJobs)
                            {
                                // Checked again because a file can vanish between the pruning
                                // above and this loop.
                                if (System.IO.File.Exists(savedJob.JobOriginalFilePath))
                                {
                                    var jobFolder = System.IO.Path.GetDirectoryName(savedJob.JobOriginalFilePath);
                                    // The Date column shows the write time of the latest job file
                                    // when that file exists, and otherwise the write time of the
                                    // job file itself.
                                    var lastModificationDate = Functions.GetTimestampWithHoursAndMinutes(
                                        System.IO.File.GetLastWriteTime(savedJob.JobOriginalFilePath));
                                    var latestFileofSavedJob = SavedJobsData.GetLatestFileofSavedJob(jobFolder, savedJob.JobName);
                                    if (System.IO.File.Exists(latestFileofSavedJob))
                                    {
                                        lastModificationDate = Functions.GetTimestampWithHoursAndMinutes(
                                        System.IO.File.GetLastWriteTime(latestFileofSavedJob));
                                    }
                                    // The SavedJob object itself is stored in the first column for
                                    // the history button, and Select always starts false.
                                    dt.Rows.Add(
                                        new object[]
                                        {
                                            savedJob,
                                            savedJob.JobOriginalFilePath,
                                            jobFolder,
                                            savedJob.OriginalFilePath,
                                            false,
                                            savedJob.OriginalFileName,
                                            savedJob.JobName,
                                            lastModificationDate,
                                            savedJob.ModificationRunDate
                                        });
                                }
                            }
                        }
                return dt;
            }
            catch
            {
                return null;
            }
        }

    }

}
