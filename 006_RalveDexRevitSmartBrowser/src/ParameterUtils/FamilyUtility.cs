/*
 * Builds or extends an XML library describing Revit family (.rfa) files. For each path not already
 * listed, it writes a PNG thumbnail, opens the family, records its category, folders, host type,
 * version and every type's parameter values, and can also export a DWFX. CollectDataParameters
 * drives the run in one loop that shares the growing Families collection, the XML path held in
 * XMLFilePath, a copied template file and a DialogBoxShowing handler attached for the length of
 * the run. The collection is written to the XML at checkpoints, on user cancellation and at the
 * end. Families that have a same-named .txt file beside them are read through the template copy
 * rather than from the directly opened file.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;

using RalveDex.Utilities.AppDomainUtils;
using RalveDex.Utilities;
using RalveDex.Revit.Extentions.MEP.Global;
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.FailuresHandling;
using RalveDex.Revit.SmartBrowser.ThumbnailCreator;
using RalveDex.Revit.SmartBrowser.LoggerUtilities;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

using Ac.Gui.Forms;
using Ac.Mui;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    public partial class FamilyUtility
    {
        /// <summary>
        /// Target of every save and source of the stored library. It starts empty and is filled in
        /// through the ref argument of GetXMLFilePathWithPermissionCheck at the start of each run.
        /// </summary>
        private string XMLFilePath = string.Empty;
        /// <summary>
        /// When true, each family being read is also passed to ExportDWFXFileForFamily while its
        /// document is open and its transaction is started. When false, that step is skipped.
        /// </summary>
        public bool exportDwfx = false;
        /// <summary>
        /// Reads the paths in RfaFilePaths and appends one oFamily for each file read successfully.
        /// When newXml is false, paths already in the stored XML are skipped. rootFolder is a
        /// single folder name searched for among the path segments; rootPath is stored unchanged in
        /// oRootFolder. Nothing at all happens when _uiApp is null. The closing message reports
        /// entries added over paths given.
        /// </summary>
        public void CollectDataParameters(HashSet<string> RfaFilePaths, string rootFolder, string rootPath, UIApplication _uiApp, bool newXml)
        {
            if (_uiApp != null)
            {
                // XMLFilePath must be set here, before the library load below and before any save,
                // because all of them use it.
                CommonFunctions.CommonFunctions.GetXMLFilePathWithPermissionCheck(ref XMLFilePath);

                // The handler stays attached while family files are opened in the loop. Every cancel
                // return and the normal end remove it again.
                _uiApp.DialogBoxShowing += new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);

                // One 128 by 128 creator serves every file in the run. The cancel returns and the
                // normal end dispose it.
                ThumbnailCreator.ThumbnailCreator thumbnailCreator = new ThumbnailCreator.ThumbnailCreator(128, 128);

                // The copy is made with overwrite, so a leftover copy is replaced. Only the .txt
                // branch loads families into it, and that branch deletes it after each successful
                // pass.
                System.IO.File.Copy(GlobalConstants.FilePath_RfaTemplate, GlobalConstants.fullPathTemplateToCopy, true);

                // families collects the output and starts from the stored library, so new entries
                // are appended after the old ones.
                Families families = new Families();
                // filenames is a second, separate load of the same XML, used only for the
                // already-listed lookup. It keeps the set stored before this run while families
                // grows.
                Families filenames = new Families();
                if (!newXml)
                {
                    families = XMLDataClases.Families.OpenFamiliesLibraryFromPath(XMLFilePath, false);
                    filenames = XMLDataClases.Families.OpenFamiliesLibraryFromPath(XMLFilePath, false);
                }
                // When the load returns null, an empty list takes its place so the run can still
                // add and save entries.
                if (families == null)
                {
                    families = new Families();
                    families.OFamily = new List<oFamily>();
                }

                Application app = _uiApp.Application;

                oFamily oFamily;

                int RfaFilePaths_count = RfaFilePaths.Count;

                // Checkpoint index: the collection is saved when a processed file's index equals
                // trace_step. Runs of 100 or more files save every 100 indices. Smaller runs use
                // the file count as both start and step, which the clamp below turns into one save
                // at the last index. Example: with 50 paths, trace_step is 50, is clamped to 49 at
                // the first processed file, and the save comes at i = 49.
                int trace_step = 100;

                int trace_step_increment = 100;
                if (RfaFilePaths_count < trace_step)
                {
                    trace_step = RfaFilePaths_count;
                    trace_step_increment = RfaFilePaths_count;
                }

                int counter = 0;

                // Starts at the full count and is decremented once for each already-listed path
                // and once for each failed file, so it ends as the number of entries added.
                // Example: 10 paths with 3 already listed and 1 failing gives 6.
                int families_added_count = RfaFilePaths.Count;

                // The cancel flag is polled at the start of each iteration and after a file is
                // handled, not during a file's own work. A cancel therefore takes effect between
                // files.
                Progress.Show(Localization.GetString("messageReadingData"), true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();
                // ElementAt(i) walks the HashSet from its start on each call, so index i follows
                // the set's enumeration order.
                for (int i = 0; i < RfaFilePaths_count; i++)
                {
                    // Cancel before the next file. What has been collected is saved, but only when
                    // the list is non-empty, so an empty list never overwrites the file. The
                    // handler, the template copy and the thumbnail creator are then released
                    // before returning.
                    if(Progress.WasTerminatedByUser)
                    {
                        if (Progress.IsShown)
                        {
                            Progress.Hide(true);
                        }

                        try
                        {
                            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                            {
                                ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                            }
                        }
                        catch(Exception er)
                        {
                            try
                            {
                                // A failure while logging is swallowed so the cleanup below still
                                // runs.
                                LoggingUtilities.WriteToLogFile("Finished Reading RFA Files, serialization error\r\n" + er.Message, string.Empty, families.OFamily.Count());
                            }
                            catch
                            {
                            }
                        }

                        // Removal through a new delegate instance works because C# delegate
                        // removal matches on target and method, not on instance.
                        _uiApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                        if (System.IO.File.Exists(GlobalConstants.fullPathTemplateToCopy))
                        {
                            InputOutputUtilities.DeleteFile(GlobalConstants.fullPathTemplateToCopy);
                        }
                        try
                        {
                            thumbnailCreator.Dispose();
                        }
                        catch
                        {
                        }
                        return;
                    }
                    // fileExit is false only for a path whose text already appears as an oPath in
                    // the stored library. The comparison is an exact, case-sensitive string match,
                    // so D:\Lib\A.rfa and d:\lib\a.rfa count as different.
                    bool fileExit = true;
                    if (filenames != null && filenames.OFamily.Count > 0)
                    {
                        var query = filenames.OFamily.Where(fam => fam.oPath.Equals(RfaFilePaths.ElementAt(i).ToString()));
                        if (query != null && query.Count() > 0)
                        {
                            fileExit = false;
                            // An already-listed path is not read again and does not count as
                            // added.
                            families_added_count--;
                        }
                    }
                    else
                    {
                        fileExit = true;
                    }

                    if (fileExit)
                    {
                        // If the loop has passed the checkpoint without landing on it, the next
                        // checkpoint moves to this index plus the step. This happens when the file
                        // at that index was skipped or failed. Example: with trace_step 100, step
                        // 100 and files 95 to 110 skipped, at i = 111 trace_step becomes 211.
                        if (i > trace_step)
                        {
                            trace_step = i;
                            trace_step += trace_step_increment;
                        }
                        // The checkpoint never passes the last index, so a processed last file
                        // also triggers a save. Example: 250 files save at 100, 200 and 249.
                        if (trace_step > RfaFilePaths_count - 1)
                        {
                            trace_step = RfaFilePaths_count - 1;
                        }

                        // These are declared outside the try so the catch can roll back and close
                        // whichever of them was created before an exception.
                        Document familyDocument = null;
                        Document doc_Template = null;
                        Document document = null;
                        Transaction transaction = null;
                        Transaction transaction_template = null;
                        try
                        {
                            string actualPath = RfaFilePaths.ElementAt(i).ToString();
                            Progress.SetComment((i + 1).ToString() + "/" + RfaFilePaths_count.ToString() + " " + actualPath);
                            // Paths are split on backslashes only. Example:
                            // D:\Lib\MEP\Ducts\Diff.rfa gives D:, Lib, MEP, Ducts and Diff.rfa.
                            string[] folders = actualPath.Split('\\');

                            // Finds the first segment that equals rootFolder exactly. That segment
                            // itself, not the one after it, starts oFolderParentName. If no
                            // segment matches, the index stops at the last segment, and the folder
                            // loop below adds nothing.
                            int indexOfNextFolderName = 0;
                            for (indexOfNextFolderName = 0; indexOfNextFolderName < folders.Length - 1; indexOfNextFolderName++)
                            {
                                if (folders[indexOfNextFolderName].Equals(rootFolder))
                                {
                                    break;
                                }
                            }

                            // A path with fewer than two segments throws here, and the outer catch
                            // treats it as a failed file.
                            string rfaName = folders[folders.Length - 1];
                            string parentFolder = folders[folders.Length - 2];
                            // Replace removes every ".rfa" in the name, not only the extension,
                            // and is case-sensitive, so a name ending in .RFA keeps its extension.
                            string rfaName_without_rfa = rfaName.Replace(".rfa", string.Empty);

                            // Removes the file name to leave the folder with its trailing
                            // backslash. Example: D:\Lib\Door.rfa gives D:\Lib\. Every occurrence
                            // of the name's text in the path is removed.
                            string folder_path = RfaFilePaths.ElementAt(i).ToString().Replace(rfaName, string.Empty);
                            // The PNG sits beside the family with .png appended. Example:
                            // D:\Lib\Door.rfa gives D:\Lib\Door.rfa.png.
                            String pngOutputPath = actualPath + ".png";

                            oFamily = new oFamily();

                            bool exportedThumbnail = false;
                            String revitVersion = string.Empty;

                            // Writes a thumbnail read from the file's OLE storage into the PNG and
                            // reports the saved version through revitVersion. The returned flag is
                            // passed on to the thumbnail creator below.
                            exportedThumbnail = CommonFunctions.CommonFunctions.CreatePngFromOleStorage(actualPath, pngOutputPath, exportedThumbnail, ref revitVersion, false);

                            // A version that is empty or does not start with "20" is replaced by
                            // the first four characters of the file's last-write time as text.
                            // That text's form depends on the current culture.
                            if (string.IsNullOrEmpty(revitVersion) || !revitVersion.StartsWith("20"))
                            {
                                revitVersion = System.IO.File.GetLastWriteTime(actualPath).ToString().Substring(0, 4); 
                            }
                            if (!string.IsNullOrEmpty(revitVersion))
                            {
                                oFamily.oVersion = revitVersion;
                            }

                            // The count before this entry is added, which is the position the
                            // entry takes if the file succeeds. It goes to both the thumbnail
                            // helper and the DWFX helper.
                            int indexOflast = families.OFamily.Count();
                            CommonFunctions.CommonFunctions.CreatePngWithThumbnailCreator(thumbnailCreator, actualPath, pngOutputPath, exportedThumbnail, indexOflast);

                            oFamily.oPathPng = pngOutputPath;

                            // This open and the template opens in the .txt branch run while the
                            // DialogBoxShowing handler attached at the start is in place.
                            familyDocument = _uiApp.Application.OpenDocumentFile(RfaFilePaths.ElementAt(i).ToString());
                            
                            transaction = new Transaction(familyDocument);

                            // Handle warnings.
                            FailureHandlingOptions failureHandlingOptions = transaction.GetFailureHandlingOptions();
                            // ClearAfterRollback discards the failures posted in this transaction
                            // if it is rolled back, so they do not carry over.
                            failureHandlingOptions.SetFailuresPreprocessor(new FailureManager());
                            failureHandlingOptions.SetClearAfterRollback(true);
                            transaction.SetFailureHandlingOptions(failureHandlingOptions);

                            // The started transaction is also handed to ExportDWFXFileForFamily.
                            // It is committed before the document is closed without saving.
                            transaction.Start(ConfigAppDomain.GetComponentDisplayName());

                            oFamily.Types = new List<oType>();

                            // Any exception from here on goes to the outer catch, which closes the
                            // document and leaves this file out of the library.
                            oFamily.oCategory = familyDocument.OwnerFamily.FamilyCategory.Name;
                            oFamily.oFamilyName = rfaName_without_rfa;
                            oFamily.oFolderName = parentFolder;
                            oFamily.oRootFolder = rootPath;
                            oFamily.oUnitType = familyDocument.DisplayUnitSystem.ToString();
                            // Joins the segments from the rootFolder match up to the parent folder
                            // with backslashes. Example: D:\Lib\MEP\Ducts\Diff.rfa with rootFolder
                            // Lib gives Lib\MEP\Ducts. The last two branches append the same text.
                            for (int j = indexOfNextFolderName; j <= folders.Length - 2; j++)
                            {
                                if (j == indexOfNextFolderName)
                                {
                                    oFamily.oFolderParentName += folders[j];
                                }
                                else if (j == folders.Length - 2)
                                {
                                    oFamily.oFolderParentName += @"\" + folders[j];
                                }
                                else
                                {
                                    oFamily.oFolderParentName += @"\" + folders[j];
                                }
                            }
                            FamilyManager familyManager_doc = familyDocument.FamilyManager;
                            HostTypeManager.HostType familyHostType = HostTypeManager.GetFamilyHostType(familyDocument, familyManager_doc, true);
                            // The host type name has the localized messageBased text appended to
                            // it.
                            oFamily.oHostType = familyHostType.ToString() + Localization.GetString("messageBased");

                            // This runs with the family document open and the transaction started,
                            // before the types are read.
                            if(exportDwfx)
                                CommonFunctions.CommonFunctions.ExportDWFXFileForFamily(oFamily, familyDocument, transaction, actualPath, rfaName, folder_path, indexOflast, string.Empty);

                            // Stores the last-write time as DateTime text, which depends on the
                            // culture.
                            oFamily.oDateModified = System.IO.File.GetLastWriteTime(RfaFilePaths.ElementAt(i)).ToString();
                            oFamily.oPath = RfaFilePaths.ElementAt(i).ToString();
                            // A .txt file with the family's name beside it selects the template
                            // branch. Replace changes every ".rfa" in the path, not only the
                            // extension.
                            if (!System.IO.File.Exists(oFamily.oPath.Replace(".rfa", ".txt")))
                            {
                                // Without a .txt file, the types are read straight from the family
                                // document opened above.
                                FamilyTypeSet types = familyDocument.FamilyManager.Types;                                
                                foreach (FamilyType tipeInstancia in types)
                                {
                                    bool addInstance = true;
                                    FamilyType fmT = tipeInstancia;

                                    // Blank-named types are dropped only when the family has more
                                    // than one type. A lone blank-named type is kept and given the
                                    // family name below.
                                    if (types.Size > 1)
                                    {
                                        if (string.IsNullOrEmpty(fmT.Name.Trim()))
                                        {
                                            addInstance = false;
                                        }
                                    }

                                    if (addInstance)
                                    {
                                        oType aType = new oType();
                                        aType.TypeName = fmT.Name;
                                        if (string.IsNullOrEmpty(aType.TypeName.Trim()))
                                        {
                                            aType.TypeName = oFamily.oFamilyName;
                                        }
                                        aType.Parameters = new List<ParameterData>();
                                        // The parameters are enumerated again for each type, so
                                        // each type's entry holds that type's values for every
                                        // named family parameter.
                                        System.Collections.IEnumerator param = familyDocument.FamilyManager.Parameters.GetEnumerator();
                                        while (param.MoveNext())
                                        {
                                            if (param.Current is FamilyParameter)
                                            {
                                                FamilyParameter fp = param.Current as FamilyParameter;
                                                string valor = GetFamilyParameters.GetParameterValueAsString(familyDocument, fmT, fp);
                                                bool estado = false;
                                                bool tipoinstancia = fp.IsInstance;

                                                // estado is true only for parameters stored as
                                                // ElementId. Their text still comes from
                                                // GetParameterValueAsString above.
                                                if (fp.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                                                {
                                                    estado = true;
                                                }

                                                // The parameter named by
                                                // GlobalDiffusersParameters.chartReaderConfiguration
                                                // is still listed, but its value is stored empty.
                                                if (!string.IsNullOrEmpty(fp.Definition.Name) && fp.Definition.Name.Trim().Equals(GlobalDiffusersParameters.chartReaderConfiguration))
                                                {
                                                    valor = string.Empty;
                                                }

                                                // Parameters whose definition name is empty are left
                                                // out.
                                                if (!string.IsNullOrEmpty(fp.Definition.Name))
                                                {
                                                    aType.Parameters.Add(new ParameterData(fp.Definition.Name, valor, tipoinstancia, estado));
                                                }
                                            }
                                        }
                                        oFamily.Types.Add(aType);
                                    }
                                }
                                // The transaction is committed only if it is still started.
                                // Close(false) then closes without saving, so the .rfa on disk is
                                // left unchanged.
                                if (transaction != null)
                                {
                                    if (transaction.GetStatus() == TransactionStatus.Started)
                                    {
                                        transaction.Commit();
                                    }
                                }
                                familyDocument.Close(false);
                            }
                            else
                            {
                                if (transaction != null)
                                {
                                    if (transaction.GetStatus() == TransactionStatus.Started)
                                    {
                                        transaction.Commit();
                                    }
                                }
                                // In the .txt branch, the directly opened document is committed
                                // and closed first. The family is then read through the template
                                // copy.
                                familyDocument.Close(false);

                                Family flatFamily = null;
                                try
                                {
                                    // The copy is deleted after each successful pass through this
                                    // branch, so it is made again here when missing.
                                    if (!System.IO.File.Exists(GlobalConstants.fullPathTemplateToCopy))
                                    {
                                        System.IO.File.Copy(GlobalConstants.FilePath_RfaTemplate, GlobalConstants.fullPathTemplateToCopy, true);
                                    }

                                    doc_Template = _uiApp.Application.OpenDocumentFile(GlobalConstants.fullPathTemplateToCopy);
                                    transaction_template = new Transaction(doc_Template);

                                    // Handle warnings.
                                    FailureHandlingOptions failureOptionsForFamilyLoadingOperation = transaction_template.GetFailureHandlingOptions();

                                    failureOptionsForFamilyLoadingOperation.SetFailuresPreprocessor(new FailureManager());

                                    failureOptionsForFamilyLoadingOperation.SetClearAfterRollback(true);
                                    
                                    transaction_template.SetFailureHandlingOptions(failureOptionsForFamilyLoadingOperation);

                                    // LoadFamily changes the template document, so the template
                                    // transaction is started before it.
                                    transaction_template.Start(ConfigAppDomain.GetComponentDisplayName());
                                    
                                    // LoadFamily returns the loaded Family through flatFamily.
                                    // EditFamily is then asked to open it as a separate family
                                    // document, whose types are read the same way as in the other
                                    // branch.
                                    doc_Template.LoadFamily(oFamily.oPath, out flatFamily);

                                    document = doc_Template.EditFamily(flatFamily);

                                    FamilyManager familyManager = document.FamilyManager;

                                    FamilyTypeSet types = document.FamilyManager.Types;
                                    foreach (FamilyType tipeInstancia in types)
                                    {
                                        bool addInstance = true;
                                        FamilyType fmT = tipeInstancia;

                                        if (types.Size > 1)
                                        {
                                            if (string.IsNullOrEmpty(fmT.Name.Trim()))
                                            {
                                                addInstance = false;
                                            }
                                        }

                                        if (addInstance)
                                        {
                                            oType aType = new oType();
                                            aType.TypeName = fmT.Name;
                                            if (string.IsNullOrEmpty(aType.TypeName.Trim()))
                                            {
                                                aType.TypeName = oFamily.oFamilyName;
                                            }
                                            aType.Parameters = new List<ParameterData>();

                                            System.Collections.IEnumerator param = document.FamilyManager.Parameters.GetEnumerator();
                                            while (param.MoveNext())
                                            {
                                                if (param.Current is FamilyParameter)
                                                {
                                                    FamilyParameter fp = param.Current as FamilyParameter;
                                                    string valor = GetFamilyParameters.GetParameterValueAsString(document, fmT, fp);
                                                    bool estado = false;
                                                    bool tipoinstancia = fp.IsInstance;

                                                    if (fp.StorageType == Autodesk.Revit.DB.StorageType.ElementId)
                                                    {
                                                        estado = true;
                                                    }

                                                    if (!string.IsNullOrEmpty(fp.Definition.Name) && fp.Definition.Name.Trim().Equals(GlobalDiffusersParameters.chartReaderConfiguration))
                                                    {
                                                        valor = string.Empty;
                                                    }
                                                    if (!string.IsNullOrEmpty(fp.Definition.Name))
                                                    {
                                                        aType.Parameters.Add(new ParameterData(fp.Definition.Name, valor, tipoinstancia, estado));
                                                    }
                                                }
                                            }
                                            oFamily.Types.Add(aType);
                                        }
                                    }
                                    // After reading, the template transaction is committed if
                                    // still started. Both documents are closed without saving and
                                    // the copy is deleted.
                                    if (transaction_template != null)
                                    {
                                        if (transaction_template.GetStatus() == TransactionStatus.Started)
                                        {
                                            transaction_template.Commit();
                                        }
                                    }
                                    document.Close(false);

                                    doc_Template.Close(false);

                                    if (System.IO.File.Exists(GlobalConstants.fullPathTemplateToCopy))
                                    {
                                        InputOutputUtilities.DeleteFile(GlobalConstants.fullPathTemplateToCopy);
                                    }
                                }
                                catch(Exception ers)
                                {
                                    // A failure anywhere in the template branch is logged and
                                    // counted as not added, and whatever was opened is released.
                                    // The continue below keeps the partly filled oFamily out of
                                    // the library.
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile(ers.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                    }
                                    catch
                                    {
                                    }

                                    families_added_count--;
                                    // transaction was committed before this branch began, so it is
                                    // rolled back only if it is still started.
                                    if (transaction != null)
                                    {
                                        if (transaction.GetStatus() == TransactionStatus.Started)
                                        {
                                            transaction.RollBack();
                                        }
                                    }
                                    // Which documents get closed depends on whether the template
                                    // transaction had been created. Without it, only
                                    // familyDocument is closed. With it, the edited family
                                    // document and the template are closed. Each close has its own
                                    // try so one failed close does not stop the others.
                                    if (transaction != null && transaction_template == null)
                                    {
                                        transaction.Dispose();
                                        try
                                        {
                                            familyDocument.Close(false);
                                        }
                                        catch (Exception er)
                                        {
                                            try
                                            {
                                                LoggingUtilities.WriteToLogFile(er.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                            }
                                            catch
                                            {
                                            }
                                        }

                                    }
                                    if (transaction_template != null)
                                    {
                                        if (transaction_template.GetStatus() == TransactionStatus.Started)
                                        {
                                            transaction_template.RollBack();
                                        }
                                    }
                                    // document is null when the failure came before EditFamily
                                    // returned. The exception from closing it is logged like any
                                    // other close failure.
                                    if (transaction_template != null)
                                    {
                                        transaction_template.Dispose();
                                        try
                                        {
                                            document.Close(false);
                                        }
                                        catch (Exception er)
                                        {
                                            try
                                            {
                                                LoggingUtilities.WriteToLogFile(er.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        try
                                        {
                                            doc_Template.Close(false);
                                        }
                                        catch (Exception er)
                                        {
                                            try
                                            {
                                                LoggingUtilities.WriteToLogFile(er.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                            }
                                            catch
                                            {
                                            }

                                        }
                                    }

                                    // Cancel after a failed template read: same save and release
                                    // as the other cancel exits.
                                    if (Progress.WasTerminatedByUser)
                                    {
                                        try
                                        {
                                            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                                            {
                                                ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                                            }
                                        }
                                        catch (Exception er)
                                        {
                                            try
                                            {
                                                LoggingUtilities.WriteToLogFile("Finished Reading RFA Files, serialization error\r\n" + er.Message, string.Empty, families.OFamily.Count());
                                            }
                                            catch
                                            {
                                            }
                                        }

                                        _uiApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                                        if (Progress.IsShown)
                                        {
                                            Progress.Hide(true);
                                        }
                                        InputOutputUtilities.DeleteFile(GlobalConstants.fullPathTemplateToCopy);
                                        try
                                        {
                                            thumbnailCreator.Dispose();
                                        }
                                        catch
                                        {
                                        }
                                        return;
                                    }

                                    // continue skips both the add and the checkpoint test for this
                                    // index. A missed checkpoint is moved forward at the next
                                    // processed file.
                                    continue;
                                }
                            }

                            // Only files that reach this line are added. counter counts them, but
                            // it is overwritten with the path count before the summary.
                            families.OFamily.Add(oFamily);
                            counter++;
                            // Cancel after a file was added: the new entry is included in this
                            // save.
                            if(Progress.WasTerminatedByUser)
                            {
                                try
                                {
                                    if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                                    {
                                        ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                                    }
                                }
                                catch (Exception er)
                                {
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile("Finished Reading RFA Files, serialization error\r\n" + er.Message, string.Empty, families.OFamily.Count());
                                    }
                                    catch
                                    {
                                    }
                                }

                                _uiApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                                InputOutputUtilities.DeleteFile(GlobalConstants.fullPathTemplateToCopy);
                                if (Progress.IsShown)
                                {
                                    Progress.Hide(true);
                                }
                                try
                                {
                                    thumbnailCreator.Dispose();
                                }
                                catch
                                {
                                }
                                return;
                            }

                            // Checkpoint save, so a long run keeps its progress on disk if it is
                            // stopped later.
                            if (i == trace_step)
                            {
                                try
                                {
                                    if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                                    {
                                        ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                                    }
                                    // trace_step advances only after a successful save. If the
                                    // save throws, trace_step stays, and the next processed file,
                                    // having a higher index, moves it to that index plus the step.
                                    trace_step += trace_step_increment;
                                }
                                catch (Exception erc)
                                {
                                    // A failed checkpoint save is logged, and the entries stay in
                                    // memory for the next save.
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile(erc.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        catch (Exception er)
                        {
                            // Failures outside the template branch land here, including short
                            // paths and errors opening or reading the family. transaction is null
                            // when the failure came before it was created, and then nothing is
                            // closed.
                            try
                            {
                                LoggingUtilities.WriteToLogFile(er.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                            }
                            catch
                            {
                            }

                            families_added_count--;
                            if (transaction != null)
                            {
                                if (transaction.GetStatus() == TransactionStatus.Started)
                                {
                                    transaction.RollBack();
                                }
                            }
                            // With no template transaction, the directly opened family is rolled
                            // back, disposed and closed without saving.
                            if (transaction != null && transaction_template == null)
                            {
                                transaction.Dispose();
                                try
                                {
                                    familyDocument.Close(false);
                                }
                                catch (Exception erk)
                                {
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile(erk.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                    }
                                    catch
                                    {
                                    }
                                }

                            }
                            // Template cleanup here mirrors the catch inside the template branch.
                            if (transaction_template != null)
                            {
                                if (transaction_template.GetStatus() == TransactionStatus.Started)
                                {
                                    transaction_template.RollBack();
                                }
                            }
                            if (transaction_template != null)
                            {
                                transaction_template.Dispose();
                                try
                                {
                                    document.Close(false);
                                }
                                catch (Exception erk)
                                {
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile(erk.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                    }
                                    catch
                                    {
                                    }
                                }

                                try
                                {
                                    doc_Template.Close(false);
                                }
                                catch (Exception erk)
                                {
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile(erk.Message, RfaFilePaths.ElementAt(i).ToString(), families.OFamily.Count());
                                    }
                                    catch
                                    {   
                                    }

                                }
                            }

                            // Cancel after a failed file: same save and release as the other
                            // cancel exits.
                            if (Progress.WasTerminatedByUser)
                            {
                                try
                                {
                                    if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                                    {
                                        ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                                    }
                                }
                                catch (Exception erk)
                                {
                                    try
                                    {
                                        LoggingUtilities.WriteToLogFile("Finished Reading RFA Files, serialization error\r\n" + erk.Message, string.Empty, families.OFamily.Count());
                                    }
                                    catch
                                    {
                                    }
                                }

                                _uiApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                                if (Progress.IsShown)
                                {
                                    Progress.Hide(true);
                                }
                                InputOutputUtilities.DeleteFile(GlobalConstants.fullPathTemplateToCopy);
                                try
                                {
                                    thumbnailCreator.Dispose();
                                }
                                catch
                                {
                                }
                                return;
                            }
                        }
                    }
                }

                // finalSaveError stays null unless the retry below also fails. It decides between
                // the error box and the summary.
                string finalSaveError = null;
                //serialize xml
                try
                {
                    if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                    {
                        ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                    }
                }
                catch (Exception er)
                {
                    try
                    {
                        LoggingUtilities.WriteToLogFile("Finished Reading RFA Files, serialization error\r\n" + er.Message, string.Empty, families.OFamily.Count());
                    }
                    catch
                    {
                    }

                    // A failed final save is tried once more. A second failure is logged and shown
                    // to the user in place of the summary.
                    try
                    {
                        if (families != null && families.OFamily != null && families.OFamily.Count > 0)
                        {
                            ApplicationData.SerializeXmlWithPath(families, XMLFilePath);
                        }
                    }
                    catch (Exception err)
                    {
                        finalSaveError = err.Message;
                        try
                        {
                            LoggingUtilities.WriteToLogFile("Finished Reading RFA Files, serialization error\r\n" + err.Message, string.Empty, families.OFamily.Count());
                        }
                        catch
                        {
                        }
                    }
                }

                // The template copy is removed after a normal run as well, whether or not any
                // family used it.
                if (System.IO.File.Exists(GlobalConstants.fullPathTemplateToCopy))
                {
                    InputOutputUtilities.DeleteFile(GlobalConstants.fullPathTemplateToCopy);
                }
                // The handler is detached only after all families have been opened and closed.
                _uiApp.DialogBoxShowing -= new EventHandler<DialogBoxShowingEventArgs>(UpdateFamilyManager.Application_DialogBoxShowing);
                Progress.Hide();
                // Set to the number of paths given, so the summary reads added over given.
                // Example: 10 paths with 3 already listed and 1 failed shows 6/10.
                counter = RfaFilePaths_count;

                if(thumbnailCreator != null)
                {
                    try
                    {
                        thumbnailCreator.Dispose();
                    }
                    catch
                    {
                    }
                }
                // When both final saves failed, the user sees the error text instead of a count
                // that was not written to disk.
                if (finalSaveError != null)
                {
                    System.Windows.Forms.MessageBox.Show(String.Format(Localization.GetString("messageSaveError"), finalSaveError), ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show(families_added_count.ToString() + "/" + counter.ToString() + Localization.GetString("messageElementsWereAddedSuccessfully"), ConfigAppDomain.GetComponentDisplayName(), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Asterisk);
                }
            }
        }
    }
}
