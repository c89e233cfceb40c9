/*
 * Resaves a set of Revit family files in one pass. The constructor drives the run: for each path,
 * UpdateFamily opens the family, adds a version parameter and an update-timestamp parameter if
 * absent, saves over the same path with a chosen preview view and closes it. A static dialog
 * handler is attached to the application only during that loop; it cancels the save-location
 * confirmation, noting it in a static flag, and tries to cancel the corrupt-family dialog.
 * Instance counters feed the summary messages. Unless cancelled, the run can then sweep a
 * directory tree and delete backup-named files through DeleteFiles.
 */
using Ac.Mui;
using RalveDex.ElementUtils;
using RalveDex.Revit.SmartBrowser.FailuresHandling;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using OperationCanceledException = Autodesk.Revit.Exceptions.OperationCanceledException;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>
    /// All work happens inside the second constructor, so creating the object runs the whole
    /// resave.
    /// </summary>
    internal class UpdateFamilyManager
    {
        /// <summary>
        /// Static, so shared by every instance; set by familyDoc_DocumentSavedAs after a SaveAs.
        /// </summary>
        private static bool _saved = false;
        /// <summary>
        /// Static flag set by Application_DialogBoxShowing when it cancels the save-location
        /// confirmation. UpdateFamily clears it once a save succeeds or both save attempts fail.
        /// </summary>
        private static bool _isBuckUp = false;
        private string XMLFilePath = string.Empty;

        /// <summary>
        /// Files whose update returned true, that is, files that were saved.
        /// </summary>
        private int updatedSuccesfuly = 0;
        /// <summary>
        /// Files where both parameters were handled and the transaction committed. The summary
        /// shows it beside updatedSuccesfuly, so a file can be saved without being counted here.
        /// </summary>
        private int createdParametersSuccesfuly = 0;
        
        /// <summary>
        /// Backup files actually removed.
        /// </summary>
        private int deletedFiles = 0;
        /// <summary>
        /// Files whose names matched the backup pattern, whether or not the delete succeeded.
        /// </summary>
        private int buckupFilesCount = 0;
        /// <summary>
        /// Total shown in the "i / total" progress text.
        /// </summary>
        private int filesToUpdateCount = 0;

        UIDocument _uiDocument;
        /// <summary>
        /// Leaves filesToUpdateCount at 0, so UpdateFamily called on this instance shows "i / 0" in
        /// its progress text.
        /// </summary>
        internal UpdateFamilyManager() { }

        /// <summary>
        /// Resaves the given family files and optionally deletes the backup files found under the root path.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="rfaFilePaths"></param>
        /// <param name="deleteBuckupFiles"></param>
        /// <param name="rootPath"></param>
        /// <param name="pattern">the files swept for backups under the root path</param>
        internal UpdateFamilyManager(UIApplication uiApp, HashSet<string> rfaFilePaths, bool deleteBuckupFiles, string rootPath, string pattern = "*.rfa")
        {
            _uiDocument = uiApp.ActiveUIDocument;
            int famliesCount = rfaFilePaths.Count;
            filesToUpdateCount = famliesCount;
            // Subscribed before the loop and removed after it, so only dialogs raised while
            // families are opened and saved are intercepted.
            uiApp.DialogBoxShowing += Application_DialogBoxShowing;

            // Progress window with a marquee bar and a cancel button.
            Ac.Gui.Forms.Progress.Show(Localization.GetString("messageBoxCaptionResavingFiles"), true);
            Ac.Gui.Forms.Progress.ProgressMargue();
            Ac.Gui.Forms.Progress.ShowCancelButton();
            bool isCanceled = false;
            bool closeDoc = false;
            for (int i = 0; i < famliesCount; i++)
            {
                // Cancellation is only checked between files; the file being processed finishes
                // first.
                if (Ac.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.Hide(true);
                    }
                    // A cancelled run skips the summary and the backup sweep but still opens the
                    // log at the end.
                    isCanceled = true;
                    break;
                }
                // ElementAt walks the set from its start on each call, so files are processed in
                // the set's enumeration order.
                if (UpdateFamily(uiApp, rfaFilePaths.ElementAt(i).ToString(), i + 1, closeDoc))
                {
                    updatedSuccesfuly++;
                }
                
            }
            uiApp.DialogBoxShowing -= Application_DialogBoxShowing;
            if (!isCanceled)
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    Ac.Gui.Forms.Progress.Hide();
                }
                // Summary arguments, in order: files saved, files with parameters committed, total
                // files.
                System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageResavedFiles"), updatedSuccesfuly.ToString(), createdParametersSuccesfuly.ToString(), famliesCount.ToString()), RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                if (deleteBuckupFiles)
                {
                    HashSet<string> allProjectRfaFilesToDelete = new HashSet<string>();
                    // rootPath must be an existing directory, because Directory.GetFiles throws
                    // otherwise. Every file of the pattern is listed, including the files just resaved;
                    // DeleteFiles keeps only names that match the backup pattern.
                    string[] allProjectRfasToDelete = Directory.GetFiles(rootPath, pattern, SearchOption.AllDirectories);
                    foreach (string familyPath in allProjectRfasToDelete)
                    {
                        allProjectRfaFilesToDelete.Add(familyPath);
                    }

                    Ac.Gui.Forms.Progress.Show(Localization.GetString("messageBoxCaptionDeleting"), true);
                    Ac.Gui.Forms.Progress.ProgressMargue();
                    // DeleteFiles updates deletedFiles and buckupFilesCount, which the next
                    // message reports.
                    DeleteFiles(allProjectRfaFilesToDelete, uiApp);
                    if (Ac.Gui.Forms.Progress.IsShown)
                    {
                        Ac.Gui.Forms.Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageDeletedFiles"), deletedFiles.ToString(), buckupFilesCount.ToString()), RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }

            // Runs for both completed and cancelled runs.
            LoggerUtilities.LoggingUtilities.ViewLogFile();
        }

        /// <summary>
        /// Entry point of updating proccess.
        /// </summary>
        /// <param name="uiApp"></param>
        /// <param name="filePath"></param>
        /// <param name="i"></param>
        /// <param name="closeDoc"></param>
        /// <returns></returns>
        internal bool UpdateFamily(UIApplication uiApp,  string filePath, int i, bool closeDoc)
        {
            // The file must exist and be writable, and a read-only attribute is cleared first. On
            // failure the file is counted as not updated without being opened.
            if (!MakeFileWriteble(filePath))
            {
                LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("File is set to be read only", filePath);
                return false;
            }
            Autodesk.Revit.DB.Document familyDocument = null;
            Transaction tx = null;
            try
            {
                if (Ac.Gui.Forms.Progress.IsShown)
                {
                    // Example: the third of ten files shows "3 / 10 " followed by its path.
                    Ac.Gui.Forms.Progress.SetComment(i.ToString() + " / " + filesToUpdateCount.ToString() + " " + filePath);
                }
                // Opening can raise dialogs, which the handler attached in the constructor may
                // answer.
                familyDocument = uiApp.Application.OpenDocumentFile(filePath);

                // The handler only sets the static _saved flag; it is attached to each opened
                // document.
                familyDocument.DocumentSavedAs += new EventHandler<Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs>(familyDoc_DocumentSavedAs);

                List<Autodesk.Revit.DB.View> elements = new List<Autodesk.Revit.DB.View>();
                FilteredElementCollector collector = new FilteredElementCollector(familyDocument);
                collector.OfClass(typeof(Autodesk.Revit.DB.View)).ToElements();

                ElementId previewViewID = null;
                Autodesk.Revit.DB.View previewView = null;
                // The first printable 3D view becomes the preview and ends the search; printable
                // non-3D views met before it are collected as a fallback.
                foreach (Autodesk.Revit.DB.View view in collector)
                {
                    if (view.CanBePrinted)
                    {
                        if (view is View3D)
                        {
                            previewViewID = view.Id;
                            break;
                        }
                        else
                        {
                            elements.Add(view);
                        }
                    }
                }

                // Without a printable 3D view, the first printable view collected is used instead.
                if (previewViewID == null && elements != null && elements.Count > 0)
                {
                    previewViewID = elements[0].Id;
                    if (previewView == null)
                    {
                        previewView = ElementUtils.CollectorUtils.GetElement(familyDocument, previewViewID) as Autodesk.Revit.DB.View;
                    }
                }

                tx = new Transaction(familyDocument);


                // Failures raised while the transaction commits are passed to
                // FailureManagerForUpdate.
                FailureHandlingOptions failOpt = tx.GetFailureHandlingOptions();

                //Revit API provides functionality to manage and resolve failures that occur during Revit transactions

                failOpt.SetFailuresPreprocessor(new FailureManagerForUpdate());

                //call automatically the rollback if a failure was resolved

                failOpt.SetClearAfterRollback(true);
                // The options take effect only once written back to the transaction, which happens
                // before Start.
                tx.SetFailureHandlingOptions(failOpt);
                tx.Start("Family Update");

                //update the Version parameter

                bool canCreateVersionParam_1 = CreateVersionParameters(familyDocument, GlobalConstants.ParameterName_Version, GlobalConstants.ParameterValue_Version);

                //update the UpDate parameter

                bool canCreateVersionParam_2 = CreateVersionParameters(familyDocument, GlobalConstants.ParameterName_UpdateDate, CgTraderWeb.Functions.GetTimestampWithMiliseconds(DateTime.Now).ToString());

                // Both calls have already run, and the transaction commits only when both succeed.
                // Example: if the version parameter is added but the timestamp fails, the rollback
                // also removes the version parameter.
                if (canCreateVersionParam_1 & canCreateVersionParam_2)
                {
                    createdParametersSuccesfuly++;
                    tx.Commit();
                }
                else
                {
                    // The file is still saved below, so it is resaved even when no parameter was
                    // kept.
                    tx.RollBack();
                }

                //save the family

                SaveAsOptions sao = new SaveAsOptions();
                // With no printable view found, the save keeps its default preview.
                if (previewViewID != null)
                {
                    sao.PreviewViewId = previewViewID;
                }

                // Allows writing over the file the family was opened from.
                sao.OverwriteExistingFile = true;
                try
                {
                    familyDocument.SaveAs(filePath, sao);
                }
                catch (Exception e)
                {
                    LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Document Save error\n" + e.Message, filePath);
                    try
                    {
                        // One retry with the same options after logging the first error. If it
                        // also fails, the family is closed unsaved and counted as not updated.
                        familyDocument.SaveAs(filePath, sao);
                    }
                    catch (Exception)
                    {
                        LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Document Save error\n" + e.Message, filePath);
                        familyDocument.Close(false);
                        _isBuckUp = false;
                        return false;
                    }
                }

                // After a successful save the backup flag is cleared so it does not carry into the
                // next file; _saved stays set.
                if (_saved || _isBuckUp)
                {
                    _isBuckUp = false;
                }

                // Closed without saving again, since SaveAs has already written the file.
                familyDocument.Close(false);
                return true;
            }
            catch (Exception e)
            {
                // Any other failure, from opening to parameter work, rolls back a still-open
                // transaction and closes the family unsaved.
                LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Unexpected error\n" + e.Message, filePath);
                if (tx != null)
                {
                    if (tx.GetStatus() == TransactionStatus.Started)
                    {
                        tx.RollBack();
                    }
                }
                if (familyDocument != null)
                {
                    familyDocument.Close(false);
                }
                return false;
            }
        }

        /// <summary>
        /// Closes every open document whose title differs, ignoring case, from the active
        /// document's title. Close(true) saves changes to each one before closing, and a failure to
        /// close is ignored so the loop continues.
        /// </summary>
        private static void CloseAllOtherDocuments(UIApplication uiApp)
        {
            foreach (Autodesk.Revit.DB.Document document in uiApp.Application.Documents)
            {
                if (!document.Title.ToLower().Equals(uiApp.ActiveUIDocument.Document.Title.ToLower()))
                {
                    try
                    {
                        document.Close(true);
                    }
                    catch (Exception e)
                    {
                        var x1 = e.Message;
                    }
                }
            }
        }
        /// <summary>
        /// Method to delete the buckUpFiles.
        /// </summary>
        internal bool DeleteFiles(HashSet<string> rfaFilePathsDelete, UIApplication uiApp)
        {
            // Only names shaped like backups are removed; anything else in the set is left alone.
            int famliesCount = rfaFilePathsDelete.Count;
            for (int i = 0; i < famliesCount; i++)
            {
                if (File.Exists(rfaFilePathsDelete.ElementAt(i)))
                {

                    // Splitting on backslash and dots, "Lib\Door.0003.rfa" gives the name parts
                    // Door, 0003 and rfa. The part before the extension has four characters and
                    // parses as a number, so the file is deleted. "Door.rfa" has only two parts
                    // and "Door.v1.rfa" a two-character part, so both are kept.
                    string[] splitFilePath = rfaFilePathsDelete.ElementAt(i).Split(new char[] { '\\' });

                    string[] splitFileName = splitFilePath[splitFilePath.Length - 1].Split(new char[] { '.' });

                    //delete buck up files

                    if (splitFileName.Length > 2)
                    {
                        object versionNumber = null;
                        string versionNumber4Char = splitFileName[splitFileName.Length - 2];
                        if (versionNumber4Char.Length == 4)
                        {
                            try
                            {
                                // Convert.ToInt32 throws on non-numeric text such as "abcd", which
                                // marks the file as not a backup.
                                versionNumber = Convert.ToInt32(versionNumber4Char);
                            }
                            catch (Exception)
                            {
                                versionNumber = null;
                            }
                        }
                        if (versionNumber != null)
                        {
                            // Counted as a backup before the delete is attempted; deletedFiles
                            // rises only when File.Delete returns.
                            buckupFilesCount++;
                            try
                            {
                                if (Ac.Gui.Forms.Progress.IsShown)
                                {
                                    Ac.Gui.Forms.Progress.SetComment(rfaFilePathsDelete.ElementAt(i));
                                }
                                File.Delete(rfaFilePathsDelete.ElementAt(i));
                                deletedFiles++;
                            }
                            catch (Exception e)
                            {
                                LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("BuckUp file delete error\n" + e.Message, rfaFilePathsDelete.ElementAt(i));
                                // Each failed delete is logged and shown, and the loop goes on
                                // with the next path.
                                System.Windows.Forms.MessageBox.Show(e.Message, RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                    }
                }
            }
            // Always true; results are reported through the counters.
            return true;
        }

        private void familyDocument_DocumentSaving(object sender, DocumentSavingEventArgs e)
        {

        }

        private static bool MakeFileWriteble(string filePath)
        {
            try
            {
                // An empty path or a missing file returns false.
                if (!String.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    if (fileInfo.IsReadOnly == true)
                    {
                        try
                        {
                            // If clearing the read-only attribute throws, the file is refused.
                            fileInfo.IsReadOnly = false;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    FileInfo fileInfoCheck = new FileInfo(filePath);
                    
                    //if makeing file writable did not succeeded

                    if (fileInfo.IsReadOnly == true)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format(Localization.GetString("messageFileIsLocked"), filePath),RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                // Any other error while checking the file also refuses it.
                return false;
            }
            return false;
        }

        /// <summary>
        /// Adds a family parameter named parameterName and sets it on every type. Returns false
        /// when the document is a project, the family has no types or the parameter cannot be added. Returns true without
        /// changing anything when a parameter with that name exists, and also when setting a value
        /// fails, since that failure is only logged.
        /// </summary>
        private bool CreateVersionParameters(Autodesk.Revit.DB.Document familyDocument, string parameterName, object parameterValue)
        {
            // a project has no family types to hold the parameters
            if (!familyDocument.IsFamilyDocument)
            {
                return false;
            }
            try
            {
                FamilyManager fManager = familyDocument.FamilyManager;
                try
                {
                    // Families with no types are refused. Whatever exception reading the type set
                    // throws is logged and treated the same way.
                    if (fManager.Types.Size == 0)
                    {
                        LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Family does not have any type", familyDocument.PathName);
                        return false;
                    }
                }
                #region try
                catch (Autodesk.Revit.Exceptions.ObjectAccessException e)
                {
                    LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Family does not have any type. " + e.Message, familyDocument.PathName);
                    return false;
                }
                catch (AccessViolationException e)
                {
                    LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Family does not have any type. " + e.Message, familyDocument.PathName);
                    return false;
                }
                catch (SystemException e)
                {
                    LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Family does not have any type. " + e.Message, familyDocument.PathName);
                    return false;
                }
                catch (Exception e)
                {
                    LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Family does not have any type. " + e.Message, familyDocument.PathName);
                    return false;
                }
                #endregion

                //create the parameters
                bool canCreateParam = true;
                // A name that already exists, compared case-sensitively, leaves the family
                // unchanged and still returns true.
                foreach (FamilyParameter p in fManager.Parameters)
                {
                    if (p.Definition.Name.Equals(parameterName))
                    {
                        canCreateParam = false;
                        break;
                    }
                }
                if (canCreateParam)
                {
                    FamilyParameter pNoteUrl = null;
                    try
                    {
                        // A double becomes a Length parameter in the Data group, and any other
                        // value becomes a Text parameter in Identity Data. The false argument
                        // makes it a type parameter rather than an instance one.
                        if (parameterValue is double)
                        {
                            pNoteUrl = fManager.AddParameter(parameterName, BuiltInParameterGroup.PG_DATA, ParameterType.Length, false);
                        }
                        else
                        {
                            pNoteUrl = fManager.AddParameter(parameterName, BuiltInParameterGroup.PG_IDENTITY_DATA, ParameterType.Text, false);
                        }
                    }
                    catch (Exception e)
                    {
                        LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Parameter" + parameterName + " creation error\n" + e.Message, familyDocument.PathName);
                    }

                    if (pNoteUrl != null)
                    {
                        try
                        {
                            if (parameterValue is double)
                            {
                                // This first Set writes to the family's current type; the loop
                                // below repeats it for every type.
                                fManager.Set(pNoteUrl, (double)parameterValue);
                            }
                            else
                            {
                                // A value that is neither double nor string fails this cast, and
                                // the error is only logged.
                                fManager.Set(pNoteUrl, (string)parameterValue);
                            }
                        }
                        catch (Exception e)
                        {
                            LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Parameter " + parameterName + " set error\n" + e.Message, familyDocument.PathName);
                        }
                    }
                    else
                    {
                        // A creation failure returns false, which makes UpdateFamily roll back the
                        // transaction.
                        LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Parameter " + parameterName + "was not created", familyDocument.PathName);
                        return false;
                    }

                    //update for al family types

                    FamilyTypeSet famtypeset = fManager.Types;
                    if (famtypeset.Size > 0)
                    {
                        foreach (FamilyType fType in famtypeset)
                        {
                            // Making each type current in turn is what lets Set write a per-type
                            // value; the last type in the set is left current.
                            fManager.CurrentType = fType;
                            try
                            {
                                if (parameterValue is double)
                                {
                                    fManager.Set(pNoteUrl, (double)parameterValue);
                                }
                                else
                                {
                                    fManager.Set(pNoteUrl, (string)parameterValue);
                                }
                            }
                            catch (Exception e)
                            {
                                LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Parameter " + parameterName + " set error\n" + e.Message, familyDocument.PathName);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                // Unexpected failures in the parameter work return false and so also cause the
                // rollback.
                LoggerUtilities.LoggingUtilities.WriteToLogFileMessage("Parameter creation and set error\n" + e.Message, familyDocument.PathName);
                return false;
            }
        }

        /// <summary>
        /// Attached to every opened family document; it records that a save completed.
        /// </summary>
        private static void familyDoc_DocumentSavedAs(object sender, Autodesk.Revit.DB.Events.DocumentSavedAsEventArgs e)
        {
            _saved = true;
        }

        //event from the update method
        //check if a window pops up with the message: the family is corrupted
        //when the messageboxes are in other languages this code might not work

        public static void Application_DialogBoxShowing(object sender, DialogBoxShowingEventArgs e)
        {
            // Only task dialogs are handled; other dialog types pass through unchanged.
            TaskDialogShowingEventArgs taskEventArgs = e as TaskDialogShowingEventArgs;

            if (taskEventArgs != null)
            {
                // The save-location confirmation is answered with Cancel and noted in _isBuckUp;
                // the id is compared ignoring case.
                if (e.DialogId.ToLower().Equals("TaskDialog_Confirm_Save_Location".ToLower()))
                {
                    e.OverrideResult((int)System.Windows.Forms.DialogResult.Cancel);
                    _isBuckUp = true;
                    return;
                }
                else if (taskEventArgs != null)
                {
                    // Matched by a lower-cased fragment of the message text instead of the dialog
                    // id.
                    if (!String.IsNullOrEmpty(taskEventArgs.Message) && taskEventArgs.Message.ToLower().Contains("is corrupt and needs to be manually recovered".ToLower()))
                    {
                        try
                        {
                            // If overriding the result throws, the error is ignored.
                            e.OverrideResult((int)System.Windows.Forms.DialogResult.Cancel);
                        }
                        catch (Exception ex)
                        {
                            var x1 = ex.Message;
                        }
                    }
                }
            }
        }
    }
}
