/*
 * Builds and maintains an XML library of Revit family files. ReadFamilies analyses each requested
 * .rfa path that the library file does not list yet and adds the result. SynchriniseFamilies drops
 * entries whose files are gone, together with their PNG and DWFX files, and re-checks the rest
 * through FamilyUtility.UpdateFamily. Both methods load the library through GetExistingFamilies,
 * attach a DialogBoxShowing handler to the UIApplication for the run, and drive a cancellable
 * progress window. They save at checkpoint indices set by CorrectSWhenToSerilize and
 * WhenToSerialize, and once more at the end. Before adding anything, ReadFamilies checks the
 * library version and, if the user agrees, synchronizes it through a second FamilyReader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using RalveDex.Revit.SmartBrowser.CgTraderWeb;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.LoggerUtilities;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.Properties;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// Holds one library XML path plus the settings for a run. The checkpoint fields that a run
    /// changes stay changed for later calls on the same instance.
    /// </summary>
    public class FamilyReader
    {
        #region Members

        /// <summary>
        /// Passed unchanged as the export flag to every AnalizeFamily and UpdateFamily call made by
        /// this reader.
        /// </summary>
        private Boolean _exportDwfx;

        //List of family path
        private HashSet<String> _rfaFilePaths;
        /// <summary>
        /// Not read by the methods here except InitializeFamilyUtility, which copies root folder
        /// and root path into each FamilyUtility.
        /// </summary>
        private String _rootFolder;
        private String _rootPath;
        /// <summary>
        /// XML file
        /// </summary>
        private String _XML;
        /// <summary>
        /// Folder for storing images and dwfx files
        /// </summary>
        private String _pngDwfxFolder;

        #endregion

        #region Properties
        /// <summary>
        /// Export DWFX image file
        /// </summary>
        public Boolean ExportDwfx
        {
            get { return _exportDwfx; }
            set { _exportDwfx = value; }
        }

        /// <summary>
        /// UI Application
        /// </summary>
        public UIApplication UIApp { get; set; }

        /// <summary>
        /// Root folder
        /// </summary>
        public String RootFolder
        {
            get { return _rootFolder; }
            set { _rootFolder = value; }
        }

        /// <summary>
        /// Root path
        /// </summary>
        public String RootPath
        {
            get { return _rootPath; }
            set { _rootPath = value; }
        }

        /// <summary>
        /// All family files
        /// </summary>
        public HashSet<String> RfaFilePath
        {
            get { return _rfaFilePaths; }
            set { _rfaFilePaths = value; }
        }
        /// <summary>
        /// The number of calculations at which the current Xml data is serialized and saved
        /// </summary>
        public int WhenToSerialize = 100;
        /// <summary>
        /// When the number of calculations reaches a specific number, add this number to the WhenToSerialize
        /// </summary>
        public int AddToWhenToSerialize = 100;
        #endregion

        #region Constructors
        /// <summary>
        /// Stores the arguments as given, and the path set is kept by reference. rfaFilePaths may
        /// be null when the instance only synchronizes; ReadFamilies then returns false without
        /// doing anything.
        /// </summary>
        public FamilyReader(UIApplication uiApp, String XMLFilePath, HashSet<String> rfaFilePaths, String rootFolder, String rootPath, Boolean exportDwfx, String pngDwfxFolder)
        {
            UIApp = uiApp;
            _XML = XMLFilePath;
            _rfaFilePaths = rfaFilePaths;
            _rootFolder = rootFolder;
            _rootPath = rootPath;
            _exportDwfx = exportDwfx;
            _pngDwfxFolder = pngDwfxFolder;
        }
        #endregion

        #region Methods

        #region RfaFileDataDistractor

        /// <summary>
        /// Wants to perform synchronization with updating the newly 
        /// added library of files to avoid errors when clicking on the Sync button
        /// </summary>
        /// <param name="path"></param>
        /// <param name="families"></param>
        /// <returns></returns>
        private Boolean CheckForSynchronizationAppliance(String path, Families families)
        {
            // Becomes true only when the user answers Yes, the library file exists, and the nested
            // synchronization succeeds without a cancel from the progress window. Answering No
            // leaves it false, which makes ReadFamilies stop.
            Boolean res = false;
            if (MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageOldVersionSynchronize"), path, CurrentComponent.Component.DisplayName), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                try
                {

                    if (!String.IsNullOrEmpty(path))
                    {
                        if (System.IO.File.Exists(path))
                        {
                            // A separate reader bound to the same library path, with no family
                            // paths, empty root settings and no DWFX export. It synchronizes the
                            // library on disk and saves it back there, so ReadFamilies can reload
                            // it afterwards.
                            FamilyReader fileOperation = new FamilyReader(UIApp, path, null, "", "", false, "");
                            Boolean wasTerminated = false;
                            // The arguments mean: no backup deletion, no thumbnail update, a full
                            // update rather than removal only, and the summary message shown.
                            if (fileOperation.SynchriniseFamilies(ref wasTerminated, false, false, false, false, true))
                            {
                                if (!wasTerminated)
                                {
                                    res = true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the synchronization end up here and leave the result false,
                    // including a failed save of the XML, which SynchriniseFamilies does not catch
                    // itself.
                    MessageBox.Show("Synchronization error:\n" + ex.Message, CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return res;
        }

        private void CallUpdate()
        {
        }
        /// <summary>
        /// This function reads all information from the family and stores it in the XML
        /// </summary>
        /// <returns></returns>
        public Boolean ReadFamilies()
        {
            // Returns false and does nothing when there is no application or no family path to
            // read.
            if (UIApp != null && _rfaFilePaths != null && _rfaFilePaths.Count > 0)
            {
                List<String> existingPaths = new List<String>();
                // existingPaths receives the oPath values already in the library; the loop skips
                // those files instead of analysing them again.
                Families families = GetExistingFamilies(_XML, ref existingPaths);
                Boolean checkXmlInformation = true;
                //Checking the version of the original XML database for support for new Revit releases
                if (families != null && families.OFamily != null && families.OFamily.Count > 0 && CommonFunctions.CommonFunctions.CheckIfXmlIsOldVersion(families.XmlInformation))
                {
                    //it seems that the xml was modified with an older version
                    if (!CheckForSynchronizationAppliance(_XML, families))
                    {
                        // The user declined, or the synchronization failed or was cancelled, so no
                        // file is added to a library still in the old format.
                        return false;
                    }
                    try
                    {
                        // The in-memory list is discarded and the library is read again from _XML,
                        // which now holds the synchronized content. The header prompt is then
                        // skipped because the synchronization has already handled the header.
                        families.OFamily.Clear();
                    }
                    catch { }
                    families = GetExistingFamilies(_XML, ref existingPaths);
                    checkXmlInformation = false;
                }
                // The handler stays attached for the whole loop and a matching -= removes it
                // afterwards; delegate equality lets a newly built delegate remove it. Dialogs
                // raised while families are opened go to
                // UpdateFamilyManager.Application_DialogBoxShowing.
                UIApp.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                //If the Xml Information is missing in the Xml document
                if (checkXmlInformation)
                {
                    XMLInformation xMLInformation = families.XmlInformation;
                    if(families == null || (families!=null && families.XmlInformation == null))
                    {
                        // For a new or header-less library the user fills in the header first;
                        // closing the form without OK aborts the read.
                        if (!FamilyReader.XmlInformationDataFill(ref xMLInformation))
                        {
                            return false;
                        }
                    }
                    families.XmlInformation = xMLInformation;
                }
                // count includes paths already listed in the library, so the final summary
                // compares new entries with all requested paths.
                Int32 count = _rfaFilePaths.Count;
                Int32 successFamCount = 0;
                int failedTryNumber = 0;
                // Fits the checkpoint index to this run's size before the loop compares it with i.
                CorrectSWhenToSerilize(count);

                Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("messageReadingData"), true);
                Ac.Gui.Forms.Progress.ProgressMargue();
                Ac.Gui.Forms.Progress.ShowCancelButton();
                //Init family utility class
                FamilyUtility existingFamilyFind = InitializeFamilyUtility(count);
                existingFamilyFind.PngDwfxLocation = _pngDwfxFolder;
                Boolean needToSave = false;
                for (Int32 i = 0; i < count; i++)
                {
                    // Indexes follow the HashSet's enumeration order, which need not match the
                    // order in which paths were added.
                    String filePath = _rfaFilePaths.ElementAt(i);
                    try
                    {
                        // Brings the progress window forward when it is not visible; any error
                        // here is ignored so that it cannot stop the run.
                        if (!Ac.Gui.Forms.Progress.IsVisible)
                        {
                            Ac.Gui.Forms.Progress.BringToFront();
                        }
                    }
                    catch { }
                    // A missing file is reported in the progress comment and skipped. The continue
                    // also skips the cancel test and the checkpoint test for this index.
                    if (!System.IO.File.Exists(filePath))
                    {
                        Ac.Gui.Forms.Progress.SetComment((i + 1) + "/" + count + " " + filePath + "\nFile not found");
                        continue;
                    }
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.SetComment((i + 1) + "/" + count + " " + filePath);
                    }
                    // A path that is already in the library is neither reopened nor counted as
                    // added.
                    if (!existingPaths.Contains(filePath))
                    {
                        LoggingUtilities.WriteToLogFileMessage(Ac.Mui.Localization.GetString("messageOpeningFile"), filePath);
                        Boolean failed = false;
                        // AnalizeFamily returns a new library entry or null, and reports failure
                        // through the ref flag. A null entry with failed still false is neither
                        // added nor counted as a failure.
                        oFamily tstOFamily = existingFamilyFind.AnalizeFamily(filePath, ref failed, ExportDwfx, null, false, "", "", true, false, true);
                        if (tstOFamily != null)
                        {
                            // Each new entry is stamped with the current XML format version, and
                            // needToSave records that the library must be written.
                            tstOFamily.XMLVersion = Resources.XML_Version;
                        families.OFamily.Add(tstOFamily);
                            needToSave = true;
                            successFamCount++;
                        }
                        
                        if (failed)
                        {
                            failedTryNumber++;
                        }
                    }
                    // A cancel from the progress window ends the loop, but the entries collected
                    // so far are still saved after it.
                    if (Ac.Gui.Forms.Progress.IsShown && Ac.Gui.Forms.Progress.WasTerminatedByUser)
                    {
                        Ac.Gui.Forms.Progress.Hide(true);
                        break;
                    }
                    //Assume that 100 iterations is successful and serialize and save the file
                    if (i == WhenToSerialize)
                    {
                        // At the checkpoint index the library is written with up to three
                        // attempts, and each exception's message is kept and counted. A successful
                        // write clears needToSave, so the final save only runs if later files add
                        // more. With 250 paths, for example, checkpoints fall at i = 100 and i =
                        // 200.
                        Int32 trySerializeCount = 0;
                        Boolean needToContinueSerialize = false;
                        //How many times to try if unsuccessfully, we need to ask the user about the procedure
                        String exceptionMessage = String.Empty;
                        while(needToSave && !needToContinueSerialize && trySerializeCount < 3)
                        {
                            try
                            {
                                if (needToSave)
                                {
                                    if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                                    {
                                        ApplicationData.SerializeXmlWithPath(families, _XML);
                                        needToSave = false;
                                        needToContinueSerialize = true;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                exceptionMessage = exc.Message;
                                trySerializeCount++;
                            }
                        }
                        // After three failed attempts the user chooses. No drops the unsaved
                        // additions and leaves the loop, so the final save does not run either.
                        // Yes keeps needToSave set, so a later checkpoint or the final save tries
                        // again.
                        if (needToSave && trySerializeCount > 2)
                        {
                            if (MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageSerializationError"), exceptionMessage), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                            {
                                needToSave = false;
                                break;
                            }
                        }
                        // The next checkpoint is AddToWhenToSerialize indexes later, whether or
                        // not this one saved.
                        WhenToSerialize += AddToWhenToSerialize;
                        
                    }
                }
                // This cleanup runs after normal completion, a cancel or a declined checkpoint
                // alike.
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide(true);
                }
                if (existingFamilyFind != null)
                {
                    existingFamilyFind.DisposeThumCreator();
                }
                UIApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                // Writes only when entries were added since the last successful save. A save error
                // here is shown to the user and makes the method return false.
                if (needToSave && families != null && families.OFamily != null && families.OFamily.Count > 0)
                {
                    //Save modifications in the xml
                    try
                    {
                        ApplicationData.SerializeXmlWithPath(families, _XML);
                    }
                    catch (Exception exc)
                    {
                        MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageSaveError"),exc.Message), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return false;
                    }
                }
                // The summary is shown after a cancel as well. For example, 10 requested paths
                // with 4 already listed, 5 analysed and 1 failed give "5/10" plus a failure line
                // reporting 1.
                String additionalMessage = successFamCount.ToString() + "/" + count.ToString() + Ac.Mui.Localization.GetString("messageElementsWereAddedSuccessfully");
                    if (failedTryNumber > 0)
                    {
                        additionalMessage += "\n" + String.Format(Ac.Mui.Localization.GetString("messageFailedToOpen"), failedTryNumber.ToString());
                    }
                    MessageBox.Show(additionalMessage, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                return true;
            }
            //Assume we have misreferenced
            return false;
        }
        /// <summary>
        /// Synchronize families. Update if something has changed
        /// </summary>
        /// <param name="wasTerminated">Showing if the synchronization process was terminated by user</param>
        /// <param name="deleteBackups"></param>
        /// <param name="updateThumbnails"></param>
        /// <param name="onlyRemoveFromXML">Only remove the missing families from the Xml file and save it</param>
        /// <param name="showMessage"></param>
        /// <returns></returns>
        public Boolean SynchriniseFamilies(ref Boolean wasTerminated, Boolean deleteBackups, Boolean updateThumbnails, Boolean onlyRemoveFromXML, Boolean newFileAdditionWillbeProceedNext, Boolean showMessage = true)
        {
            // Returns false with wasTerminated untouched when there is no application, the library
            // has no entries, or the header form is closed without OK.
            if (UIApp != null)
            {
                List<String> existingPaths = new List<String>();
                Families families = GetExistingFamilies(_XML, ref existingPaths);
                if (families != null && families.OFamily.Count > 0)
                {
                    Boolean isXMLOldVersion = false;
                    // The library counts as old when it has no header or its header version
                    // differs from Resources.XML_Version. The flag is passed to UpdateFamily and
                    // decides whether the version is restamped before saving.
                    if (families.XmlInformation == null || (families.XmlInformation != null && !families.XmlInformation.Version.Equals(Resources.XML_Version)))
                    {
                        isXMLOldVersion = true;
                    }

                    if (families.XmlInformation == null)
                    {
                        XMLInformation xMLInformation = families.XmlInformation;
                        // A header-less library gets its header from the user first; closing the
                        // form without OK aborts before anything is changed.
                        if (!FamilyReader.XmlInformationDataFill(ref xMLInformation))
                        {
                            return false;
                        }
                        families.XmlInformation = xMLInformation;
                    }
                    // The handler is removed again before each of the two returns that follow it.
                    UIApp.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                    // count starts as the number of entries and is replaced by the number
                    // remaining after missing files are removed.
                    Int32 count = families.OFamily.Count;
                    Int32 successFamCount = 0;
                    FamilyUtility existingFamilyFind = InitializeFamilyUtility(count);
                    existingFamilyFind.PngDwfxLocation = _pngDwfxFolder;
                    
                    Ac.Gui.Forms.Progress.Show(Ac.Mui.Localization.GetString("messageReadingData"), true);
                    Ac.Gui.Forms.Progress.ProgressMargue();
                    Ac.Gui.Forms.Progress.ShowCancelButton();

                    CorrectSWhenToSerilize(count);

                    Boolean needToSave = false;
                    Boolean directoryDontMatch = false;
                    Boolean needExit = false;
                    // Only a cancel from the progress window sets this to true; a Cancel at the
                    // permission question ends the run with it still false.
                    wasTerminated = false;
                    List<String> noPermissionDirectories = new List<string>();
                    // Directories found writable are recorded here, so each one is tested only
                    // once per run.
                    List<String> getPermissionDirectories = new List<string>();
                    #region Delete missing families from the library
                    List<oFamily> removedFamilies = new List<oFamily>();
                    // First pass: entries whose family file no longer exists are collected, so the
                    // list is not changed while it is being indexed.
                    for (int i = 0; i < count; i++)
                    {
                        if (families.OFamily[i] != null && !System.IO.File.Exists(families.OFamily[i].oPath))
                        {
                            removedFamilies.Add(families.OFamily[i]);
                        }
                    }
                    if (removedFamilies!= null && removedFamilies.Count > 0)
                    {
                        Int32 removedFamiliesCount = removedFamilies.Count;
                        //Delete bad element
                        foreach (oFamily notFoundFamily in removedFamilies)
                        {
                            // For each missing entry, the backup files are deleted when asked for,
                            // then its PNG and DWFX files. Every entry with the same oPath is
                            // removed, so duplicates of a missing path go too.
                            if (deleteBackups)
                            {
                                FamilyUtility.DeleteBackupFiles(notFoundFamily.oPath);
                            }
                            InputOutputUtilities.DeleteFile(notFoundFamily.oPathPng);
                            InputOutputUtilities.DeleteFile(notFoundFamily.oPathDWFX);
                            families.OFamily.RemoveAll(a => a.oPath == notFoundFamily.oPath);
                        }
                        // If no entries remain, or the caller asked for removal only, the library
                        // is saved at once and the method returns true without updating any
                        // family. An old library first gets its header version set to
                        // Resources.XML_Version. For example, 5 entries whose 5 files are all
                        // missing take this path.
                        if (removedFamiliesCount == count || onlyRemoveFromXML)
                        {
                            if (isXMLOldVersion)
                            {
                                if (families.XmlInformation == null)
                                {
                                    families.XmlInformation = new XMLInformation();
                                }
                                families.XmlInformation.Version = Resources.XML_Version;
                            }
                            //Save modifications in the xml
                            ApplicationData.SerializeXmlWithPath(families, _XML);
                            if (Ac.Gui.Forms.Progress.IsShown)
                            {
                                Ac.Gui.Forms.Progress.Hide(true);
                            }
                            // The removal summary is not shown when the caller is about to add new
                            // files.
                            if (!newFileAdditionWillbeProceedNext)
                            {
                                MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageRemovedElementsFromLibrary"), removedFamiliesCount.ToString(), count.ToString()), ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            UIApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                            return true;
                        }
                        // Removing entries makes a save necessary even if no update below
                        // succeeds.
                        count = families.OFamily.Count;                        
                        //Update the count value
                        needToSave = true;
                    }
                    #endregion
                    // Second pass over the remaining entries: an optional write-permission
                    // question, then UpdateFamily, the cancel test, the checkpoint and optional
                    // backup deletion.
                    for (int i = 0; i < count; i++)
                    {
                        if (families.OFamily[i] != null)
                        {
                            String openedFamilyPath = families.OFamily[i].oPath;

                            //We need to control that if paths is from the different directories, there are enough permissions to save these directories
                            if (!directoryDontMatch)
                            {
                                // The question is asked only for entries whose PNG path is empty
                                // or points to a missing file, and only until the user chooses to
                                // skip it. The directory tested is the one holding the family
                                // file.
                                if (families.OFamily[i] != null &&
                                    string.IsNullOrEmpty(families.OFamily[i].oPathPng) ||
                                    (!string.IsNullOrEmpty(families.OFamily[i].oPathPng) && !System.IO.File.Exists(families.OFamily[i].oPathPng))
                                    )
                                {
                                    String pathos = System.IO.Path.GetDirectoryName(families.OFamily[i].oPath);
                                    //This directory was already checked that it was permitted
                                    if (!getPermissionDirectories.Contains(pathos))
                                    {
                                        //This directory was already checked that it was not permitted
                                        if (!noPermissionDirectories.Contains(pathos) && !ApplicationData.CheckWritePermissionsInApplicationDataFolder(pathos))
                                        {
                                            // The progress window is hidden so it does not cover
                                            // the question, and it is shown again afterwards
                                            // unless the run is cancelled.
                                            if (Ac.Gui.Forms.Progress.IsShown)
                                            {
                                                Ac.Gui.Forms.Progress.Hide(false);
                                            }
                                            DialogResult dialog = MessageBox.Show(String.Format(
                                                Ac.Mui.Localization.GetString("messageNoPermissionsForSave"), pathos)
                                                + "\n" + Ac.Mui.Localization.GetString("messagePNGDWFWillNotBeSaved") 
                                                + "\n" + Ac.Mui.Localization.GetString("messageSkipMessage"),
                                                CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Information);
                                            // Yes stops all further permission questions for the
                                            // run. No goes on, but the directory is not recorded,
                                            // so the question returns for the next entry in it.
                                            // Cancel sets needExit, which skips the final save and
                                            // the summary. No answer changes the UpdateFamily call
                                            // below.
                                            if (dialog == DialogResult.Yes)
                                            {
                                                directoryDontMatch = true;
                                            }
                                            else if (dialog == DialogResult.Cancel)
                                            {
                                                Ac.Gui.Forms.Progress.Hide(true);
                                                needExit = true;
                                                break;
                                            }
                                            if (!Ac.Gui.Forms.Progress.IsShown)
                                            {
                                                Ac.Gui.Forms.Progress.Show(false);
                                            }
                                        }
                                        else
                                        {
                                            getPermissionDirectories.Add(pathos);
                                        }
                                    }
                                }
                            }

                            try
                            {
                                if (!Ac.Gui.Forms.Progress.IsVisible)
                                {
                                    Ac.Gui.Forms.Progress.BringToFront();
                                }
                            }
                            catch { }
                            // A file can disappear after the first pass; such an entry is reported
                            // and skipped, and the continue also skips the cancel test, the
                            // checkpoint and backup deletion for it.
                            if (!System.IO.File.Exists(openedFamilyPath))
                            {
                                Ac.Gui.Forms.Progress.SetComment((i + 1) + "/" + count + " " + openedFamilyPath + "\nFile not found");
                                continue;
                            }
                            if (Ac.Gui.Forms.Progress.IsShown)
                            {
                                Ac.Gui.Forms.Progress.SetComment((i + 1) + "/" + count + " " + openedFamilyPath);
                            }
                            Boolean needSerialize = false;
                            oFamily fam = families.OFamily[i];
                            // fam is passed by reference, so UpdateFamily may return a different
                            // entry; only a true result with a non-null entry is written back and
                            // counted.
                            if (existingFamilyFind.UpdateFamily(ref fam, ExportDwfx, isXMLOldVersion, updateThumbnails))
                            {
                                if (fam != null)
                                {
                                    families.OFamily[i] = fam;
                                    successFamCount++;
                                    needSerialize = true;
                                    needToSave = true;
                                }
                            }
                            // A cancel here ends the loop but keeps needToSave, unlike the
                            // permission Cancel, so the changes made so far are still written.
                            if (Ac.Gui.Forms.Progress.IsShown && Ac.Gui.Forms.Progress.WasTerminatedByUser)
                            {
                                Ac.Gui.Forms.Progress.Hide(true);
                                wasTerminated = true;
                                break;
                            }

                            //Assume that 100 iterations is successful and serialize and save the file
                            if (i == WhenToSerialize)
                            {
                                // Unlike ReadFamilies, this checkpoint writes only when the entry
                                // at this index was itself updated, because needSerialize is reset
                                // on every iteration. The threshold advances either way.
                                Int32 trySerializeCount = 0;
                                Boolean needToContinueSerialize = false;
                                //How many times to try if unsuccessfully, we need to ask the user about the procedure
                                String exceptionMessage = String.Empty;
                                while (needSerialize && !needToContinueSerialize && trySerializeCount < 3)
                                {
                                    try
                                    {
                                        if (needSerialize)
                                        {
                                            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                                            {
                                                ApplicationData.SerializeXmlWithPath(families, _XML);
                                                needSerialize = false;
                                                needToContinueSerialize = true;
                                            }
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        exceptionMessage = exc.Message;
                                        trySerializeCount++;
                                    }
                                }
                                // After three failed attempts, No leaves the loop but needToSave
                                // stays set, so the final save below still runs; Yes carries on.
                                if (needSerialize && trySerializeCount > 2)
                                {
                                    if (MessageBox.Show(String.Format(Ac.Mui.Localization.GetString("messageSerializationError"), exceptionMessage), CurrentComponent.Component.DisplayName, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                    {
                                        needSerialize = false;
                                        break;
                                    }
                                }
                                WhenToSerialize += AddToWhenToSerialize;
                            }
                            // Backups are removed after each processed entry, not only at the end.
                            if (deleteBackups)
                            {
                                //Delete backup files after every procedure
                                FamilyUtility.DeleteBackupFiles(families.OFamily[i].oPath);
                            }
                        }
                    }
                    UIApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                    // Skipped after Cancel at the permission question or when no entry changed or was removed.
                    if (!needExit & needToSave && families != null && families.OFamily != null && families.OFamily.Count > 0)
                    {
                        // An old library is restamped with the current version only on this save.
                        // An exception from the save is not caught here and reaches the caller.
                        if (isXMLOldVersion)
                        {
                            if (families.XmlInformation == null)
                            {
                                families.XmlInformation = new XMLInformation();
                            }
                            families.XmlInformation.Version = Resources.XML_Version;
                        }
                        //Save modifications in the xml
                        ApplicationData.SerializeXmlWithPath(families, _XML);
                    }
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.Hide(true);
                    }
                    // The summary is skipped when needExit is set, when showMessage is false, or
                    // when new files are added next. For example, 12 entries with 2 missing files
                    // and 7 updated report "7/10" plus a removal line with 2 and 10.
                    if (!needExit & showMessage)
                    {
                        if (!newFileAdditionWillbeProceedNext)
                        {
                            String message = successFamCount.ToString() + "/" + families.OFamily.Count.ToString() + Ac.Mui.Localization.GetString("messageElementsWereUpdatedSuccessfully");
                            if (removedFamilies.Count > 0)
                            {
                                message += "\n" + String.Format(Ac.Mui.Localization.GetString("messageRemovedElementsFromLibrary"), removedFamilies.Count.ToString(), families.OFamily.Count.ToString());
                            }
                            MessageBox.Show(message, ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }

                    if (existingFamilyFind != null)
                    {
                        existingFamilyFind.DisposeThumCreator();
                    }
                    // true is also returned after a cancel from the progress window or at the
                    // permission question.
                    return true;

                }
                //Assume we have misreferenced
                return false;
            }
            return false;

        }
        #endregion

        #region RevitFamilyInformation
        /// <summary>
        /// Function allows for the user to fill in the whole File Information (information about the Person that created/modified the data in the library)
        /// </summary>
        /// <param name="xmlInformation"></param>
        /// <param name="modifyInformation"></param>
        /// <param name="formCaption"></param>
        /// <param name="showEdit"></param>
        /// <param name="buttonOkText"></param>
        /// <param name="disableOk"></param>
        /// <returns></returns>
        public static bool XmlInformationDataFill(ref XMLInformation xmlInformation, bool modifyInformation = false, string formCaption = "", bool showEdit = false, string buttonOkText = "", bool disableOk = false, Boolean disablePersonModifiedField = false)
        {
            // Sets up the header form and shows it modally. xmlInformation is replaced by the
            // form's data only when the form closes with OK; otherwise it is left as it was and
            // false is returned.
            FormXMLInformation formXMLInformation = new FormXMLInformation();
            if (!String.IsNullOrEmpty(formCaption))
            {
                formXMLInformation.Text = formCaption;
            }
            if (!String.IsNullOrEmpty(buttonOkText))
            {
                formXMLInformation.ButtonOK.Text = buttonOkText;
            }
            formXMLInformation.ShowEdit = showEdit;
            // A null header opens the form in creation mode, with the current time as creation
            // date; the person-modified box stays locked unless showEdit is set.
            if (xmlInformation == null)
            {
                formXMLInformation.CreatingNewXML = true;
                if (!showEdit)
                {
                    formXMLInformation.TextBoxPersonModified.Enabled = false;
                }
                formXMLInformation.TextBoxDateCreated.Text = Functions.GetTimestampWithHoursAndMinutes(DateTime.Now, false);
            }
            else
            {
                // An existing header is loaded into the form; the creator and company boxes are
                // locked unless showEdit is set.
                formXMLInformation.CreatingNewXML = false;
                formXMLInformation.XmlInformation = xmlInformation;
                formXMLInformation.AssignInitialData();
                if (!showEdit)
                {
                    formXMLInformation.TextBoxPersonCreated.Enabled = false;
                    formXMLInformation.TextBoxCompanyName.Enabled = false;
                }
            }
            if (disableOk)
            {
                formXMLInformation.ButtonOK.Enabled = false;
                formXMLInformation.TextBoxCompanyName.Enabled = false;
                formXMLInformation.TextBoxPersonCreated.Enabled = false;
                formXMLInformation.TextBoxPersonModified.Enabled = false;
                formXMLInformation.TextBoxDateCreated.Enabled = false;
                formXMLInformation.TextBoxDateModified.Enabled = false;
                formXMLInformation.TextBoxShortDescription.Enabled = false;
                formXMLInformation.RichTextBoxDescription.Enabled = false;
            }
            if (disablePersonModifiedField)
            {
                formXMLInformation.TextBoxPersonModified.Enabled = false;
            }
            if (formXMLInformation.ShowDialog() == DialogResult.OK)
            {
                xmlInformation = formXMLInformation.XmlInformation;
                return true;
            }
            return false;
        }
        #endregion

        #region Addition functions
        /// <summary>
        /// Each run builds one FamilyUtility holding the application, the run's item count and the
        /// root settings; callers set PngDwfxLocation on it afterwards.
        /// </summary>
        private FamilyUtility InitializeFamilyUtility(Int32 count)
        {
            FamilyUtility initFamUtility = new FamilyUtility(UIApp) { Count = count, RootFolder = RootFolder, RootPath = RootPath };
            return initFamUtility;
        }

        /// <summary>
        /// Fits the checkpoint index to a run of count items. If the run is shorter than the
        /// current index, count becomes both index and step; the index is then capped at count - 1,
        /// the last loop index. Count 30 gives index 29 and step 30, so the only checkpoint is the
        /// last item. Count 250 keeps 100 and 100. Count 100 gives index 99 with step 100.
        /// </summary>
        private void CorrectSWhenToSerilize(Int32 count)
        {
            if (count < WhenToSerialize)
            {
                WhenToSerialize = count;
                AddToWhenToSerialize = count;
            }
            if (WhenToSerialize > count - 1)
            {
                WhenToSerialize = count - 1;
            }
        }
        /// <summary>
        /// Get the entire library from the XML file
        /// </summary>
        /// <param name="XML"></param>
        /// <param name="existingPaths"></param>
        /// <returns></returns>
        private Families GetExistingFamilies(String XML, ref List<String> existingPaths)
        {
            // Never returns null: a null result from OpenFamiliesLibraryFromPath is replaced by an
            // empty Families, and a null entry list by an empty list.
            Families families = Families.OpenFamiliesLibraryFromPath(XML, false);
            if (families == null)
            {
                families = new Families();
            }
            //Taking files path from Xml file
            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                try
                {
                    // existingPaths is replaced only when the library has entries, and then holds
                    // each distinct oPath once. If the projection throws, for example on a null
                    // entry, it becomes an empty list.
                    existingPaths = families.OFamily.Select(fam => fam.oPath).Distinct().ToList();
                }
                catch
                {
                    existingPaths = new List<String>();
                }
            }
            if (families.OFamily == null)
            {
                families.OFamily = new List<oFamily>();
            }
            return families;
        }
        #endregion
        #endregion
    }
}
