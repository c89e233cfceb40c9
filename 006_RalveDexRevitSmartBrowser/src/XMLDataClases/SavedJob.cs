/*
 * Holds one saved job record and shows its history. The path-based constructor derives the file
 * name fields from the original file path. ShowHistory is a chain of overloads that goes from the
 * job file's location to its history folder, then to the backup files in it, then to the metadata
 * parsed from each file, and finally to a read-only form. Each step stops with the same "history
 * not found" message naming JobName when its input is missing or empty.
 */
using System.Collections.Generic;
using System.IO;
using Ac.Mui;
using RalveDex.Utilities;
using RalveDex.Revit.Extentions;

using System.Text;
using System.Windows.Forms;
using RalveDex.Revit.SmartBrowser.ModifyManager;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    public class SavedJob
    {
        public string JobName = string.Empty;
        public string JobOriginalFilePath = string.Empty;
        public string OriginalFilePath = string.Empty;
        public string OriginalFileNameWithoutExt = string.Empty;
        public string OriginalFileName = string.Empty;
        public string ModificationRunDate = string.Empty;

        public SavedJob()
        {

        }

        /// <summary>
        /// Example: originalFilePath "D:\Lib\Wall.rfa" gives OriginalFileName "Wall.rfa" and
        /// OriginalFileNameWithoutExt "Wall".
        /// </summary>
        public SavedJob(string jobName, string jobOriginalFilePath,string originalFilePath)
        {
            JobName = jobName;
            JobOriginalFilePath = jobOriginalFilePath;
            OriginalFilePath = originalFilePath;
            OriginalFileNameWithoutExt = Path.GetFileNameWithoutExtension(originalFilePath);
            OriginalFileName = Path.GetFileName(originalFilePath);
        }

        internal void ShowHistory()
        {
            // The history folder sits next to the job file. For JobOriginalFilePath
            // "D:\Jobs\A.xml" it is "D:\Jobs" combined with Folder_History.
            string jobPath = Path.Combine(Path.GetDirectoryName(JobOriginalFilePath), GlobalConstants.Folder_History);

            if (Directory.Exists(jobPath))
                ShowHistory(jobPath);
            else
            {
                MessageBox.Show(string.Format(Localization.GetString("messageJobHistoryNotFound"), JobName),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        internal void ShowHistory(string folderHistory)
        {
            // Only files that pass the backup-name rule of GetAllBackUpFiles are considered. That
            // method returns an empty list rather than null when it fails.
            var historyFiles = SavedJobsData.GetAllBackUpFiles(folderHistory);

            if (historyFiles != null && historyFiles.Count > 0)
                ShowHistory(historyFiles);
            else
            {
                MessageBox.Show(string.Format(Localization.GetString("messageJobHistoryNotFound"), JobName),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        internal void ShowHistory(List<string> jobHistoryFiles)
        {
            Dictionary<string, XMLInformation> xmlInformationsDic = new Dictionary<string, XMLInformation>();
            foreach (var fl in jobHistoryFiles)
            {
                if (File.Exists(fl))
                {
                    // Entries are keyed by file name without extension. When two paths share that
                    // key, the first one parsed wins. Files that no longer exist, or whose parse
                    // returns null, are skipped.
                    string jobName = Path.GetFileNameWithoutExtension(fl);
                    var fromfl = Families.GetXMLInformationFromXMLByLinque(fl);
                    if (fromfl != null && !xmlInformationsDic.ContainsKey(jobName))
                    {
                        xmlInformationsDic.Add(jobName, fromfl);
                    }
                }
            }


            if (xmlInformationsDic != null && xmlInformationsDic.Count > 0)
                ShowHistory(xmlInformationsDic);
            else
            {
                MessageBox.Show(string.Format(Localization.GetString("messageJobHistoryNotFound"), JobName),
                                CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        internal void ShowHistory(Dictionary<string, XMLInformation> xmlInformationsDic)
        {
            FormXMLInformation jobHistory = new FormXMLInformation();
            jobHistory.InitializeHistoryControl(this.JobName, xmlInformationsDic);
            // The form is only for viewing: OK is hidden and every metadata text box is disabled.
            jobHistory.ButtonOK.Visible = false;
            jobHistory.TextBoxCompanyName.Enabled = false;
            jobHistory.TextBoxDateCreated.Enabled = false;
            jobHistory.TextBoxDateModified.Enabled = false;
            jobHistory.TextBoxPersonCreated.Enabled = false;
            jobHistory.TextBoxPersonModified.Enabled = false;
            jobHistory.TextBoxShortDescription.Enabled = false;
            // Unlike the disabled boxes, the description stays enabled but read-only, so its text
            // can still be scrolled and selected without being edited.
            jobHistory.RichTextBoxDescription.ReadOnly = true;
            jobHistory.RichTextBoxDescription.Enabled = true;
            // Modal; returns once the user closes the history window.
            jobHistory.ShowDialog();
        }
    }
}
