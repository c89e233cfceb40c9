/*
 * Runs a saved family-modification job against its original library. The command lists only saved
 * jobs, takes the first checked one, and loads the job's newest saved file and the original
 * library. Both are handed to FamilyUtility.OpenAndModifyFamilies. Afterwards it stamps the run
 * date on the matching saved jobs, rewrites the job's base XML with the families extracted as
 * updated from the original library, and moves the job's backup files into a history folder.
 */
using Ac.Mui;
using Autodesk.Revit.DB;
using RalveDex.Revit.Extentions.Utilities;
using Autodesk.Revit.UI;
using RalveDex.Revit.SmartBrowser.Forms;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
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
    public class ExternalCommandOpenAndModifyFamilies
    {
        internal static Result ZALTEZAExecute(UIApplication uiApp, ref string message, ElementSet elements)
        {
            var xmlFields = CommonFunctions.CommonFunctions.GetXMLConfiguration();
            var filesDictionary = new Dictionary<string, DataTable>();
            var selectedJobList = SavedJobsData.GetExistingSavedJobs();
            var dataTableSavedJobs = FormSelectItem.FormDataTableForSavedJobsForFormSelectItem(selectedJobList);
            if (dataTableSavedJobs != null && dataTableSavedJobs.Rows.Count > 0)
            {
                filesDictionary.Add(Localization.GetString("globalCaptionSavedJobs"), dataTableSavedJobs);
            }

            // With no saved jobs there is nothing to run, so the command shows a message and stops
            // before building the picker.
            if (dataTableSavedJobs == null || (dataTableSavedJobs != null && dataTableSavedJobs.Rows.Count == 0))
            {
                MessageBox.Show(Localization.GetString("messageNoSavedJobs"), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return Result.Cancelled;
            }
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
            // Here the picker only chooses a job: its delete button is hidden and its category
            // combo box is disabled.
            formSelectItem.ButtonDelete.Visible = false;
            formSelectItem.ComboBoxSelectItemCategory.Enabled = false;

            if (formSelectItem.ShowDialog() == DialogResult.OK)
            {

                string strSelectedFullPath = string.Empty;
                string oJobFolder = string.Empty;
                string strJobName = string.Empty;
                string strSelectedOrinalFilePath = string.Empty;
                // Only the first checked row is read. An empty full path means nothing was chosen,
                // and the command goes on to the final return.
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
                            oJobFolder = item.Cells[GlobalConstants.ColumnName_JobFolder].Value as string;
                            strJobName = item.Cells[GlobalConstants.ColumnName_JobName].Value as string;
                            strSelectedOrinalFilePath = item.Cells[GlobalConstants.ColumnName_OriginailFilePath].Value as string;
                            break;
                        }
                        catch { }
                    }
                }

                if (!string.IsNullOrEmpty(strSelectedFullPath))
                {
                    string strSelectedJobName = Path.GetFileNameWithoutExtension(strSelectedFullPath);
                    // originalFile is the job's base XML in the job folder, for example
                    // JobFolder\Doors.xml for job Doors. It is rewritten after a run.
                    string originalFile = Path.Combine(oJobFolder, strJobName + ".xml");
                    if (!Directory.Exists(oJobFolder))
                    {
                        Directory.CreateDirectory(oJobFolder);
                    }

                    var families = new Families();
                    var originalFamilies = new Families();
                    // The newest saved file of the job is what gets applied. If it is not on disk,
                    // nothing more happens.
                    var jobLatestFilePath = SavedJobsData.GetLatestFileofSavedJob(oJobFolder, strJobName);
                    if (File.Exists(jobLatestFilePath))
                    {
                        // The job file is opened with true and the original library with false as
                        // the second argument. A null job file stops the command with the
                        // empty-file message.
                        families = Families.OpenFamiliesLibraryFromPath(jobLatestFilePath, true);
                        if (families == null)
                        {
                            MessageBox.Show(
                                string.Format(Localization.GetString("messageFileIsEmpty"), jobLatestFilePath),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK,
                                MessageBoxIcon.Asterisk);
                            return Result.Cancelled;
                        }
                        originalFamilies = Families.OpenFamiliesLibraryFromPath(strSelectedOrinalFilePath, false);
                        FamilyUtility.OpenAndModifyFamilies(families, originalFamilies, uiApp, jobLatestFilePath, strSelectedOrinalFilePath);
                        if (selectedJobList != null && selectedJobList.SavedJobs != null && selectedJobList.SavedJobs.Count > 0)
                        {
                            foreach (var item in selectedJobList.SavedJobs)
                            {
                                if (item.JobName.Equals(strJobName) && item.JobOriginalFilePath.Equals(strSelectedFullPath))
                                {
                                    // Each saved job with this job name and this original path
                                    // gets the job file's last write time as its run date. The
                                    // whole list is then saved back.
                                    item.ModificationRunDate = File.GetLastWriteTime(jobLatestFilePath).ToString();
                                }
                            }

                            SavedJobsData.SaveJobs(selectedJobList);
                            // The move to history happens only inside this check, that is, only
                            // when the saved job list is not empty.
                            MoveCurrentJobJobsToHistoryFolder(oJobFolder, strSelectedOrinalFilePath, originalFile, families);
                        }

                    }

                }

            }
            // Reached on every path that gets past the saved-jobs check, whether or not a job was
            // chosen.
            ProgressUtilities.Hide();
            return Result.Cancelled;
        }

        /// <summary>
        /// Creates the history folder under the job folder. The passed families object is changed
        /// in place: its OFamily becomes what ExtractedUpdatedFamiliesFromOriginalLibrary returns
        /// for the original file, or an empty list when that is null. Both descriptions are then
        /// blanked. The result overwrites jobOriginalFile before the backups are moved.
        /// </summary>
        private static void MoveCurrentJobJobsToHistoryFolder(string jobFolder, string originalFilePath, string jobOriginalFile, Families families)
        {
            string folderHistory = Path.Combine(jobFolder, GlobalConstants.Folder_History);
            if (!Directory.Exists(folderHistory))
            {
                Directory.CreateDirectory(folderHistory);
            }

            if (Directory.Exists(folderHistory))
            {
                var families1 = Families.ExtractedUpdatedFamiliesFromOriginalLibrary(originalFilePath, families);
                if (families1 == null)
                {
                    families1 = new List<oFamily>();
                }
                families.OFamily = families1;
                if (families.XmlInformation != null)
                {
                    families.XmlInformation.ModificationDescription = "";
                    families.XmlInformation.ShortDescription = "";
                }
                ApplicationData.SerializeXmlWithPath(families, jobOriginalFile);
                MoveJobsFilesToHistoryFolder(jobFolder, folderHistory);
            }
        }

        /// <summary>
        /// Moves every backup file GetAllBackUpFiles finds for the job into the history folder. A
        /// folder beside the backup with the backup's base name is deleted with its contents first.
        /// For JobFolder\b1.ext that folder is JobFolder\b1, and the file then goes to the history
        /// folder as b1.ext.
        /// </summary>
        private static void MoveJobsFilesToHistoryFolder(string jobFolder, string folderHistory)
        {
            var zipFilesPath = SavedJobsData.GetAllBackUpFiles(jobFolder);
            if (zipFilesPath != null && zipFilesPath.Count > 0)
            {
                foreach (var filePath in zipFilesPath)
                {
                    string fileNameToMove = Path.Combine(folderHistory, Path.GetFileName(filePath));
                    string folderTomzip = Path.Combine(jobFolder, Path.GetFileNameWithoutExtension(filePath));
                    if (Directory.Exists(folderTomzip))
                    {
                        Directory.Delete(folderTomzip, true);
                    }
                    // File.Move throws an IOException if the history folder already holds a file
                    // of that name, which ends the loop.
                    File.Move(filePath, fileNameToMove);
                }
            }
        }
    }
}
