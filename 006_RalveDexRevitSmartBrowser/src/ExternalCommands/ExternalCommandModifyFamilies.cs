/*
 * Revit commands for editing family libraries described in XML files.
 * CreateAllParameterTypesInFamily adds one family parameter per ParameterType value to the open
 * family document in a single transaction. ModifyFamilies fills a picker with saved jobs and with
 * existing XML files from the load configuration, then takes the first checked row. It makes sure
 * the job folder holds its own XML copy of the library, loads the newest saved state of the job,
 * and opens FormModifyFamilies on it. Several static values on GlobalConstants and
 * FormModifyFamilies are set from the chosen job before that form is created.
 */
using Ac.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Common;
using RalveDex.Repository;
using RalveDex.Revit.NetworkLicense.CustomException;
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.Repositiries;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace RalveDex.Revit.SmartBrowser.ExternalCommands
{
    public class ExternalCommandModifyFamilies
    {
        /// <summary>
        /// Adds a type parameter (the false argument) for every ParameterType value, named after
        /// the value and placed in the INVALID group. All additions share one transaction, which is
        /// committed after the loop. A value that AddParameter rejects is dropped by the empty
        /// catch, so one failure does not stop the rest.
        /// </summary>
        internal static Result CreateAllParameterTypesInFamily(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var activeDocument = uiApp.ActiveUIDocument.Document;
            Transaction transaction = new Transaction(activeDocument);
            transaction.Start("Create all parameter types");
            
            FamilyManager f_mgr = activeDocument.FamilyManager;
            foreach (var item in System.Enum.GetValues(typeof(ParameterType)))
            {
                try
                {
                    string parameterName = ((ParameterType)item).ToString();
                    if (f_mgr.get_Parameter(parameterName) != null)
                    {
                        // Even if there is an existing parameter with the same name, the code will still add it, just in lowercase.
                        parameterName = parameterName.ToLower();
                    }
                    // Example: if a parameter named Length already exists, the new one is named
                    // length. If that name is rejected too, the catch skips it.
                    f_mgr.AddParameter(parameterName, BuiltInParameterGroup.INVALID, (ParameterType)item, false);

                }
                catch { }
            }
            transaction.Commit();
            return Result.Succeeded;
        }

        /// <summary>
        /// Builds the picker's source tables, one per caption: saved jobs, and read files taken
        /// from the configuration paths. A caption is added only when its table has rows, so the
        /// picker can receive an empty dictionary.
        /// </summary>
        internal static Result ModifyFamilies(UIApplication uiApp, ref string message, Autodesk.Revit.DB.ElementSet elements)
        {
            var dataLoadConfiguration = CommonFunctions.CommonFunctions.GetXMLConfiguration();
            var filesDictionary = new Dictionary<string, DataTable>();
            var selectedJobList = SavedJobsData.GetExistingSavedJobs();
            var dataTableSavedJobs = FormSelectItem.FormDataTableForSavedJobsForFormSelectItem(selectedJobList);
            if (dataTableSavedJobs != null && dataTableSavedJobs.Rows.Count > 0)
            {
                filesDictionary.Add(Localization.GetString("globalCaptionSavedJobs"), dataTableSavedJobs);
            }

            // Both tables share the same nine-column layout. The first four columns (saved job,
            // full path, job folder, original path) carry data for the selection; they get false
            // in the boolean array and width 10 in the array passed to FormSelectItem.
            var dataTableReadFiles = new DataTable();
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_SavedJob, typeof(SavedJob));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_FullPath, typeof(string));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_JobFolder, typeof(string));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_OriginailFilePath, typeof(string));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_Select, typeof(bool));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_OriginalFileName, typeof(string));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_JobName, typeof(string));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_Date, typeof(string));
            dataTableReadFiles.Columns.Add(GlobalConstants.ColumnName_ModificationRunDate, typeof(string));
            if (dataLoadConfiguration != null && dataLoadConfiguration.Paths != null && dataLoadConfiguration.Paths.Count > 0)
            {
                // Missing files are removed from the configuration's own Paths list. The rest are
                // sorted newest first by last write time, so the most recently changed library is
                // listed at the top.
                dataLoadConfiguration.Paths.RemoveAll(x => !File.Exists(x));
                dataLoadConfiguration.Paths = dataLoadConfiguration.Paths.OrderByDescending(x => File.GetLastWriteTime(x)).ToList();
                foreach (var item in dataLoadConfiguration.Paths)
                {
                    if (File.Exists(item))
                    {
                        // The job folder nests the file's base name twice under InitialDirectory.
                        // For C:\lib\Doors.xml it is InitialDirectory\Doors\Doors.
                        string strJobFolder = Path.Combine(GlobalConstants.InitialDirectory, Path.GetFileNameWithoutExtension(item));
                        strJobFolder = Path.Combine(strJobFolder, Path.GetFileNameWithoutExtension(item));
                        string strFileModificationTime = Functions.GetTimestampWithHoursAndMinutes(File.GetLastWriteTime(item), false);
                        // The full path and original path columns both receive the file's own
                        // path, and Select starts false. Only eight values are given for nine
                        // columns, so the modification run date column stays unset for read files.
                        dataTableReadFiles.Rows.Add(new object[] { null, item, strJobFolder, item, false, Path.GetFileName(item), Path.GetFileNameWithoutExtension(item), strFileModificationTime });
                    }
                }
            }
            if (dataTableReadFiles.Rows.Count > 0)
            {
                filesDictionary.Add(Localization.GetString("globalCaptionReadFiles"), dataTableReadFiles);
            }

            // An empty table with the same columns. Only its DefaultView is handed to
            // FormSelectItem, and the table is disposed right after the form is constructed.
            var dataTable = new DataTable();
            dataTable.Columns.Add(GlobalConstants.ColumnName_SavedJob, typeof(SavedJob));
            dataTable.Columns.Add(GlobalConstants.ColumnName_FullPath, typeof(string));
            dataTable.Columns.Add(GlobalConstants.ColumnName_JobFolder, typeof(string));
            dataTable.Columns.Add(GlobalConstants.ColumnName_OriginailFilePath, typeof(string));
            dataTable.Columns.Add(GlobalConstants.ColumnName_Select, typeof(bool));
            dataTable.Columns.Add(GlobalConstants.ColumnName_OriginalFileName, typeof(string));
            dataTable.Columns.Add(GlobalConstants.ColumnName_JobName, typeof(string));
            dataTable.Columns.Add(GlobalConstants.ColumnName_Date, typeof(string));
            dataTable.Columns.Add(GlobalConstants.ColumnName_ModificationRunDate, typeof(string));

            var formSelectItem = new FormSelectItem(
                filesDictionary,
                dataTable.DefaultView,
                Localization.GetString("FormSelectItem"),
                DataGridViewSelectionMode.FullRowSelect,
                new bool[] { false, false, false, false, true, true, true, true, true },
                new int[] { 10, 10, 10, 10, 50, 160, 120, 120, 180 },
                new string[] { GlobalConstants.ColumnName_SavedJob, GlobalConstants.ColumnName_FullPath, GlobalConstants.ColumnName_JobFolder, GlobalConstants.ColumnName_OriginailFilePath, " ", GlobalConstants.ColumnName_OriginalFileName, GlobalConstants.ColumnName_Name, GlobalConstants.ColumnName_Date, GlobalConstants.ColumnName_ModificationRunDate });
            // Free the memory.
            dataTable.Dispose();
            // The picker opens centered on the screen instead of at the mouse, with the cancel
            // button relabelled as close and the history button shown.
            formSelectItem.SetFormLocationByMouse = false;
            formSelectItem.StartPosition = FormStartPosition.CenterScreen;
            formSelectItem.buttonCancel.Text = Localization.GetString("buttonClose");
            formSelectItem.ButtonShowHistory.Visible = true;

            // Everything below runs only when the picker closes with OK. Any other result goes
            // straight to the final return.
            if (formSelectItem.ShowDialog() == DialogResult.OK)
            {

                string strSelectedFullPath = string.Empty;
                string strSelectedJobName = string.Empty;
                string strJobName = string.Empty;
                string strSelectedOrinalFilePath = string.Empty;
                // Only the first checked row is used: the loop copies its four path and name cells
                // and then breaks. If no row is checked, strSelectedFullPath stays empty and
                // nothing below runs. A row whose cells cannot be read is skipped by the catch,
                // and the next checked row is tried.
                var eQuery = from item in RalveDex.Utilities.DgvUtils.GetDataGridViewRows(formSelectItem.dataGrid)
                             let isChecked = (bool)item.Cells[GlobalConstants.ColumnName_Select].Value
                             where isChecked == true
                             select item;
                if (eQuery != null)
                {
                    foreach (var item in eQuery)
                    {
                        try
                        {
                            strSelectedFullPath = item.Cells[GlobalConstants.ColumnName_FullPath].Value as string;
                            strSelectedJobName = item.Cells[GlobalConstants.ColumnName_JobFolder].Value as string;
                            strJobName = item.Cells[GlobalConstants.ColumnName_JobName].Value as string;
                            strSelectedOrinalFilePath = item.Cells[GlobalConstants.ColumnName_OriginailFilePath].Value as string;
                            break;
                        }
                        catch { }
                    }
                }

                if (!string.IsNullOrEmpty(strSelectedFullPath))
                {
                    string selectedJobName = Path.GetFileNameWithoutExtension(strSelectedFullPath);
                    // blnMatch starts true and turns false when a saved job already has this job
                    // name and this original path. Only a true value registers a new saved job
                    // below, so one file is not saved as a job twice. Example: the selected path
                    // C:\lib\Doors.xml gives the job name Doors.
                    bool blnMatch = true;
                    
                    if (selectedJobList != null && selectedJobList.SavedJobs != null && selectedJobList.SavedJobs.Count > 0)
                    {
                        var eQuery1 = from s in selectedJobList.SavedJobs
                                      where s.JobName.Equals(selectedJobName) && s.JobOriginalFilePath.Equals(strSelectedFullPath)
                                      select s;
                        if (eQuery1 != null && eQuery1.Count() > 0)
                        {
                            blnMatch = false;
                        }
                    }
                    
                    // The job folder's own copy of the library is named after the JobName cell.
                    // For the example above that is InitialDirectory\Doors\Doors\Doors.xml.
                    string originalJosXMLPath = Path.Combine(strSelectedJobName, strJobName + ".xml");
                    if (!Directory.Exists(strSelectedJobName))
                    {
                        Directory.CreateDirectory(strSelectedJobName);
                    }
                    var CurrentFaimlies = new Families();
                    string pathToBeLoaded = string.Empty;
                    // This file's absence decides the branch. On the first use of a library, the
                    // library is copied into the job folder. On later uses, the job's saved state
                    // is loaded.
                    if (!File.Exists(originalJosXMLPath))
                    {
                        CurrentFaimlies = Families.OpenFamiliesLibraryFromPath(strSelectedFullPath, true);
                        if (CurrentFaimlies == null)
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageFileIsEmpty"), strSelectedFullPath), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }

                        // A library whose XmlInformation CheckIfXmlIsOldVersion judges old is
                        // refused before the copy is written.
                        if (CurrentFaimlies != null && CommonFunctions.CommonFunctions.CheckIfXmlIsOldVersion(CurrentFaimlies.XmlInformation))
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageOldVersion"), strSelectedOrinalFilePath, CurrentComponent.Component.DisplayName), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }

                        // The parsed library is serialized into the job folder and becomes the
                        // file the form works on. It is then registered as a saved job when no
                        // matching job exists.
                        ApplicationData.SerializeXmlWithPath(CurrentFaimlies, originalJosXMLPath);
                        pathToBeLoaded = originalJosXMLPath;
                        if (blnMatch)
                        {
                            SavedJobsData.SaveJobs(selectedJobName, originalJosXMLPath, strSelectedFullPath);
                        }
                    }
                    else
                    {
                        // For an existing job, the newest saved file from GetLatestFileofSavedJob
                        // is read first by XML deserialization. If that returns null for an
                        // existing file, the XDocument parser is tried. Any exception clears the
                        // result so the fallback below runs.
                        string latestJobFilePath = SavedJobsData.GetLatestFileofSavedJob(strSelectedJobName, strJobName);
                        try
                        {
                            CurrentFaimlies = (Families)ApplicationData.DeserializeXmlFromPath(CurrentFaimlies.GetType(), latestJobFilePath, false);
                            if (CurrentFaimlies == null && File.Exists(latestJobFilePath))
                            {
                                CurrentFaimlies = FamiliesRepositoryBySerializationAndParsing.ParseXMLByXDocumentAndLinque(latestJobFilePath);
                            }
                            pathToBeLoaded = latestJobFilePath;
                        }
                        catch (Exception)
                        {
                            CurrentFaimlies = null;
                        }

                        if (CurrentFaimlies == null)
                        {
                            try
                            {
                                // A fresh instance is assigned because GetType() is called on
                                // CurrentFaimlies, which can be null after the attempt above. The
                                // fallback reads the job's own copy in the same two ways, and
                                // reports any exception in a message box.
                                CurrentFaimlies = new Families();
                                CurrentFaimlies = (Families)ApplicationData.DeserializeXmlFromPath(CurrentFaimlies.GetType(), originalJosXMLPath, false);
                                if (CurrentFaimlies == null && File.Exists(originalJosXMLPath))
                                {
                                    CurrentFaimlies = FamiliesRepositoryBySerializationAndParsing.ParseXMLByXDocumentAndLinque(originalJosXMLPath);
                                }
                                pathToBeLoaded = originalJosXMLPath;
                            }
                            catch (Exception ex)
                            {
                                MessageBox.Show(ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            }
                        }

                        if (CurrentFaimlies == null)
                        {
                            MessageBox.Show(string.Format(Localization.GetString("messageFileIsEmpty"), strSelectedFullPath), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }
                    }

                    // The form opens only for a library with at least one family. Otherwise
                    // messageNoFamilyFile is shown.
                    if (CurrentFaimlies != null && CurrentFaimlies.OFamily != null && CurrentFaimlies.OFamily.Count > 0)
                    {
                        var niceLabelFileName = Path.GetFileNameWithoutExtension(pathToBeLoaded);
                        bool blnMultiConfig = false;
                        string strXmlFilePath = strJobName + ".xml";
                        // topFolder joins the original file's base name and the job name with a
                        // backslash, for example Doors\Doors. TopFolder and JobName are static on
                        // FormModifyFamilies and are set before the form is created.
                        string topFolder = Path.GetFileNameWithoutExtension(strSelectedOrinalFilePath) + "\\" + strJobName;
                        FormModifyFamilies.TopFolder = topFolder;
                        FormModifyFamilies.JobName = strJobName;
                        string folderJson = topFolder;
                        // A loaded file name that splits on '-' into exactly six parts, such as
                        // a-b-c-d-e-f, is handled as one configuration of a multi-configuration
                        // job. Its name is appended to the JSON folder and to the title, and it is
                        // later selected in XmlController. Any other count, such as the one part
                        // of Doors, keeps the job-level folder.
                        string[] arrSelectedJobName = niceLabelFileName.Split(new char[] { '-' });
                        if (arrSelectedJobName != null && arrSelectedJobName.Count() == 6)
                        {
                            folderJson = topFolder + "\\" + niceLabelFileName;
                            strXmlFilePath = strXmlFilePath + "/" + niceLabelFileName;
                            blnMultiConfig = true;
                        }
                        // The static multi-config and sort/filter folder paths are built from
                        // folderJson. For example, Doors\Doors is followed by Folder_MultiConfig.
                        GlobalConstants.Folder_CurrentMultiConfig = folderJson + "\\" + GlobalConstants.Folder_MultiConfig;
                        GlobalConstants.Folder_CurrentSortFilter = folderJson + "\\" + GlobalConstants.Folder_SortFilter;

                        // The order here matters: the original path, job directory, title suffix
                        // and XmlInformation are assigned first. InitializeConfiguration runs
                        // next, and SetSelected runs last, only when XmlController is not null.
                        var modifyFamiliiesForm = new FormModifyFamilies(uiApp, niceLabelFileName, CurrentFaimlies);
                        modifyFamiliiesForm.OriginalFilePath = strSelectedFullPath;
                        modifyFamiliiesForm.bidBrowser.OriginalFilePath = strSelectedFullPath;
                        FormModifyFamilies.JobDirectory = strSelectedJobName;
                        modifyFamiliiesForm.Text = modifyFamiliiesForm.Text + " - " + strXmlFilePath;
                        modifyFamiliiesForm.XmlInformation = CurrentFaimlies.XmlInformation;
                        modifyFamiliiesForm.InitializeConfiguration();
                        if (blnMultiConfig && modifyFamiliiesForm.XmlController != null)
                        {
                            modifyFamiliiesForm.XmlController.SetSelected(niceLabelFileName);
                        }
                        modifyFamiliiesForm.ShowDialog();
                    }
                    else
                    {
                        MessageBox.Show(Localization.GetString("messageNoFamilyFile"), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }

            }

            // Cancelled is returned here whether or not the modify form was shown.
            return Result.Cancelled;
        }

        private static void FillDictionaryWithJobs(DataLoadConfigurationFields dataLoadConfiguration, Dictionary<string, DataTable> filesDictionary)
        {
        }
    }
}
