/*
 * Builds a strip of WinForms controls (a drop-down of saved configurations and Save As, Save,
 * Rename and Delete buttons) and manages named configurations stored as pairs of XML files, one
 * with the Prefix_sp_ prefix and one with the Prefix_sg_ prefix. Opening a configuration copies
 * its pair over the working selected-parameters and grouping files and asks the SB_BidBrowser2
 * instance to refresh. Saving copies the working files back out under the chosen name. Callers
 * construct the class, call Initialize to build the controls, then call InvokeConfiguration to
 * load the grouping data, fill the list and open the current entry. The _isLoaded flag keeps
 * selection changes made by the code from reopening a configuration, and an optional
 * SortFilterController saves, renames and deletes matching sort and filter state.
 */
using RalveDex.Revit.Extentions.Common.Controls;
using RalveDex.Revit.Extentions.Common.Controls.DataSerializations;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Utilities;
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ApplicationData = RalveDex.Utilities.AppDomainUtils.ApplicationData;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public class ConfigController
    {
        #region Fields

        private string _configurationFolder = GlobalConstants.Folder_CurrentMultiConfig;

        /// <summary>
        /// Set by GetSavedConfigurations to Folder_CurrentMultiConfig and read by
        /// OpenConfiguration1 to build saved-file paths. It stays empty until the list has been
        /// filled, and Path.Combine with an empty folder yields the bare file name.
        /// </summary>
        private string _folder = string.Empty;

        private string _originalFilePath = string.Empty;

        private SB_BidBrowser2 _bidBrowser;
        /// <summary>
        /// Stays false until InvokeConfiguration has filled and selected the list, so the
        /// selection-changed handler does nothing during binding. RenameClick and
        /// SetSavedConfigurationItem turn it off while they change the selection themselves.
        /// </summary>
        private bool _isLoaded = false;
        /// <summary>
        /// Holds the grouping settings read from the working grouping file. Its ConfigurationName
        /// is compared with each list entry's display text to decide which entry to select.
        /// </summary>
        private ElementFilterSelected _elementFilterSelected;

        /// <summary>Will insert table panel into groupoBox and returns ConfigController.TableLayoutPanelController</summary>
        public bool InsertIntoGroupBox = false;

        private GroupBox _groupBoxController;

        private TableLayoutPanel _tableLayoutPanelController;
        private TableLayoutPanel _tableLayoutPanelConfigurationControls;
        private ComboBox _comboBoxSavedConfiguration;
        private Button _buttonSaveAs;
        private Button _buttonSave;
        private Button _buttonRename;
        private Button _buttonDelete;
        public string GroupBoxHeaderText = "Configuration";

        public ElementFilterSelected ElementFilterSelected { get { return _elementFilterSelected; } set { _elementFilterSelected = value; } }
        public SB_BidBrowser2 BidBrowser { get { return _bidBrowser; } }
        /// <summary>
        /// A null assignment is ignored, so the folder keeps its previous value.
        /// </summary>
        public string ConfigurationFolder { set { if (null != value) _configurationFolder = value; } }

        public Button ButtonSaveAs { get { return _buttonSaveAs; } set { _buttonSaveAs = value; } }
        public ComboBox ComboBoxSavedConfiguration { get { return _comboBoxSavedConfiguration; } set { _comboBoxSavedConfiguration = value; } }

        /// <summary>
        /// Optional. When it is null, every sort and filter step below is skipped and only the two
        /// XML files are handled.
        /// </summary>
        public SB_SortFilterContr SortFilterController;
        public TableLayoutPanel TableLayoutPanelController { get { return _tableLayoutPanelController; } }

        public string OriginalFilePath { get { return _originalFilePath; } set { _originalFilePath = value; } }

        #endregion Fields

        /// <summary>
        /// Only stores the browser. No controls exist until Initialize runs, and most other methods
        /// dereference the combo box, so Initialize must be called first.
        /// </summary>
        public ConfigController(SB_BidBrowser2 bidBrowser)
        {
            _bidBrowser = bidBrowser;
        }

        public void Initialize(TableLayoutPanel tablePanel, int row, int column)
        {
            // With a null panel nothing is created, and every control field stays null.
            if (null != tablePanel)
            {
                this._tableLayoutPanelController = new System.Windows.Forms.TableLayoutPanel();
                this._tableLayoutPanelConfigurationControls = new System.Windows.Forms.TableLayoutPanel();
                this._comboBoxSavedConfiguration = new System.Windows.Forms.ComboBox();
                this._buttonSaveAs = new System.Windows.Forms.Button();
                this._buttonSave = new System.Windows.Forms.Button();
                this._buttonRename = new System.Windows.Forms.Button();
                this._buttonDelete = new System.Windows.Forms.Button();

                // 
                // tableLayoutPanelController
                // 
                this._tableLayoutPanelController.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this._tableLayoutPanelController.AutoSize = true;
                this._tableLayoutPanelController.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this._tableLayoutPanelController.Padding = new System.Windows.Forms.Padding(0);
                this._tableLayoutPanelController.Margin = new System.Windows.Forms.Padding(0, 0, 0, 4);
                // The outer panel has two columns and one row, but only cell (0,0) is filled,
                // either with the inner control panel or with the group box that wraps it.
                this._tableLayoutPanelController.ColumnCount = 2;
                this._tableLayoutPanelController.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelController.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelController.Location = new System.Drawing.Point(3, 3);
                this._tableLayoutPanelController.Name = "tableLayoutPanelController";
                this._tableLayoutPanelController.RowCount = 1;
                this._tableLayoutPanelController.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this._tableLayoutPanelController.Size = new System.Drawing.Size(172, 29);
                this._tableLayoutPanelController.TabIndex = 2;

                this._tableLayoutPanelConfigurationControls.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this._tableLayoutPanelConfigurationControls.AutoSize = true;
                this._tableLayoutPanelConfigurationControls.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this._tableLayoutPanelConfigurationControls.Padding = new System.Windows.Forms.Padding(0);
                this._tableLayoutPanelConfigurationControls.Margin = new System.Windows.Forms.Padding(0);
                // The five columns hold, from left to right, the combo box and the Save As, Save,
                // Rename and Delete buttons.
                this._tableLayoutPanelConfigurationControls.ColumnCount = 5;
                this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelConfigurationControls.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
                this._tableLayoutPanelConfigurationControls.Controls.Add(this._comboBoxSavedConfiguration, 0, 0);
                this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSaveAs, 1, 0);
                this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonSave, 2, 0);
                this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonRename, 3, 0);
                this._tableLayoutPanelConfigurationControls.Controls.Add(this._buttonDelete, 4, 0);
                this._tableLayoutPanelConfigurationControls.Location = new System.Drawing.Point(3, 3);
                this._tableLayoutPanelConfigurationControls.Name = "tableLayoutPanelConfigurationControls";
                this._tableLayoutPanelConfigurationControls.RowCount = 1;
                this._tableLayoutPanelConfigurationControls.RowStyles.Add(new System.Windows.Forms.RowStyle());
                this._tableLayoutPanelConfigurationControls.Size = new System.Drawing.Size(172, 29);
                this._tableLayoutPanelConfigurationControls.TabIndex = 2;

                // InsertIntoGroupBox and GroupBoxHeaderText are read only here, so they must be
                // set before Initialize. Without a group box, the inner panel goes straight into
                // the outer cell. With one, the group box takes that cell and holds the docked
                // inner panel.
                if (!InsertIntoGroupBox)
                    this._tableLayoutPanelController.Controls.Add(_tableLayoutPanelConfigurationControls, 0, 0);

                if (InsertIntoGroupBox)
                {
                    _tableLayoutPanelConfigurationControls.Dock = DockStyle.Fill;
                    _groupBoxController = new GroupBox();
                    _tableLayoutPanelController.Controls.Add(_groupBoxController, 0, 0);
                    _groupBoxController.AutoSize = true;
                    _groupBoxController.AutoSizeMode = AutoSizeMode.GrowAndShrink;
                    _groupBoxController.Controls.Add(_tableLayoutPanelConfigurationControls);
                    _groupBoxController.Dock = DockStyle.Fill;
                    _groupBoxController.Location = new System.Drawing.Point(0, 0);
                    _groupBoxController.Name = "groupBoxController";
                    _groupBoxController.Padding = new System.Windows.Forms.Padding(3, 0, 3, 3);
                    _groupBoxController.Size = new System.Drawing.Size(311, 45);
                    _groupBoxController.TabIndex = 1;
                    _groupBoxController.TabStop = false;
                    _groupBoxController.Text = GroupBoxHeaderText;
                }

                // 
                // comboBoxSavedConfiguration
                // 
                this._comboBoxSavedConfiguration.Dock = System.Windows.Forms.DockStyle.Fill;
                this._comboBoxSavedConfiguration.FormattingEnabled = true;
                this._comboBoxSavedConfiguration.Location = new System.Drawing.Point(3, 4);
                this._comboBoxSavedConfiguration.Name = "comboBoxSavedConfiguration";
                this._comboBoxSavedConfiguration.Size = new System.Drawing.Size(171, 23);
                this._comboBoxSavedConfiguration.TabIndex = 0;
                this._comboBoxSavedConfiguration.Anchor = System.Windows.Forms.AnchorStyles.Left;
                // DropDownList lets the user pick only listed entries and not type a configuration
                // name.
                this._comboBoxSavedConfiguration.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
                this._comboBoxSavedConfiguration.SelectedIndexChanged += new System.EventHandler(this.comboBoxSavedConfiguration_SelectedIndexChanged);
                // The combo box and all four buttons start disabled. SetConfigurationControls
                // later turns Save, Rename and Delete on or off from the selected row.
                this._comboBoxSavedConfiguration.Enabled = false;
                // 
                // buttonSaveAs
                // 
                this._buttonSaveAs.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this._buttonSaveAs.Location = new System.Drawing.Point(170, 3);
                this._buttonSaveAs.Name = "buttonSaveAs";
                this._buttonSaveAs.Size = new System.Drawing.Size(80, 23);
                this._buttonSaveAs.MinimumSize = new Size(80, 23);
                this._buttonSaveAs.TabIndex = 0;
                // Button captions come from a localization lookup by key. SaveFileAs and
                // RenameClick reuse these captions as their dialog titles.
                this._buttonSaveAs.Text = Ac.Mui.Localization.GetString("buttonSaveAs");
                this._buttonSaveAs.UseVisualStyleBackColor = true;
                this._buttonSaveAs.AutoSize = true;
                this._buttonSaveAs.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this._buttonSaveAs.Click += new System.EventHandler(this.buttonSaveAs_Click);
                this._buttonSaveAs.Enabled = false;
                // 
                // buttonSave
                // 
                this._buttonSave.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this._buttonSave.Location = new System.Drawing.Point(251, 3);
                this._buttonSave.Name = "buttonSave";
                this._buttonSave.MinimumSize = new Size(80, 23);
                this._buttonSave.Size = new System.Drawing.Size(80, 23);
                this._buttonSave.TabIndex = 0;
                this._buttonSave.Text = Ac.Mui.Localization.GetString("buttonSave");
                this._buttonSave.UseVisualStyleBackColor = true;
                this._buttonSave.AutoSize = true;
                this._buttonSave.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this._buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
                this._buttonSave.Enabled = false;
                // 
                // buttonRename
                // 
                this._buttonRename.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this._buttonRename.Location = new System.Drawing.Point(332, 3);
                this._buttonRename.Name = "buttonRename";
                this._buttonRename.MinimumSize = new Size(80, 23);
                this._buttonRename.Size = new System.Drawing.Size(80, 23);
                this._buttonRename.TabIndex = 0;
                this._buttonRename.Text = Ac.Mui.Localization.GetString("buttonRename");
                this._buttonRename.UseVisualStyleBackColor = true;
                this._buttonRename.AutoSize = true;
                this._buttonRename.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this._buttonRename.Click += new System.EventHandler(this.buttonRename_Click);
                this._buttonRename.Enabled = false;
                // 
                // buttonDelete
                // 
                this._buttonDelete.Anchor = System.Windows.Forms.AnchorStyles.Left;
                this._buttonDelete.Location = new System.Drawing.Point(413, 3);
                this._buttonDelete.Name = "buttonDelete";
                this._buttonDelete.MinimumSize = new Size(80, 23);
                this._buttonDelete.Size = new System.Drawing.Size(80, 23);
                this._buttonDelete.TabIndex = 0;
                this._buttonDelete.Text = Ac.Mui.Localization.GetString("buttonDelete");
                this._buttonDelete.UseVisualStyleBackColor = true;
                this._buttonDelete.AutoSize = true;
                this._buttonDelete.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
                this._buttonDelete.Click += new System.EventHandler(this._buttonDelete_Click);
                this._buttonDelete.Enabled = false;
                // 
                // tablePanel
                // 
                tablePanel.Controls.Add(this._tableLayoutPanelController, row, column);
            }
        }

        /// <summary>
        /// The order matters. The grouping data is read first so that SetSavedConfiguration can
        /// select the entry matching its ConfigurationName. With setSaved false, the existing list
        /// binding is kept. _isLoaded is set only after the list is bound, so binding does not
        /// trigger an open. Each call adds another subscription of SetRowFilter to the browser
        /// event.
        /// </summary>
        public void InvokeConfiguration(bool setSaved = true)
        {
            _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SB_CommonControlers.groupingFileName) as ElementFilterSelected;
            if (setSaved) SetSavedConfiguration(true);
            SetConfigurationControls();
            _isLoaded = true;
            if (null != SortFilterController) _bidBrowser.SetRowFilterEvent += SortFilterController.SetRowFilter;
            OpenConfiguration();   
        }

        #region control events

        public void OpenConfiguration()
        {
            // The open is skipped when the selected value is a whole row view and not a column
            // value.
            if (_comboBoxSavedConfiguration.SelectedValue is DataRowView) return;

            // For a saved entry the value is its name, so choosing "Level1" opens the
            // Prefix_sp_Level1.xml and Prefix_sg_Level1.xml pair. The placeholder row's value is
            // DBNull, whose ToString is empty, so that row falls through to the row-based branch
            // below.
            if (!string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
            {
                OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                return;
            }

            DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
            if (null != selItem)
            {
                // Only rows whose IsDefault flag is true open from the full path stored in the
                // row. Rows added by GetSavedConfigurations and AddRow leave that column unset.
                if (selItem.Row.GetValueBool(GlobalConstants.variable_IsDefault))
                {
                    OpenConfigurationDefault(selItem[GlobalConstants.ColumnName_FullPathSort].ToString());
                }
                else
                {
                    // With no saved configuration chosen, the browser is reinitialized from its
                    // current application, data table and controller.
                    _bidBrowser.InitForBrowser(_bidBrowser.UiApp, _bidBrowser._dataTable, _bidBrowser._controler);
                }
            }
            else
            {
                _bidBrowser.InitForBrowser(_bidBrowser.UiApp, _bidBrowser._dataTable, _bidBrowser._controler);
            }
        }

        /// <summary>
        /// Uses the same three-way choice as OpenConfiguration, but for the placeholder or an
        /// unflagged row it does nothing and does not reinitialize the browser. It always updates
        /// the button states afterwards. Any exception is swallowed, so a failed open leaves the
        /// controls as they were.
        /// </summary>
        private void comboBoxSavedConfiguration_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (_isLoaded)
                {
                    if (_comboBoxSavedConfiguration.SelectedValue is DataRowView) return;

                    if (null != _comboBoxSavedConfiguration 
                        && null != _comboBoxSavedConfiguration.SelectedValue 
                        && !string.IsNullOrEmpty(_comboBoxSavedConfiguration.SelectedValue.ToString()))
                    {
                        OpenConfiguration1(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    }
                    else
                    {
                        DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                        if (null != selItem)
                        {
                            if (selItem.Row.GetValueBool(GlobalConstants.variable_IsDefault))
                            {
                                OpenConfigurationDefault(selItem[GlobalConstants.ColumnName_FullPathSort].ToString());
                            }
                        }
                    }
                    SetConfigurationControls();
                }
            }
            catch (Exception) { }
        }
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            try
            {
                SaveFileAs();
            }
            catch (Exception) { }
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveClick();
        }

        private void buttonRename_Click(object sender, EventArgs e)
        {
            RenameClick();

        }

        private void _buttonDelete_Click(object sender, EventArgs e)
        {
            DeleteClick();
        }

        #endregion

        #region Configuration Methods

       
        /// <summary>
        /// Clears the name stored in the working grouping file by writing an empty string.
        /// </summary>
        public virtual void DeleteConfigurationName()
        {
            try
            {
                ElementFilterSelected.SetConfigurationName(ApplicationData.GetFileName(SB_CommonControlers.groupingFileName), "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// The steps after the dialog run only when FileNameUtils.IsFileNameValid accepts the
        /// entered value. If the dialog is cancelled, that value is still null. An existing saved
        /// file with the same name stops the save with a warning, so Save As never overwrites.
        /// </summary>
        public virtual void SaveFileAs()
        {
            string value = null;

            FormGetValue getValue = new FormGetValue(_buttonSaveAs.Text, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
            if (getValue.ShowDialog() == DialogResult.OK)
                value = getValue.ReturnValue;

            if (FileNameUtils.IsFileNameValid(value))
            {
                string FFN = null;
                string gFFN = null;

                // For "Level1", this returns Prefix_sp_Level1.xml and Prefix_sg_Level1.xml in the
                // multi-configuration folder, as resolved by ApplicationData.GetFileName.
                GetFiles(value, out FFN, out gFFN);

                if (System.IO.File.Exists(FFN))
                {
                    MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", value), MessageBoxIcon.Exclamation);
                    return;
                }

                string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                // The name is written into the working grouping file before it is copied, so the
                // saved copy and the working file both carry the new configuration name.
                ElementFilterSelected.SetConfigurationName(gffn, value);

                InputOutputUtilities.CopyFile(ffn, FFN);
                InputOutputUtilities.CopyFile(gffn, gFFN);

                SerializeSortFilterController(value);
                if (null != SortFilterController) SortFilterController.FromSelection = false;

                // The new entry is appended to the bound table instead of rescanning the folder.
                AddRow(FFN, value);

                // The grouping data is reread so that its ConfigurationName is the new name. The
                // next call then selects the new row with the selection handler locked, so nothing
                // is reopened.
                _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SB_CommonControlers.groupingFileName) as ElementFilterSelected;

                SetSavedConfigurationItem(true);

                MessageBoxUtilities.ShowMessage1(string.Format("Configuration '{0}' was saved", value), MessageBoxIcon.Asterisk, true, false);
            }
        }

        /// <summary>
        /// Takes the name from the selected row's display text and skips the placeholder by
        /// comparing that text with the same localized caption. It runs only when no sp file with
        /// that name exists yet. It then rebuilds the whole list with SetSavedConfiguration(true)
        /// instead of appending one row.
        /// </summary>
        internal void ResaveFileAsAndRefill()
        {
            DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
            if (null != selItem)
            {
                string value = selItem[_comboBoxSavedConfiguration.DisplayMember].ToString();
                if (!string.IsNullOrEmpty(value) && !value.Equals(Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                {
                    string FFN = null;
                    string gFFN = null;

                    GetFiles(value, out FFN, out gFFN);

                    if (System.IO.File.Exists(FFN))
                    {
                        MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", value), MessageBoxIcon.Exclamation);
                        return;
                    }

                    string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                    ElementFilterSelected.SetConfigurationName(gffn, value);

                    InputOutputUtilities.CopyFile(ffn, FFN);
                    InputOutputUtilities.CopyFile(gffn, gFFN);

                    SerializeSortFilterController(value);
                    if (null != SortFilterController) SortFilterController.FromSelection = false;

                    _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SB_CommonControlers.groupingFileName) as ElementFilterSelected;

                    SetSavedConfiguration(true);

                    MessageBoxUtilities.ShowMessage1(string.Format("Configuration '{0}' was saved", value), MessageBoxIcon.Asterisk, true, false);
                }
            }
        }

        /// <summary>
        /// The placeholder row has a DBNull value, so it cannot be deleted. Any other selection is
        /// deleted by its displayed text.
        /// </summary>
        public virtual void DeleteClick()
        {
            try
            {
                DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (null != selItem)
                {
                    if (selItem[GlobalConstants.ColumnName_ValueSort] is DBNull)
                    {
                        return;
                    }
                }

                // The index is captured before the selection moves. Example: with the list
                // [placeholder, A, B] and B selected, selIndex is 2. The selection moves to the
                // placeholder, B's files are deleted, and row 2 of the bound view is removed.
                int selIndex = _comboBoxSavedConfiguration.SelectedIndex;
                string fileName = _comboBoxSavedConfiguration.Text;
                string FFN = null;
                string gFFN = null;

                GetFiles(fileName, out FFN, out gFFN);

                // Moving to the placeholder first fires the selection handler, which then disables
                // Save, Rename and Delete for that row.
                _comboBoxSavedConfiguration.SelectedIndex = 0;
                InputOutputUtilities.DeleteFile(FFN);
                InputOutputUtilities.DeleteFile(gFFN);

                if (null != SortFilterController) SortFilterController.Delete(string.Empty, fileName);

                (_comboBoxSavedConfiguration.DataSource as DataView).Delete(selIndex);

                MessageBoxUtilities.ShowMessage1(string.Format("Configuration '{0}' was deleted", fileName), MessageBoxIcon.Asterisk, true, false);

            }
            catch (Exception) { }
        }

        /// <summary>
        /// A list with fewer than two items holds only the placeholder, so there is nothing to
        /// rename. The renamed configuration is written from the current working files, not from
        /// the old saved pair.
        /// </summary>
        public virtual void RenameClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2) return;
                string value = null;
                DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (selItem[GlobalConstants.ColumnName_ValueSort] is DBNull)
                {
                    return;
                }
                value = selItem[GlobalConstants.ColumnName_ValueSort].ToString();

                string textInput = null;

                FormGetValue getValue = new FormGetValue(_buttonRename.Text, typeof(string), Ac.Mui.Localization.GetString("messageEnterConfigurationName"));
                getValue.TexBoxValue.Text = value;
                if (getValue.ShowDialog() == DialogResult.OK)
                    textInput = getValue.ReturnValue;

                if (FileNameUtils.IsFileNameValid(textInput))
                {
                    string FFN = null;
                    string gFFN = null;

                    GetFiles(textInput, out FFN, out gFFN);
                    // The clash check is skipped when the new name differs from the old one only
                    // in letter case, so a rename that only changes letter case is allowed.
                    if (!string.Equals(textInput, value, StringComparison.OrdinalIgnoreCase) && System.IO.File.Exists(FFN))
                    {
                        MessageBoxUtilities.ShowText(Ac.Mui.Localization.GetString("messageConfiguration001", textInput), MessageBoxIcon.Exclamation);
                        return;
                    }

                    // The old pair is located and deleted before the working files are copied out
                    // under the new name.
                    GetFiles(value, out FFN, out gFFN);

                    InputOutputUtilities.DeleteFile(FFN);
                    InputOutputUtilities.DeleteFile(gFFN);

                    string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                    ElementFilterSelected.SetConfigurationName(gffn, textInput);

                    GetFiles(textInput, out FFN, out gFFN);

                    InputOutputUtilities.CopyFile(ffn, FFN);
                    InputOutputUtilities.CopyFile(gffn, gFFN);

                    // Sort and filter state is renamed in the controller's own storage, using an
                    // empty folder argument.
                    if (null != SortFilterController) SortFilterController.Rename(string.Empty, value, textInput);

                    _elementFilterSelected = ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SB_CommonControlers.groupingFileName) as ElementFilterSelected;
                    // The selected row is updated in place, and its path column receives the new
                    // sp file path.
                    DataRowView selItemNew = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                    selItemNew[GlobalConstants.ColumnName_FilesSort] = _elementFilterSelected.ConfigurationName;
                    selItemNew[GlobalConstants.ColumnName_ValueSort] = _elementFilterSelected.ConfigurationName;
                    selItemNew[GlobalConstants.ColumnName_FullPathSort] = FFN;

                    // The handler is blocked while the selection goes to the placeholder and back
                    // to the renamed row, so neither change reopens a configuration.
                    // SetSavedConfigurationItem finds the renamed row through the reread
                    // ConfigurationName.
                    _isLoaded = false;
                    _comboBoxSavedConfiguration.SelectedIndex = 0;
                    SetSavedConfigurationItem();
                    MessageBoxUtilities.ShowMessage1(string.Format("Configuration '{0}' was renamed to '{1}'", value, textInput), MessageBoxIcon.Asterisk, true, false);
                    _isLoaded = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// When the list holds only the placeholder, or the placeholder is selected, the call
        /// becomes Save As. Otherwise the selected configuration is overwritten with the current
        /// working files.
        /// </summary>
        public virtual void SaveClick()
        {
            try
            {
                if (_comboBoxSavedConfiguration.Items.Count < 2)
                {
                    SaveFileAs(); 
                    return;
                }
                DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (null != selItem)
                {
                    if (selItem[GlobalConstants.ColumnName_ValueSort] is DBNull)
                    {
                        SaveFileAs(); 
                        return;
                    }
                    string value = selItem[GlobalConstants.ColumnName_ValueSort].ToString();

                    string FFN = null;
                    string gFFN = null;

                    GetFiles(value, out FFN, out gFFN);

                    // The old pair is removed first so the copies below replace it under the same
                    // name.
                    InputOutputUtilities.DeleteFile(FFN);
                    InputOutputUtilities.DeleteFile(gFFN);

                    string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                    ElementFilterSelected.SetConfigurationName(gffn, value);

                    InputOutputUtilities.CopyFile(ffn, FFN);
                    InputOutputUtilities.CopyFile(gffn, gFFN);

                    // The selected value equals the name read from the value column, because the
                    // list's ValueMember is that column.
                    SerializeSortFilterController(_comboBoxSavedConfiguration.SelectedValue.ToString());
                    
                }
            }
            catch (Exception) { }
           
        }

        /// <summary>
        /// The saved pair is built under _folder from the two prefixes and the name, then copied
        /// over the working files, which are requested with AlwaysOverwriteFile. The browser then
        /// refreshes from the working files.
        /// </summary>
        public void OpenConfiguration1(string configurationName)
        {
            string filePath = System.IO.Path.Combine(_folder, GlobalConstants.Prefix_sp_ + configurationName + ".xml");
            string gFilePath = System.IO.Path.Combine(_folder, GlobalConstants.Prefix_sg_ + configurationName + ".xml");

            string tffn = ApplicationData.GetFileName(filePath);
            string tgffn = ApplicationData.GetFileName(gFilePath);
            string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.AlwaysOverwriteFile);
            string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.AlwaysOverwriteFile);

            InputOutputUtilities.CopyFile(tffn, ffn);
            InputOutputUtilities.CopyFile(tgffn, gffn);

            DataRefresh();
        }

        /// <summary>
        /// Refresh data 
        /// </summary>
        public void OpenConfigurationFromPaths(string configurationName, string spPath, string sgPath, string sfsPath)
        {
            // Either source file may be missing. A missing file is skipped, and the matching
            // working file keeps its current content. The sort and filter path goes to the browser
            // refresh unchanged.
            string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.AlwaysOverwriteFile);
            string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.AlwaysOverwriteFile);

            if (System.IO.File.Exists(spPath))
                InputOutputUtilities.CopyFile(spPath, ffn);
            if (System.IO.File.Exists(sgPath))
                InputOutputUtilities.CopyFile(sgPath, gffn);

            DataRefresh(sfsPath);
        }

        /// <summary>
        /// The grouping file is expected next to the given file, under the same name with
        /// Prefix_grouping_ in front. For example, folder\a.xml pairs with folder\ plus
        /// Prefix_grouping_ plus a.xml.
        /// </summary>
        protected void OpenConfigurationDefault(string fileName)
        {
            string spPath = fileName;
            string folder = System.IO.Path.GetDirectoryName(fileName);
            string name = GlobalConstants.Prefix_grouping_ + System.IO.Path.GetFileName(fileName);
            string gFilePath = System.IO.Path.Combine(folder, name);

            string ffn = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName, ApplicationData.FileExistsAction.AlwaysOverwriteFile);
            string gffn = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName, ApplicationData.FileExistsAction.AlwaysOverwriteFile);

            InputOutputUtilities.CopyFile(spPath, ffn);
            InputOutputUtilities.CopyFile(gFilePath, gffn);

            DataRefresh();
        }


        /// <summary>
        /// Any failure during the browser refresh is swallowed, so the caller always returns
        /// normally.
        /// </summary>
        public virtual void DataRefresh()
        {
            try
            {
                _bidBrowser.RefreshConfiguration();
            }
            catch { }
        }
        public virtual void DataRefresh(string sfsPath)
        {
            try
            {
                _bidBrowser.RefreshConfiguration(sfsPath);
            }
            catch { }
        }

        public void SetSortFilter()
        {
            if (null != SortFilterController)
            {
                try
                {
                    // Reads the state file named after the selected value plus ".xml", with an
                    // empty folder argument. This matches the name that
                    // SerializeSortFilterController writes when isFullPath is false.
                    SortFilterController.SetSortAndFilter(ref _bidBrowser, string.Empty, _comboBoxSavedConfiguration.SelectedValue.ToString() + ".xml");
                }
                catch
                {
                }
            }
        }

        public void SetSortFilter(string sfsPath)
        {
            if (null != SortFilterController)
            {
                try
                {
                    SortFilterController.SetSortAndFilter(ref _bidBrowser, sfsPath);
                }
                catch
                {
                }
            }
        }

        #endregion Configuration Methods

        #region Support methods

        /// <summary>
        /// Builds paths from Folder_CurrentMultiConfig, not from _folder or ConfigurationFolder. If
        /// anything throws, both outputs stay null. File.Exists returns false for null, so the
        /// callers' existence checks then pass.
        /// </summary>
        protected void GetFiles(string configurationName, out string dspFFN, out string dsgFFN)
        {
            dspFFN = null;
            dsgFFN = null;
            try
            {
                string folder = GlobalConstants.Folder_CurrentMultiConfig;

                string filePath = System.IO.Path.Combine(folder, GlobalConstants.Prefix_sp_ + configurationName + ".xml");
                string gFilePath = System.IO.Path.Combine(folder, GlobalConstants.Prefix_sg_ + configurationName + ".xml");

                dspFFN = ApplicationData.GetFileName(filePath);
                dsgFFN = ApplicationData.GetFileName(gFilePath);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// With isFullPath false, the name gains ".xml" and is passed with an empty folder, so
        /// "Level1" becomes "Level1.xml". With isFullPath true, the string is passed as the whole
        /// path.
        /// </summary>
        public void SerializeSortFilterController(string serializationName, bool isFullPath = false)
        {
            if (null != SortFilterController)
            {
                if (!isFullPath)
                    SortFilterController.Serialize(string.Empty, serializationName + ".xml", _bidBrowser);
                else
                    SortFilterController.Serialize(serializationName, _bidBrowser);
            }
        }

        /// <summary>
        /// Appends to the table behind the bound view, leaving IsDefault unset. If the data source
        /// is not a DataView, the error is swallowed and no row is added.
        /// </summary>
        private void AddRow(string FullPath, string name)
        {
            try
            {
                DataTable dataTable = (_comboBoxSavedConfiguration.DataSource as DataView).Table;
                DataRow row = dataTable.NewRow();
                {
                    row[GlobalConstants.ColumnName_FullPathSort] = FullPath;
                    row[GlobalConstants.ColumnName_FilesSort] = name;
                    row[GlobalConstants.ColumnName_ValueSort] = name;
                }

                dataTable.Rows.Add(row);
            }
            catch (Exception) { }
        }

        public void SetSavedConfiguration(bool lockItem = false)
        {
            try
            {

                // The data source must be cleared before Items.Clear, because WinForms does not
                // allow the Items collection to be changed while a data source is bound.
                _comboBoxSavedConfiguration.DataSource = null;

                _comboBoxSavedConfiguration.Items.Clear();

                DataTable dataTable = GetSavedConfigurations(GlobalConstants.Prefix_sp_);
                if (null != dataTable)
                {
                    // Display and value use separate columns. Saved rows hold their name in both,
                    // and the placeholder row shows the caption with a DBNull value.
                    _comboBoxSavedConfiguration.DataSource = dataTable.DefaultView;
                    _comboBoxSavedConfiguration.DisplayMember = GlobalConstants.ColumnName_FilesSort;
                    _comboBoxSavedConfiguration.ValueMember = GlobalConstants.ColumnName_ValueSort;
                }

                // If GetSavedConfigurations returns null, the combo box stays unbound and empty,
                // and no entry is selected.
                SetSavedConfigurationItem(lockItem);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Selects the first entry whose display text equals ConfigurationName, then updates the
        /// buttons. If no entry matches, the current selection is kept. A null ConfigurationName
        /// matches nothing, because display text is never null after ToString. With lockEvent true,
        /// _isLoaded is set to true at the end even if it was false before.
        /// </summary>
        private void SetSavedConfigurationItem(bool lockEvent = false)
        {
            if (lockEvent) _isLoaded = false;
            for (int i = 0; i < _comboBoxSavedConfiguration.Items.Count; i++)
            {
                if ((_comboBoxSavedConfiguration.Items[i] as DataRowView)[_comboBoxSavedConfiguration.DisplayMember]?.ToString() 
                    == _elementFilterSelected?.ConfigurationName)
                {
                    _comboBoxSavedConfiguration.SelectedIndex = i;
                    SetConfigurationControls();
                    break;
                }
            }
            if (lockEvent) _isLoaded = true;
        }

        /// <summary>
        /// The placeholder, whose value is DBNull, disables Save, Rename and Delete, and any other
        /// row enables them. With no selection, or on an error, nothing changes. Save As and the
        /// combo box are never touched here.
        /// </summary>
        public void SetConfigurationControls()
        {
            try
            {
                DataRowView selItem = _comboBoxSavedConfiguration.SelectedItem as DataRowView;
                if (null != selItem)
                {
                    if (selItem[GlobalConstants.ColumnName_ValueSort] is DBNull)
                    {
                        _buttonDelete.Enabled = false;
                        _buttonRename.Enabled = false;
                        _buttonSave.Enabled = false;
                    }
                    else
                    {
                        _buttonDelete.Enabled = true;
                        _buttonRename.Enabled = true;
                        _buttonSave.Enabled = true;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Builds the list table with a placeholder row first, followed by one row per file whose
        /// name starts with filePrefix. It also sets _folder as a side effect. A missing or
        /// unreadable folder yields only the placeholder row.
        /// </summary>
        private System.Data.DataTable GetSavedConfigurations(string filePrefix)
        {

            try
            {
                _folder = GlobalConstants.Folder_CurrentMultiConfig;
                string directory = ApplicationData.GetFileName(_folder);

                string[] files = null;
                try
                {
                    if (System.IO.Directory.Exists(directory))
                    {
                        files = System.IO.Directory.GetFiles(directory);
                    }
                }
                catch
                {
                }

                System.Data.DataTable dataTable = new System.Data.DataTable();

                dataTable.Columns.Add(GlobalConstants.ColumnName_FullPathSort);
                dataTable.Columns.Add(GlobalConstants.ColumnName_FilesSort);
                dataTable.Columns.Add(GlobalConstants.ColumnName_ValueSort);
                // The IsDefault column is typed bool. Rows that are added without a value for it
                // hold DBNull.
                dataTable.Columns.Add(GlobalConstants.variable_IsDefault, typeof(bool));

                string pleaseSelectText = Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration");

                // Three values are given for four columns, so the placeholder's value column and
                // its IsDefault column are DBNull. The other commands use that DBNull value to
                // recognize the placeholder.
                dataTable.Rows.Add(null, pleaseSelectText, null);

                if (null == files || files.Length == 0)
                {
                    if (dataTable.Rows.Count < 1)
                        return null;
                }

                if (null != files)
                    foreach (string file in files)
                    {
                        try
                        {
                            string name = System.IO.Path.GetFileName(file);
                            // The prefix check is case-sensitive. A name shorter than the prefix
                            // makes Substring throw, and the inner catch then skips that file.
                            if (name.Substring(0, filePrefix.Length) == filePrefix)
                            {
                                // The display name is the file name without its extension or
                                // prefix. For example, Prefix_sp_Level1.xml is listed as "Level1",
                                // and the row's path column holds the full file path.
                                string content = System.IO.Path.GetFileNameWithoutExtension(name).Substring(filePrefix.Length);
                                dataTable.Rows.Add(file, content, content);
                            }

                        }
                        catch
                        {
                        }
                    }

                GC.Collect();
                return dataTable;
            }
            catch (Exception) { }

            return null;
        }


        #endregion Support methods
    }
}
