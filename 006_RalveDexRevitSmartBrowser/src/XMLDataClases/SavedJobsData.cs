/*
 * Keeps the list of saved jobs in an XML file in application data and manages the files that
 * belong to a job. GetExistingSavedJobs always yields an object with a non-null list, and SaveJobs
 * reads that list, appends to it and writes it back. Backup files inside a job folder are
 * recognised by one name rule: the file name has no underscore and exactly five hyphens. That rule
 * is repeated in GetAllBackUpFiles, in the two delete methods that scan a folder, and in
 * GetLatestFileofSavedJob. Each backup name and each job name can have two companion files in
 * application data, built from Prefix__sp and Prefix__sg. Most failures are caught and ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ac.Mui;
using RalveDex.Utilities;
using RalveDex.Revit.Extentions;

using System.Windows.Forms;
using RalveDex.Revit.SmartBrowser.ModifyManager;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    public class SavedJobsData
    {
        /// <summary>
        /// Initialised here so that a freshly built instance never has a null list.
        /// </summary>
        public List<SavedJob> SavedJobs = new List<SavedJob>();

        public SavedJobsData()
        {

        }

        /// <summary>
        /// A null argument keeps the empty default list instead of replacing it.
        /// </summary>
        public SavedJobsData(List<SavedJob> savedJobs)
        {
            if (savedJobs != null)
                SavedJobs = savedJobs;
        }

        public static void SaveJobs(string jobName, string originalJobPath, string originalFilePath)
        {
            try
            {
                // The stored list is read first so the new job is appended to the existing entries
                // rather than replacing them. The new job is not compared against the jobs already
                // stored.
                var existingJobs = GetExistingSavedJobs();
                var newJob = new SavedJob(jobName, originalJobPath, originalFilePath);
                existingJobs.SavedJobs.Add(newJob);

                // The whole list is rewritten. Any exception from reading or writing is swallowed,
                // so the caller gets no signal that saving failed.
                AppDomainUtils.ApplicationData.SerializeXml(existingJobs, GlobalConstants.File_SavedJobs);
            }
            catch
            {
            }
        }

        public static void SaveJobs(SavedJobsData savedJobs)
        {
            try
            {
                // A null or empty list is never written, so in that case the stored file keeps
                // whatever it held before.
                if (savedJobs != null && savedJobs.SavedJobs != null && savedJobs.SavedJobs.Count > 0)
                {
                    AppDomainUtils.ApplicationData.SerializeXml(savedJobs, GlobalConstants.File_SavedJobs);
                }
            }
            catch
            {

            }
        }

        public static SavedJobsData GetExistingSavedJobs()
        {
            SavedJobsData savedJob = new SavedJobsData();
            try
            {
                // The as-cast yields null if the stored content is not a SavedJobsData. That case,
                // a thrown exception and a null list are all turned into empty data below, so
                // callers never get null.
                savedJob = AppDomainUtils.ApplicationData.DeserializeXml(savedJob.GetType(), GlobalConstants.File_SavedJobs) as SavedJobsData;
            }
            catch
            {
                savedJob = null;
            }
            if (savedJob == null)
                savedJob = new SavedJobsData();

            if (savedJob.SavedJobs == null)
                savedJob.SavedJobs = new List<SavedJob>();

            return savedJob;
        }

        public static List<string> GetAllBackUpFiles(string jobFolder)
        {
            List<string> backups = new List<string>();

            try
            {
                // Only the top level of the folder is searched.
                string[] backupFiles = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);

                if (backupFiles != null && backupFiles.Count() > 0)
                {
                    foreach (var fle in backupFiles)
                    {
                        // Name rule: the last path segment must contain no '_' and must split into
                        // exactly six parts on '-'. Example: "a-b-c-d-e-f.xml" is kept, while
                        // "a_b-c-d-e-f-g.xml" and "a-b.xml" are dropped.
                        var splitSpName = fle.Split('\\').Last().Split('_');
                        if (splitSpName != null && splitSpName.Count() == 1)
                        {
                            var def = fle.Split('\\').Last().Split('-');
                            if (def != null && def.Count() == 6)
                                backups.Add(fle);
                        }
                    }
                }
            }
            catch
            {
                // A missing or unreadable folder gives an empty list, never null.
                backups = new List<string>();
            }
            return backups;
        }

        /// <summary>
        /// Example: for "D:\Jobs\A.xml" it deletes that file, then the folder "D:\Jobs\A" with its
        /// contents, then the application-data files named Prefix__sp + "A.xml" and Prefix__sg +
        /// "A.xml". A failed folder delete is ignored and the remaining deletes still run.
        /// </summary>
        public static void DeleteAllByFileName(string filePath)
        {
            var originalFileDirectory = Path.GetDirectoryName(filePath);
            var originalFileNameWithoutExt = Path.GetFileNameWithoutExtension(filePath);

            InputOutputUtilities.DeleteFile(filePath);

            var jobFolder = Path.Combine(originalFileDirectory, originalFileNameWithoutExt);
            if (Directory.Exists(jobFolder))
                try { Directory.Delete(jobFolder, true); }
                catch { }

            InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sp + originalFileNameWithoutExt + ".xml"));
            InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sg + originalFileNameWithoutExt + ".xml"));
        }

        /// <summary>
        /// Deletes only the application-data companions of the job and of each backup found in
        /// jobFolder. The files inside jobFolder are left in place.
        /// </summary>
        public static void DeleteAllTopFilesofSavedJob(string jobFolder, string jobName)
        {
            string jobPath = Path.Combine(jobFolder, jobName + ".xml");

            InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sp + jobName + ".xml"));
            InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sg + jobName + ".xml"));

            try
            {
                string[] backupFiles = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);

                if (backupFiles != null && backupFiles.Count() > 0)
                {
                    foreach (var fle in backupFiles)
                    {
                        var splitSpName = fle.Split('\\').Last().Split('_');
                        if (splitSpName != null && splitSpName.Count() == 1)
                        {
                            var def = fle.Split('\\').Last().Split('-');
                            if (def != null && def.Count() == 6)
                            {
                                // Stripping ".xml" gives the backup's base name, from which its
                                // two companion file names are built.
                                string newFileName = fle.Split('\\').Last().Replace(".xml", "");
                                InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sp + newFileName + ".xml"));
                                InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sg + newFileName + ".xml"));
                            }
                        }
                    }
                }
            }
            catch
            { }

        }

        /// <summary>
        /// A fuller cleanup than DeleteAllTopFilesofSavedJob. It removes the job's companions, the
        /// job file, the Folder_MultiConfig subfolder and every top-level XML file in jobFolder.
        /// For backups it also removes their companions and a subfolder with the same base name.
        /// </summary>
        public static void DeleteAllFilesofSavedJob(string jobFolder, string jobName)
        {
            string jobPath = Path.Combine(jobFolder, jobName + ".xml");

            InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sp + jobName + ".xml"));
            InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sg + jobName + ".xml"));

            if (File.Exists(jobPath))
                InputOutputUtilities.DeleteFile(jobPath);

            string backUpFolder = Path.Combine(jobFolder, GlobalConstants.Folder_MultiConfig);
            if (Directory.Exists(backUpFolder))
                try { Directory.Delete(backUpFolder, true); }
                catch { }

            try
            {
                string[] backupFiles = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);

                if (backupFiles != null && backupFiles.Count() > 0)
                {
                    foreach (var fle in backupFiles)
                    {
                        // The delete runs before the name rule is tested, so XML files that are
                        // not backups are removed as well. Only backups get the extra companion
                        // and subfolder cleanup.
                        InputOutputUtilities.DeleteFile(fle);

                        var splitSpName = fle.Split('\\').Last().Split('_');
                        if (splitSpName != null && splitSpName.Count() == 1)
                        {
                            var def = fle.Split('\\').Last().Split('-');
                            if (def != null && def.Count() == 6)
                            {
                                string newFileName = fle.Split('\\').Last().Replace(".xml", "");
                                InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sp + newFileName + ".xml"));
                                InputOutputUtilities.DeleteFile(AppDomainUtils.ApplicationData.GetFileName(GlobalConstants.Prefix__sg + newFileName + ".xml"));

                                // Example: backup "D:\Jobs\a-b-c-d-e-f.xml" leads to removing the
                                // folder "D:\Jobs\a-b-c-d-e-f".
                                newFileName = Path.Combine(jobFolder, newFileName);
                                if (Directory.Exists(newFileName))
                                    try { Directory.Delete(newFileName, true); }
                                    catch { }
                            }
                        }
                    }
                }
            }
            catch
            { }
        }

        public static string GetLatestFileofSavedJob(string jobFolder, string jobName)
        {
            // Fallback result: the job's own file in jobFolder, whether or not it exists. It is
            // returned when no backup is found or an exception occurs.
            string jobPath = Path.Combine(jobFolder, jobName + ".xml");
            List<string> backups = new List<string>();

            try
            {
                string[] backupFiles = Directory.GetFiles(jobFolder, "*.xml", SearchOption.TopDirectoryOnly);

                if (backupFiles != null && backupFiles.Count() > 0)
                {
                    foreach (var fle in backupFiles)
                    {
                        var splitSpName = fle.Split('\\').Last().Split('_');
                        if (splitSpName != null && splitSpName.Count() == 1)
                        {
                            var def = fle.Split('\\').Last().Split('-');
                            if (def != null && def.Count() == 6)
                                backups.Add(fle);
                        }
                    }
                }

                if (backups.Count > 0)
                {
                    DateTime latestDate = DateTime.MinValue;
                    // Picks the backup with the newest last-write time. Because the comparison is
                    // strict, ties keep the file listed first.
                    foreach (var file in backups)
                    {
                        DateTime fileDate = File.GetLastWriteTime(file);
                        if (latestDate < fileDate)
                        {
                            latestDate = fileDate;
                            jobPath = file;
                        }
                    }
                }
            }
            catch
            {
            }
            return jobPath;
        }


    }
}
