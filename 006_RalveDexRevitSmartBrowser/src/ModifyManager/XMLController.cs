/*
 * A Windows Forms control that manages timestamped XML backups of a family job: a drop-down list
 * whose entries map to backup files, with buttons to save, save as, delete and edit a description.
 * Selecting an entry reads its families from disk into the shared browser and points global
 * configuration folder and file names at that backup. Save As writes a new backup file, while Save
 * writes a new file and then retires the selected one, moving its configuration files and folder
 * to the new name. The _isLoaded flag lets code change the selection without triggering a reload.
 * A timer keeps the save buttons disabled while the current timestamp still equals the selected
 * backup's name.
 */
using System;
using System.Windows.Forms;
using System.Data;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using System.IO;
using RalveDex.Utilities.AppDomainUtils;
using RalveDex.Revit.NetworkLicense;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.Extentions.Utilities;
using System.ComponentModel;
using System.Collections.Generic;
using Ac.Gui.Forms;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using System.Xml.Serialization;
using RalveDex.Revit.Extentions;
using RalveDex.Utilities;
using Microsoft.VisualBasic.Devices;
using System.Threading;


namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class XMLController : UserControl
    {
        /// <summary>
        /// Supplies the sort-filter controller and the saved-configuration list that are repointed
        /// and saved whenever a backup is created or renamed; it is only set by the four-argument
        /// constructor.
        /// </summary>
        private ConfigController _configController;

        /// <summary>
        /// The browser whose data table, tree and family list are both the source written by every
        /// save and the target refilled when a backup is selected.
        /// </summary>
        private SB_BidBrowser2 _bidBrowser;
        /// <summary>
        /// Replaced with a new instance by each StartTimer call; the tick handler disposes it once
        /// the timestamp has moved past _compare.
        /// </summary>
        private System.Windows.Forms.Timer _timer;
        private readonly string _readingData = Ac.Mui.Localization.GetString("globalCaptionProceedingData");
        private readonly string _savingData = Ac.Mui.Localization.GetString("messageSavingData");
        /// <summary>
        /// Name of the backup selected when the timer started, compared on each tick with the
        /// current timestamp.
        /// </summary>
        private string _compare = string.Empty;
        /// <summary>
        /// Folder where backup files are written, listed and created if absent.
        /// </summary>
        private string _jobDirectory = GlobalConstants.InitialDirectory;
        /// <summary>
        /// Gates comboBoxSaved_SelectedIndexChanged: save and fill methods set it to false around
        /// programmatic selection changes so that picking the new entry does not reload families
        /// from disk.
        /// </summary>
        private bool _isLoaded = true;
        private string _originalFilePath = string.Empty;
        /// <summary>
        /// Job metadata that is attached to every written backup and is edited in place through
        /// FamilyReader.XmlInformationDataFill.
        /// </summary>
        private XMLInformation _xmlInformation;

        /// <summary>
        /// Bundles the browser's data table, family list and job metadata so a save routine gets
        /// them as one argument.
        /// </summary>
        public class TableAndFamilies
        {
            public DataTable dt;
            public List<oFamily> families;
            public XMLInformation xmlInformation;
            /// <summary>
            /// Name of the backup being replaced; empty for Save As, which keeps the selected
            /// backup.
            /// </summary>
            public string currentFileDate = string.Empty;
            /// <summary>
            /// When true, Save As stores the tree state first and lets the new backup's selection
            /// reload the browser.
            /// </summary>
            public bool saveWithChanges;

            public TableAndFamilies() { }

            public TableAndFamilies(DataTable dt, List<oFamily> families, XMLInformation xmlInformation, bool saveWithChanges)
            {
                this.dt = dt;
                this.families = families;
                this.xmlInformation = xmlInformation;
                this.saveWithChanges = saveWithChanges;
            }
        }

        /// <summary>
        /// Outcome of writing one backup file, used to update the name-to-path map, the drop-down
        /// list and the configuration folders.
        /// </summary>
        public class SaveResultInformation
        {
            public string folder;
            public string initialFolder;
            public string filePath;
            /// <summary>
            /// The timestamp name without ".xml", which is also the key in _fileNamePath and the
            /// drop-down text.
            /// </summary>
            public string fileName;
            public Families savedFamilies;
            /// <summary>
            /// Name of the backup this save replaces; Save and QuickSave delete its file and move
            /// its configuration to fileName.
            /// </summary>
            public string previousFileName;
            public bool saveWithChanges;

            public SaveResultInformation() { }

            public SaveResultInformation(string folder, string initialFolder, string filePath, string fileName, Families savedFamilies, bool saveWithChanges)
            {
                this.folder = folder;
                this.initialFolder = initialFolder;
                this.filePath = filePath;
                this.fileName = fileName;
                this.savedFamilies = savedFamilies;
                this.saveWithChanges = saveWithChanges;
            }
        }
        /// <summary>
        /// Maps each drop-down entry to a file path: the localized "original" entry maps to
        /// _originalFilePath and every backup name maps to its XML file.
        /// </summary>
        private Dictionary<string, string> _fileNamePath;
        /// <summary>
        /// Raised after a selected backup has been loaded into the browser, and only when it held
        /// at least one family.
        /// </summary>
        public System.EventHandler AfterSelectBackUp;
        /// <summary>
        /// Raised with null arguments before both Save and SaveAs build their data, so the handler
        /// can act before the browser's table is read.
        /// </summary>
        public System.EventHandler BeforeSaveAs;
        /// <summary>
        /// Raised with null arguments at the end of InvokeSaveFunction and InvokeSaveAsFunction,
        /// whether or not the file was written.
        /// </summary>
        public System.EventHandler AfterSaveAs;
        /// <summary>
        /// Set to true when SaveAs starts.
        /// </summary>
        public bool SavingAs;

        public Dictionary<string, string> FileNamePath
        {
            get { return _fileNamePath; }
            set { _fileNamePath = value; }
        }

        public XMLInformation XmlInformation
        {
            get { return _xmlInformation; }
            set { _xmlInformation = value; }
        }
        /// <summary>
        /// Read-only because the controller is injected through the constructor.
        /// </summary>
        public ConfigController ConfigController
        {
            get { return _configController; }
        }
        public SB_BidBrowser2 BidBrowser
        {
            get { return _bidBrowser; }
            set { _bidBrowser = value; }
        }
        public Button ButtonSaveAs
        {
            get { return buttonSaveAs; }
            set { buttonSaveAs = value; }
        }
        public Button ButtonDelete
        {
            get { return buttonDelete; }
            set { buttonDelete = value; }
        }
        public Button ButtonShowEdit
        {
            get { return buttonShowEdit; }
            set { buttonShowEdit = value; }
        }
        public Button ButtonSave
        {
            get { return buttonSave; }
            set { buttonSave = value; }
        }
        public TextBox TextBoxShortDescription
        {
            get { return textBoxShortDescription; }
            set { textBoxShortDescription = value; }
        }
        public ComboBox ComboBoxSaved
        {
            get { return comboBoxSaved; }
            set { comboBoxSaved = value; }
        }
        public string OriginalFilePath
        {
            get { return _originalFilePath; }
            set { _originalFilePath = value; }
        }
        public string JobDirectory
        {
            get { return _jobDirectory; }
            set { _jobDirectory = value; }
        }

        /// <summary>
        /// All buttons and the list start disabled, so they stay unusable until other code enables
        /// them; the localization call then sets the control texts.
        /// </summary>
        public XMLController()
        {
            InitializeComponent();
            buttonSaveAs.Enabled = false;
            buttonSave.Enabled = false;
            comboBoxSaved.Enabled = false;
            buttonDelete.Enabled = false;
            buttonShowEdit.Enabled = false;
            Ac.Mui.Localization.SetControlsText(this);
        }

        /// <summary>
        /// Places the control into the given cell of a layout panel; the argument order is column
        /// then row, as TableLayoutPanel.Controls.Add expects.
        /// </summary>
        public XMLController(TableLayoutPanel place, int row, int column, ConfigController configController)
            : this()
        {
            place.Controls.Add(this, column, row);
            _configController = configController;
        }

        /// <summary>
        /// Loads the selected entry's file into the browser and repoints the configuration paths to
        /// it. Any failure, including a name missing from _fileNamePath or an unset browser, ends
        /// in the empty catch, so later steps such as the refill and timer restart do not run.
        /// </summary>
        private void comboBoxSaved_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_isLoaded)
            {
                if (comboBoxSaved.SelectedItem != null &&
                    !string.IsNullOrEmpty(comboBoxSaved.SelectedItem.ToString()))
                {
                    try
                    {
                        // Runs before the lookup, so the step counter is reset even if loading
                        // then fails.
                        _bidBrowser.steps = 0;
                        Families resultFamily = Families.OpenFamiliesLibraryFromPath(
                            _fileNamePath[comboBoxSaved.SelectedItem.ToString()], true);
                        if (resultFamily != null)
                        {
                            // Only a non-null result is ordered; a null result skips the refill
                            // below but still repoints the paths.
                            resultFamily.OrderFamiliesByFolderParentName();
                        }

                        // Defaults for the original job: folders directly under TopFolder and
                        // sp/sg file names built from the job name.
                        GlobalConstants.Folder_CurrentMultiConfig =
                            FormModifyFamilies.TopFolder + "\\" + GlobalConstants.Folder_MultiConfig;
                        GlobalConstants.Folder_CurrentSortFilter =
                            FormModifyFamilies.TopFolder + "\\" + GlobalConstants.Folder_SortFilter;
                        
                        SB_CommonControlers.selectedParametersFileName = GlobalConstants.Prefix__sp + FormModifyFamilies.JobName + ".xml";
                        SB_CommonControlers.groupingFileName = GlobalConstants.Prefix__sg + FormModifyFamilies.JobName + ".xml";

                        // For a backup the folders nest one level deeper, e.g. TopFolder\NAME\
                        // plus the multi-config folder name, and the sp/sg file names use NAME
                        // instead of the job name.
                        if (!comboBoxSaved.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("comboBoxItemOriginal")))
                        {
                            GlobalConstants.Folder_CurrentMultiConfig =
                                FormModifyFamilies.TopFolder + "\\" + comboBoxSaved.SelectedItem.ToString() +
                                "\\" + GlobalConstants.Folder_MultiConfig;
                            GlobalConstants.Folder_CurrentSortFilter =
                               FormModifyFamilies.TopFolder + "\\" + comboBoxSaved.SelectedItem.ToString() +
                               "\\" + GlobalConstants.Folder_SortFilter;

                            SB_CommonControlers.selectedParametersFileName = GlobalConstants.Prefix__sp + comboBoxSaved.SelectedItem.ToString() + ".xml";
                            SB_CommonControlers.groupingFileName = GlobalConstants.Prefix__sg + comboBoxSaved.SelectedItem.ToString() + ".xml";
                        }

                        // An empty or unreadable backup leaves the current browser contents in
                        // place instead of clearing them.
                        if ((resultFamily != null) &&
                            (resultFamily.OFamily != null) && (resultFamily.OFamily.Count > 0))
                        {
                            // Clears the tree rows, nodes and grid binding before RefillData so
                            // the old rows do not remain alongside the loaded ones.
                            _bidBrowser._treeRows.Clear();
                            _bidBrowser.treeView.Nodes.Clear();
                            _bidBrowser.dataGridView.DataSource = null;
                            _xmlInformation = resultFamily.XmlInformation;
                            _bidBrowser.RefillData(resultFamily.OFamily);

                            if (AfterSelectBackUp != null)
                            {
                                AfterSelectBackUp(sender, e);
                            }
                        }

                        // The old timer is stopped before StartTimer replaces it, so only the new
                        // one updates the buttons.
                        _compare = string.Empty;
                        if (_timer != null && _timer.Enabled)
                        {
                            _timer.Enabled = false;
                        }
                        StartTimer();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Asks for job information first; a cancelled dialog writes nothing.
        /// </summary>
        private void buttonSaveAs_Click(object sender, EventArgs e)
        {
            if (FamilyReader.XmlInformationDataFill(ref _xmlInformation, false,
                Ac.Mui.Localization.GetString("FormJobStoringInformation")))
            {
                SaveAs();
            }
        }

        /// <summary>
        /// Save on the original entry has no backup to replace, so it behaves as Save As after
        /// collecting job information.
        /// </summary>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            if (!comboBoxSaved.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                Save();
            }
            else
            {
                if (FamilyReader.XmlInformationDataFill(ref _xmlInformation, false, ""))
                {
                    SaveAs();
                }
            }
        }

        /// <summary>
        /// Selects an entry without loading it; errors are ignored and _isLoaded always ends true,
        /// not at its earlier value.
        /// </summary>
        internal void SetSelected(string fileNameWithoutExt)
        {
            _isLoaded = false;
            try
            {
                comboBoxSaved.SelectedItem = fileNameWithoutExt;
            }
            catch { } ;
            _isLoaded = true;
        }

        /// <summary>
        /// Makes sure the original entry is present and mapped to _originalFilePath, merges backups
        /// from the job folder, then lists every known name.
        /// </summary>
        internal void FillComboBoxWithSavedBackUps()
        {
            if (!comboBoxSaved.Items.Contains(Ac.Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                comboBoxSaved.Items.Add(Ac.Mui.Localization.GetString("comboBoxItemOriginal"));
                if (_fileNamePath == null)
                {
                    _fileNamePath = new Dictionary<string, string>();
                }

                if (!_fileNamePath.ContainsKey(Ac.Mui.Localization.GetString("comboBoxItemOriginal")))
                {
                    _fileNamePath.Add(Ac.Mui.Localization.GetString("comboBoxItemOriginal"), _originalFilePath);
                }
            }
            // GetExistingFolderAndFiles adds each backup whose name is not already a key.
            GetExistingFolderAndFiles();

            if (_fileNamePath != null)
            {
                foreach (KeyValuePair<string, string> existingFamilies in _fileNamePath)
                {
                    if (!comboBoxSaved.Items.Contains(existingFamilies.Key))
                    {
                        comboBoxSaved.Items.Add(existingFamilies.Key);
                    }
                }
            }

            // Restores the flag's previous value rather than forcing true, so a caller that had
            // already suppressed loading keeps it suppressed.
            bool tmp = _isLoaded;
            _isLoaded = false;
            comboBoxSaved.SelectedItem = Ac.Mui.Localization.GetString("comboBoxItemOriginal");
            _isLoaded = tmp;
            
        }

        public void GetExistingFolderAndFiles()
        {
            // Keys are names without extension; when two files share a name, the first one listed
            // keeps the key and later ones are skipped.
            List<string> backUpFiles = SavedJobsData.GetAllBackUpFiles(_jobDirectory);
            if (backUpFiles != null && backUpFiles.Count > 0)
            {
                if (_fileNamePath == null)
                {
                    _fileNamePath = new Dictionary<string, string>();
                }
                foreach (string existingBackUp in backUpFiles)
                {
                    if (!_fileNamePath.ContainsKey(Path.GetFileNameWithoutExtension(existingBackUp)))
                    {
                        _fileNamePath.Add(Path.GetFileNameWithoutExtension(existingBackUp), existingBackUp);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing unless the browser, its table and its families are all set; otherwise
        /// raises BeforeSaveAs and writes a new backup.
        /// </summary>
        public void SaveAs(bool saveWithChanges = false)
        {
            if (_bidBrowser != null && _bidBrowser._dataTable != null && _bidBrowser.UserFamilies != null)
            {
                if (BeforeSaveAs != null)
                {
                    BeforeSaveAs(null, null);
                }

                if (saveWithChanges)
                {
                    // Tree state is stored only on this path so it survives the reload that
                    // selecting the new backup triggers below.
                    BidBrowser.TreeStates = TreeViewUtilities.SaveTreeState(BidBrowser.treeView);
                }

                SavingAs = true;
                TableAndFamilies data = new TableAndFamilies(_bidBrowser._dataTable, _bidBrowser.UserFamilies.OFamily,
                    _xmlInformation, saveWithChanges);

                InvokeSaveAsFunction(data);
            }
        }

        /// <summary>
        /// Writes the browser's current families as a new backup without a progress window or the
        /// before/after handlers, then registers it in the map and list.
        /// </summary>
        public void QuickSaveAs()
        {
            SaveResultInformation result = SaveFamiliesBackUpFile(_xmlInformation,
                _bidBrowser.UserFamilies);
            if (result != null)
            {
                if (_fileNamePath == null)
                {
                    _fileNamePath = new Dictionary<string, string>();
                }
                if (!_fileNamePath.ContainsKey(result.fileName))
                {
                    _isLoaded = false;
                    _fileNamePath.Add(result.fileName,
                        result.filePath);
                    comboBoxSaved.Items.Add(result.fileName);
                    // Passing true makes the selected saved configuration get saved into the new
                    // backup even when no temporary selected-parameters file exists.
                    SaveConfigControllerSelectedFilters(result.fileName, result.initialFolder, saveConfigurations: true);
                    FormModifyFamilies theForm = (this.FindForm() as FormModifyFamilies);
                    if (theForm != null)
                    {
                        theForm.Text = this.Text = Ac.Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" + comboBoxSaved.SelectedItem.ToString();
                    }
                    textBoxShortDescription.Text = _xmlInformation.ShortDescription;
                    comboBoxSaved.SelectedItem = result.fileName;
                    _isLoaded = true;
                }
            }
            // Runs whether or not the write succeeded: if the form is waiting on a save before
            // closing, the flag is cleared and the form closes.
            if (FormModifyFamilies.Saving)
            {
                FormModifyFamilies.Saving = false;
                FormModifyFamilies theForm = (this.FindForm() as FormModifyFamilies);
                if (theForm != null)
                {
                    theForm.Close();
                }
            }
        }

        /// <summary>
        /// Replaces the selected backup with a freshly timestamped file; on the original entry it
        /// falls back to QuickSaveAs.
        /// </summary>
        public void QuickSave()
        {
            if (!comboBoxSaved.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                SaveResultInformation result = SaveFamiliesBackUpFile(_xmlInformation,
                    _bidBrowser.UserFamilies, comboBoxSaved.SelectedItem.ToString());
                if (result != null)
                {
                    if (_fileNamePath == null)
                    {
                        _fileNamePath = new Dictionary<string, string>();
                    }
                    // If the new timestamp equals an existing name, the file is written but the
                    // map, list, old file and configuration are not updated.
                    if (!_fileNamePath.ContainsKey(result.fileName))
                    {
                        _isLoaded = false;
                        _fileNamePath.Add(result.fileName,
                            result.filePath);
                        // The old key is removed only after the new one is added, so the map never
                        // lacks an entry for the current data.
                        _fileNamePath.Remove(result.previousFileName);
                        comboBoxSaved.Items.Remove(result.previousFileName);
                        comboBoxSaved.Items.Add(result.fileName);
                        comboBoxSaved.SelectedItem = result.fileName;
                        if (File.Exists(Path.Combine(result.initialFolder, result.previousFileName + ".xml")))
                        {
                            InputOutputUtilities.DeleteFile(
                                Path.Combine(result.initialFolder, result.previousFileName + ".xml"));
                        }
                        RenameConfigurationControllerFolder(result.fileName, result.initialFolder, result.previousFileName);
                        FormModifyFamilies theForm = (this.FindForm() as FormModifyFamilies);
                        if (theForm != null)
                        {
                            theForm.Text = this.Text = Ac.Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" + comboBoxSaved.SelectedItem.ToString();
                        }
                        _isLoaded = true;
                    }
                }
            }
            else
            {
                QuickSaveAs();
            }
        }

        /// <summary>
        /// Same guard and BeforeSaveAs call as SaveAs, but records the selected backup's name so
        /// InvokeSaveFunction can retire it after writing the new file.
        /// </summary>
        public void Save(bool saveWithChanges = false)
        {
            if (_bidBrowser != null && _bidBrowser._dataTable != null && _bidBrowser.UserFamilies != null)
            {
                if (BeforeSaveAs != null)
                {
                    BeforeSaveAs(null, null);
                }

                TableAndFamilies data = new TableAndFamilies(_bidBrowser._dataTable, _bidBrowser.UserFamilies.OFamily, 
                    _xmlInformation, saveWithChanges);
                data.currentFileDate = comboBoxSaved.SelectedItem.ToString();

                InvokeSaveFunction(data);
            }
        }

        /// <summary>
        /// Shows a marquee progress window, writes the new backup, then swaps the old name for the
        /// new one in the map and list, deletes the old XML and moves its configuration. The window
        /// is hidden at the end only if still shown.
        /// </summary>
        private void InvokeSaveFunction(TableAndFamilies data)
        {
            Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            Families familiesBackUp = new Families();
            familiesBackUp.OFamily = data.families;
            // Pauses the thread for one millisecond after the progress window is shown and before
            // serialization starts.
            Thread.Sleep(1);
            SaveResultInformation result = SaveFamiliesBackUpFile(data.xmlInformation,
            familiesBackUp, data.saveWithChanges, data.currentFileDate);
            if (result != null)
            {
                if (_fileNamePath == null)
                {
                    _fileNamePath = new Dictionary<string, string>();
                }
                if (!_fileNamePath.ContainsKey(result.fileName))
                {
                    // With loading suppressed, selecting the new name only updates the list and
                    // does not reread the file just written.
                    _isLoaded = false;
                    _fileNamePath.Add(result.fileName,
                        result.filePath);
                    _fileNamePath.Remove(result.previousFileName);
                    comboBoxSaved.Items.Remove(result.previousFileName);
                    comboBoxSaved.Items.Add(result.fileName);

                    comboBoxSaved.SelectedItem = result.fileName;
                    // Example: replacing backup A with new name B deletes A.xml from the job
                    // folder, then moves the A configuration files and folder to B.
                    if (File.Exists(Path.Combine(result.initialFolder, result.previousFileName + ".xml")))
                    {
                        InputOutputUtilities.DeleteFile(
                            Path.Combine(result.initialFolder, result.previousFileName + ".xml"));
                    }
                    RenameConfigurationControllerFolder(result.fileName, result.initialFolder, result.previousFileName);
                    FormModifyFamilies theForm = (this.FindForm() as FormModifyFamilies);
                    if (theForm != null)
                    {
                        theForm.Text = this.Text = Ac.Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" + comboBoxSaved.SelectedItem.ToString();
                    }
                    _isLoaded = true;
                }
            }
            if (AfterSaveAs != null)
            {
                AfterSaveAs(null, null);
            }
            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }
        }

        /// <summary>
        /// Reads the old sp/sg paths before switching the global names, because the new paths are
        /// built from those same globals; reversing the order would move each file onto itself.
        /// </summary>
        private void RenameConfigurationControllerFolder(string fileName, string initialFolder, string previousFileName)
        {
            try
            {
                string prevspFile = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                string prevsgFile = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                SB_CommonControlers.selectedParametersFileName = GlobalConstants.Prefix__sp + fileName + ".xml";
                SB_CommonControlers.groupingFileName = GlobalConstants.Prefix__sg + fileName + ".xml";

                string spFile = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                string sgFile = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                try
                {
                    // Each file is moved only if it exists; a failed move, such as when the target
                    // already exists, is ignored and the folder updates still run.
                    if (File.Exists(prevspFile))
                    {
                        File.Move(prevspFile, spFile);
                    }
                    if (File.Exists(prevsgFile))
                    {
                        File.Move(prevsgFile, sgFile);
                    }

                }
                catch { }

                GlobalConstants.Folder_CurrentMultiConfig = FormModifyFamilies.TopFolder + "\\" + fileName + "\\" + GlobalConstants.Folder_MultiConfig;
                GlobalConstants.Folder_CurrentSortFilter = FormModifyFamilies.TopFolder + "\\" + fileName + "\\" + GlobalConstants.Folder_SortFilter;
                // The sort-filter controller gets the new sub-folder so later sort-filter reads
                // and writes use the renamed backup's folder.
                _configController.SortFilterController.AppSubFolder = GlobalConstants.Folder_CurrentSortFilter;

                // The per-backup configuration folder lives in the job folder under the backup
                // name, e.g. initialFolder\A moves to initialFolder\B.
                string previousConfigurationFilePath = Path.Combine(initialFolder, previousFileName);
                if (Directory.Exists(previousConfigurationFilePath))
                {
                    try
                    {
                        string actualConfigurationFilePath = Path.Combine(initialFolder, fileName);
                        Directory.Move(previousConfigurationFilePath, actualConfigurationFilePath);
                    }
                    catch { }
                }
            }
            catch { 
            
            }
        }

        /// <summary>
        /// Writes a new backup beside the selected one, registers it, copies the current
        /// configuration to it, raises AfterSaveAs, closes the form if a close-after-save is
        /// pending, and restarts the timer.
        /// </summary>
        private void InvokeSaveAsFunction(TableAndFamilies data)
        {
            Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("globalCaptionProceedingData"), true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            Families familiesBackUp = new Families();
            familiesBackUp.OFamily = data.families;
            Thread.Sleep(1);
            SaveResultInformation result = SaveFamiliesBackUpFile(data.xmlInformation,
                familiesBackUp, data.saveWithChanges);
            if (result != null)
            {
                if (_fileNamePath == null)
                {
                    _fileNamePath = new Dictionary<string, string>();
                }
                if (!_fileNamePath.ContainsKey(result.fileName))
                {
                    // Without saveWithChanges the new entry is selected silently; with it, the
                    // selection at the end runs while _isLoaded is true, so the handler reloads
                    // the browser from the new file and restarts the timer.
                    if (!result.saveWithChanges)
                    {
                        _isLoaded = false;
                    }

                    _fileNamePath.Add(result.fileName,
                        result.filePath);
                    comboBoxSaved.Items.Add(result.fileName);
                    if (!result.saveWithChanges)
                    {
                        comboBoxSaved.SelectedItem = result.fileName;
                    }
                    // Passing false means the selected configuration is saved only when a
                    // temporary selected-parameters file exists.
                    SaveConfigControllerSelectedFilters(result.fileName, result.initialFolder, saveConfigurations: false);
                    FormModifyFamilies theForm = (this.FindForm() as FormModifyFamilies);
                    if (theForm != null)
                    {
                        theForm.Text = this.Text = Ac.Mui.Localization.GetString("FormModifyFamilies") + " - " + FormModifyFamilies.JobName + ".xml/" + comboBoxSaved.SelectedItem.ToString();
                    }
                    textBoxShortDescription.Text = _xmlInformation.ShortDescription;
                    if (!result.saveWithChanges)
                    {
                        _isLoaded = true;
                    }

                    if (result.saveWithChanges)
                    {
                        comboBoxSaved.SelectedItem = result.fileName;
                    }
                }
            }

            if (AfterSaveAs != null)
            {
                AfterSaveAs(null, null);
            }
            if (FormModifyFamilies.Saving)
            {
                FormModifyFamilies.Saving = false;
                FormModifyFamilies theForm = (this.FindForm() as FormModifyFamilies);
                if (theForm != null)
                {
                    theForm.Close();
                }
            }
            if (Ac.Gui.Forms.Progress.IsShown)
            {
                Ac.Gui.Forms.Progress.Hide();
            }
            // Restarts the timer so both save buttons stay disabled until the timestamp moves past
            // the name of the backup just written.
            StartTimer();
        }

        /// <summary>
        /// Records the selected name and starts a Windows Forms timer, which ticks at its default
        /// 100 millisecond interval because no interval is set.
        /// </summary>
        private void StartTimer()
        {
            if (comboBoxSaved.SelectedItem != null)
            {
                _compare = comboBoxSaved.SelectedItem.ToString();
            }
            _timer = new System.Windows.Forms.Timer();
            _timer.Tick += new EventHandler(_timer_Tick);
            _timer.Enabled = true;
        }

        /// <summary>
        /// Backup names come from the same timestamp function, so while it still returns the
        /// selected name, saving again would produce a name already used; the buttons stay disabled
        /// until the value changes, then the timer stops itself.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            if (!Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true).Equals(_compare))
            {
                _timer.Enabled = false;
                _timer.Dispose();
                DisableControl(false);
            }
            else
            {
                DisableControl(true);
            }
        }

        /// <summary>
        /// Copies each type's current parameters from matching table rows into the family list,
        /// reporting progress, and appends each family to familiesBackUp, whose OFamily list must
        /// already exist.
        /// </summary>
        private static void RefillFamiliesWithNewData(BackgroundWorker worker, TableAndFamilies data, Families familiesBackUp, double count)
        {

            for (int i = 0; i < count; i++)
            {
                {
                    const int progress = (int)100;
                    // count is a double, so this is floating division; for count 3, i=0 gives 33
                    // and i=2 gives 100.
                    int percentage = (int)(((double)(i + 1) / count) * progress);
                    worker.ReportProgress(percentage);
                }

                oFamily fItem = data.families[i];
                try
                {
                    if (fItem != null && fItem.Types != null && fItem.Types.Count > 0)
                    {
                        foreach (oType fType in fItem.Types)
                        {
                            for (int j = 0; j < data.dt.Rows.Count; j++)
                            {
                                // A row matches only when type name, family name and full path all
                                // equal the family's values; every row is scanned, so with several
                                // matches the last row's parameters win.
                                if (data.dt.Rows[j][GlobalConstants.ColumnName_TypeName].Equals(fType.TypeName) &&
                                    data.dt.Rows[j][GlobalConstants.ColumnName_FamilyName].Equals(fItem.oFamilyName) &&
                                    data.dt.Rows[j][GlobalConstants.ColumnName_FullPath].Equals(fItem.oPath))
                                {
                                    try
                                    {
                                        // Rows whose info cell is not a FamilyTypeInfo throw on
                                        // the cast and are skipped, leaving that type's parameters
                                        // unchanged.
                                        FamilyTypeInfo famInfoTMP = (FamilyTypeInfo)(data.dt.Rows[j][GlobalConstants.ColumnName_ZALTEZACurrentFamilyTypeInfo]);
                                        fType.Parameters = famInfoTMP.typeParamsCurrent;
                                    }
                                    catch
                                    { }
                                }
                            }
                        }
                    }
                }
                catch { }
                // Families are appended even when a type lookup failed, so the output always has
                // count entries.
                familiesBackUp.OFamily.Add(fItem);

                Thread.Sleep(1);
            }


        }

        /// <summary>
        /// Repoints the configuration globals from the current backup to backup p, copying its
        /// multi-config folder and sp/sg files, and saves the selected configuration when a
        /// temporary sp file exists or saveConfigurations is true. An empty name or missing
        /// controller does nothing.
        /// </summary>
        private void SaveConfigControllerSelectedFilters(string p, string folder, bool saveConfigurations = false)
        {
            if (_configController != null)
            {
                string jobFileNameWithoutExt = p;
                if (!string.IsNullOrEmpty(jobFileNameWithoutExt))
                {
                    // Captured before the globals change below, since it must point at the folder
                    // of the configuration being copied from.
                    string multiConfigFolderPath = ApplicationData.GetFileName(GlobalConstants.Folder_CurrentMultiConfig);

                    GlobalConstants.Folder_CurrentMultiConfig = FormModifyFamilies.TopFolder + "\\" + jobFileNameWithoutExt + "\\" + GlobalConstants.Folder_MultiConfig;
                    GlobalConstants.Folder_CurrentSortFilter = FormModifyFamilies.TopFolder + "\\" + jobFileNameWithoutExt + "\\" + GlobalConstants.Folder_SortFilter;
                    _configController.SortFilterController.AppSubFolder = GlobalConstants.Folder_CurrentSortFilter;

                    if (Directory.Exists(multiConfigFolderPath))
                    {
                        string actualMultiConfigFolderPath = ApplicationData.GetFileName(GlobalConstants.Folder_CurrentMultiConfig);
                        // The Visual Basic file system helper copies the whole directory tree,
                        // which Directory in System.IO offers no single call for.
                        Computer pc = new Computer();
                        pc.FileSystem.CopyDirectory(multiConfigFolderPath, actualMultiConfigFolderPath);
                    }

                    string spTemp = ApplicationData.GetFileName(GlobalConstants.File_SelectedParametersTMP);
                    string spFilePathPrev = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string sgFilePathPrev = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);

                    SB_CommonControlers.selectedParametersFileName = GlobalConstants.Prefix__sp + jobFileNameWithoutExt + ".xml";
                    SB_CommonControlers.groupingFileName = GlobalConstants.Prefix__sg + jobFileNameWithoutExt + ".xml";

                    string spFilePath = ApplicationData.GetFileName(SB_CommonControlers.selectedParametersFileName);
                    string sgFilePath = ApplicationData.GetFileName(SB_CommonControlers.groupingFileName);
                    try
                    {
                        // The temporary selected-parameters file takes precedence over the
                        // previous backup's sp file as the copy source.
                        if (File.Exists(spTemp))
                        {
                            // File.Copy without the overwrite flag throws if the target exists;
                            // that lands in the catch below and skips the remaining copies and the
                            // configuration save.
                            File.Copy(spTemp, spFilePath);
                        }
                        else if (File.Exists(spFilePathPrev)){
                            File.Copy(spFilePathPrev, spFilePath);
                        }
                        if (File.Exists(sgFilePathPrev))
                        {
                            File.Copy(sgFilePathPrev, sgFilePath);
                            // After copying grouping data, a configuration list still showing the
                            // "please select" prompt has its configuration name removed.
                            if (_configController.ComboBoxSavedConfiguration.SelectedItem != null &&
                                _configController.ComboBoxSavedConfiguration.Text.Equals(Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                            {
                                _configController.DeleteConfigurationName();
                            }
                        }
                        // Uses the non-short-circuit or, so both operands are evaluated.
                        if ((File.Exists(spTemp)) | saveConfigurations)
                        {
                            if (_configController != null)
                            {
                                try
                                {
                                    DataRowView item = _configController.ComboBoxSavedConfiguration.SelectedItem as DataRowView;
                                    if (item != null)
                                    {
                                        string configurationValue = item[_configController.ComboBoxSavedConfiguration.DisplayMember].ToString();
                                        // The configuration is saved only when a real entry is
                                        // shown, not the "please select" prompt.
                                        if (!_configController.ComboBoxSavedConfiguration.Text.Equals(Ac.Mui.Localization.GetString("globalCaptionPleaseSelectConfiguration")))
                                        {
                                            _configController.SaveClick();
                                        }
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                    catch { }
                    // Runs outside the try, so the temporary file is removed even when a copy
                    // failed.
                    if (File.Exists(spTemp)) {
                        InputOutputUtilities.DeleteFile(spTemp);
                    }
                }
            }
        }

        /// <summary>
        /// Writes familiesBackUp with its metadata to a file named by the current timestamp in
        /// _jobDirectory, creating the folder first. A write failure shows the message and returns
        /// null, which each caller treats as nothing saved.
        /// </summary>
        private SaveResultInformation SaveFamiliesBackUpFile(XMLInformation xmlInformation, Families familiesBackUp, bool saveWithChanges, string currentFileDate = "")
        {
            familiesBackUp.XmlInformation = xmlInformation;
            string fileName = Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true) + ".xml";
            string filePath = Path.Combine(_jobDirectory, fileName);
            if (!Directory.Exists(_jobDirectory))
            {
                Directory.CreateDirectory(_jobDirectory);
            }
            try
            {
                ApplicationData.SerializeXmlWithPath(familiesBackUp, filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            SaveResultInformation result = new SaveResultInformation();
            // Replace removes every ".xml" in the name; a name made of the timestamp and one
            // extension leaves just the timestamp.
            result.fileName = fileName.Replace(".xml", "");
            result.filePath = filePath;
            result.folder = FormModifyFamilies.OpendFileNameWithoutExtension;
            result.initialFolder = _jobDirectory;
            result.savedFamilies = familiesBackUp;
            result.previousFileName = currentFileDate;
            result.saveWithChanges = saveWithChanges;
            return result;
        }

        /// <summary>
        /// Same write as the overload above, but the result's saveWithChanges stays false.
        /// </summary>
        private SaveResultInformation SaveFamiliesBackUpFile(XMLInformation xmlInformation, Families familiesBackUp, string currentFileDate = "")
        {
            familiesBackUp.XmlInformation = xmlInformation;
            string fileName = Functions.GetTimestampWithHoursAndMinutesS(DateTime.Now, true) + ".xml";
            string filePath = Path.Combine(_jobDirectory, fileName);
            if (!Directory.Exists(_jobDirectory))
            {
                Directory.CreateDirectory(_jobDirectory);
            }
            try
            {
                ApplicationData.SerializeXmlWithPath(familiesBackUp, filePath);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return null;
            }
            SaveResultInformation result = new SaveResultInformation();
            result.fileName = fileName.Replace(".xml", "");
            result.filePath = filePath;
            result.folder = FormModifyFamilies.OpendFileNameWithoutExtension;
            result.initialFolder = _jobDirectory;
            result.savedFamilies = familiesBackUp;
            result.previousFileName = currentFileDate;
            return result;
        }

        /// <summary>
        /// true disables Save and Save As, false enables them; the list, Delete and Show/Edit are
        /// left alone.
        /// </summary>
        public void DisableControl(bool status)
        {
            buttonSave.Enabled = !status;
            buttonSaveAs.Enabled = !status;
        }

        /// <summary>
        /// The original entry cannot be deleted. Deleting a backup removes its saved data, then
        /// selects the original entry with loading enabled, so the browser reloads the original
        /// file.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            if (comboBoxSaved.SelectedItem != null &&
                !comboBoxSaved.SelectedItem.ToString().Equals(Ac.Mui.Localization.GetString("comboBoxItemOriginal")))
            {
                string filePath = _fileNamePath[comboBoxSaved.SelectedItem.ToString()];
                try
                {
                    SavedJobsData.DeleteAllByFileName(filePath);
                    comboBoxSaved.SelectedItem = Ac.Mui.Localization.GetString("comboBoxItemOriginal");
                }
                catch { }
                // Runs outside the try, so the entry leaves the list even when deletion or the
                // reselection threw.
                comboBoxSaved.Items.Remove(System.IO.Path.GetFileNameWithoutExtension(filePath));
            }
        }

        /// <summary>
        /// Opens the job information dialog in edit mode; on confirmation the browser's families
        /// are rewritten to the selected entry's file with the new information, and any write error
        /// is ignored.
        /// </summary>
        private void buttonShowEdit_Click(object sender, EventArgs e)
        {
            if (FamilyReader.XmlInformationDataFill(ref _xmlInformation, true,
                Ac.Mui.Localization.GetString("FormJobStoringInformation"), false, Ac.Mui.Localization.GetString("buttonSave")))
            {
                try
                {
                    _bidBrowser.UserFamilies.XmlInformation = _xmlInformation;
                    // Writes to whichever path the selected entry maps to, including
                    // _originalFilePath when the original entry is selected.
                    ApplicationData.SerializeXmlWithPath(_bidBrowser.UserFamilies, _fileNamePath[comboBoxSaved.SelectedItem.ToString()]);
                    textBoxShortDescription.Text = _xmlInformation.ShortDescription;
                }
                catch (Exception)
                {
                }
            }
        }


    }
}
