/*
 * Installs dock apps packaged as MSI files into a per-version tools folder and registers them.
 * Static entry points check that packages exist, create an instance, give it a DTX app reader and
 * a registry registrar, and raise a static event on success. Each instance method builds the
 * target folder from the install root, the current Revit version, the app name and the package's
 * product version. It then runs an external extractor elevated, waits for it, scans the extracted
 * tree for .addin manifests, finds the assembly each one names, reads it into an app model and
 * registers it. Errors are shown to the user in message boxes rather than thrown.
 */
using System;
using System.IO;
using Sp.Agent;
using Selnotia.Dock.Api.Model;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Services;
using Selnotia.Dock.Api.Interfaces;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.Dock.IOLayer;
using System.Diagnostics;
using Selnotia.Utilities;
using Selnotia.MsiAppInstaller.Models;
using Ac.Gui.Forms;
using System.Collections.Generic;
using Ac.Mui;
using System.Linq;
using Dalsara.plus4revitDock18.Utils;
using System.Xml;
using System.Windows.Forms;

namespace Dalsara.plus4revitDock18.Controllers
{
    /// <summary>
    /// Implements the dock's installer interface. An instance holds no state except the package
    /// path, so each static wrapper creates a fresh instance per call.
    /// </summary>
    public class DockMsiAppInstaller : IAppinstaller
    {
        /// <summary>
        /// Raised by the static InstallApp only when the instance install registered an assembly.
        /// Being static, it reaches subscribers no matter which instance did the work.
        /// </summary>
        public static event Action<AppDescription> AppInstalled;
        /// <summary>
        /// Raised by the static InstallApps with the whole input list, including apps whose package
        /// was missing, when at least one assembly was registered.
        /// </summary>
        public static event Action<List<AppDescription>> AppsInstalled;
        /// <summary>
        /// Raised by the static InstallAppsForUpdate with only the extensions actually registered,
        /// and only when that list is non-empty.
        /// </summary>
        public static event Action<List<SmartRevitAppBase>> AppsUpdateInstalled;
        /// <summary>
        /// Stays empty unless the one-argument constructor sets it. The batch instance methods
        /// never read it.
        /// </summary>
        private string fullPathToMSI = "";

        /// <summary>
        /// Used by the batch wrappers, which leave fullPathToMSI empty.
        /// </summary>
        public DockMsiAppInstaller()
        {

        }

        /// <summary>
        /// fullPathToMSI is also the fallback source of the app name when AppName is blank, in
        /// InstallApp. InstallApps and InstallAppsForUpdate use each app's own temp package.
        /// </summary>
        public DockMsiAppInstaller(string fullPathToMSI)
        {
            this.fullPathToMSI = fullPathToMSI;
        }

        /// <summary>
        /// Installs one package and then deletes it. A missing file produces a message, no install
        /// and no event.
        /// </summary>
        public static void InstallApp(AppDescription app, string fullPathToMSI)
        {
            try
            {
                if (File.Exists(fullPathToMSI))
                {
                    DockMsiAppInstaller msiAppInstaller = new DockMsiAppInstaller(fullPathToMSI);
                    // The same reader and registrar pair is used by all three static wrappers.
                    if (msiAppInstaller.InstallApp(app, new ReadAppFromDtxController(), new Selnotia.MsiAppInstaller.Services.RegisterAppToRegistryController()))
                    {
                        if (AppInstalled != null)
                        {
                            AppInstalled(app);
                        }
                    }
                    // Runs whether or not the install returned true, so the package is gone after
                    // every attempt that gets this far. It is skipped only if an exception escapes
                    // first, such as one from an AppInstalled handler.
                    IOUtils.DeleteFile(fullPathToMSI);
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageInstallationFileNotFound", "Installation file:\n{0},\nwas not found"), fullPathToMSI));
                }
            }
            catch (Exception ex) // install problem
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Extracts the package at fullPathToMSI and returns true as soon as one assembly reads
        /// into a non-null app model and is registered; manifests after it are not examined.
        /// Returns false, after showing a message, when no manifest is found, no assembly is found
        /// or read, or a step throws.
        /// </summary>
        public bool InstallApp(AppDescription appD, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            try
            {

                string appName = appD.AppName;
                if (string.IsNullOrWhiteSpace(appName))
                {
                    // A blank AppName falls back to the name read from the package, and that name
                    // also becomes a folder segment below.
                    appName = AppInstallerFromConfig.GetAppName(fullPathToMSI);
                }
                string productVersion = AppInstallerFromConfig.GetProductVersion(fullPathToMSI);

                // The layout is root\FolderDockTools\CurrentRevitVersion\appName\productVersion.
                // The root depends on the InstallAppsInProgramData setting, and each product
                // version gets its own folder.
                string folderDocktools = System.IO.Path.Combine(
                        AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData),
                        AppInstallConstants.FolderDockTools,
                        AppInstallConstants.CurrentRevitVersion,
                        appName,
                        productVersion);

                Process msiExtractor = new Process();
                msiExtractor.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                msiExtractor.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "Selnotia.MsiExtractor.exe";
                // Passes the package path and the destination folder as two quoted arguments, so
                // paths that contain spaces stay whole.
                msiExtractor.StartInfo.Arguments = "\"" + fullPathToMSI + "\" \"" + folderDocktools + "\"";
                // The runas verb asks Windows to start the extractor with elevated rights.
                msiExtractor.StartInfo.Verb = "runas";
                msiExtractor.Start();
                // Extraction must finish before the folder is scanned; otherwise the scan could
                // find no manifests or only part of the files.
                msiExtractor.WaitForExit();

                // Searches every subfolder, so a manifest anywhere in the extracted tree counts.
                // If the extractor did not create the folder, this call throws and the outer
                // handler shows the error.
                string[] filesAddin = Directory.GetFiles(folderDocktools, "*.addin", SearchOption.AllDirectories);
                if (filesAddin.Any())
                {
                    foreach (String fileAddin in filesAddin)
                    {
                        try
                        {

                            XmlReader reader = XmlReader.Create(fileAddin);
                            // Reads the manifest's Assembly element, which holds the path of the
                            // add-in's DLL.
                            string fileDLL = XmlSerializerUtils.RetrieveXmlElementValue(reader, "Assembly");

                            // Keeps only the text after the last backslash, e.g. "bin\Tool.dll"
                            // becomes "Tool.dll", so it can serve as a file search pattern.
                            fileDLL = fileDLL.Split('\\').Last().ToString();
                            string dllDirectory = Path.GetDirectoryName(fileAddin);

                            string dllFoundPath = string.Empty;
                            // Searches downward from the manifest's own folder, so the DLL may sit
                            // in any subfolder of it.
                            string[] dllFoundPaths = Directory.GetFiles(dllDirectory, fileDLL, SearchOption.AllDirectories);
                            if ((dllFoundPaths != null) && (dllFoundPaths.Length > 0))
                            {
                                // When the name matches more than once, the shortest full path
                                // wins, e.g. ...\App\Tool.dll is chosen over ...\App\old\Tool.dll.
                                dllFoundPaths = dllFoundPaths.OrderBy(x => x.Length).ToArray();
                                // A null result means the assembly yielded no app, and the loop
                                // moves on to the next manifest.
                                SmartRevitAppBase revitExtension = appReaderController.ReadApp(appD, dllFoundPaths.First());
                                if (revitExtension != null)
                                {
                                    // Registration happens before the return, so true always means
                                    // exactly one extension was registered by this call.
                                    appRegisterController.RegisterApp(revitExtension);

                                    return true;
                                }
                            }
                            else
                            {
                                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, fileDLL));
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one manifest is reported, and the loop continues with
                            // the next manifest.
                            ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                        }
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, folderDocktools));
                }

            }
            catch (Exception ex) // install problem
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }

            // Reached whenever no manifest produced a registered extension, including after any
            // caught error.
            return false;
        }

        /// <summary>
        /// Batch install that proceeds when at least one app's temp package exists. Apps whose
        /// package is missing are still passed on to the instance method. A null or empty list gets
        /// the same message as a list with no existing package.
        /// </summary>
        public static void InstallApps(List<AppDescription> apps)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    if (apps.Any(x => InputOutputUtils.FileExists(x.InstallTempFilePath)))
                    {
                        DockMsiAppInstaller msiAppInstaller = new DockMsiAppInstaller();
                        // AppsInstalled receives the full input list, not only the apps that were
                        // registered.
                        if (msiAppInstaller.InstallApps(apps, new ReadAppFromDtxController(), new Selnotia.MsiAppInstaller.Services.RegisterAppToRegistryController()))
                        {
                            if (AppsInstalled != null)
                            {
                                AppsInstalled(apps);
                            }
                        }
                    }
                    else
                    {
                        ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"));
                    }
                }
                else
                {
                    ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"));
                }
            }
            catch (Exception ex) // install problem
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        /// <summary>
        /// Update variant of InstallApps that drives the progress display and uses standard message
        /// boxes. It raises AppsUpdateInstalled with the extensions that were actually registered.
        /// </summary>
        public static void InstallAppsForUpdate(List<AppDescription> apps)
        {
            try
            {
                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    if (apps.Any(x => InputOutputUtils.FileExists(x.InstallTempFilePath)))
                    {
                        // The status is set only when a progress display is already open; this
                        // method never opens one itself.
                        if (Progress.IsShown)
                        {
                            Progress.SetStatus(Localization.GetString("labelInstallingdAppsForUpdate", "Installing apps for update"));
                        }
                        DockMsiAppInstaller msiAppInstaller = new DockMsiAppInstaller();
                        List<SmartRevitAppBase> installedApps = msiAppInstaller.InstallAppsForUpdate(apps, new ReadAppFromDtxController(), new Selnotia.MsiAppInstaller.Services.RegisterAppToRegistryController());
                        if ((!CollectionUtils.IsNullOrEmptyIList(installedApps)) && (AppsUpdateInstalled != null))
                        {
                            AppsUpdateInstalled(installedApps);
                        }
                    }
                    else
                    {
                        // Every message path here first hides an open progress display.
                        if (Progress.IsShown)
                        {
                            Progress.Hide();
                        }
                        MessageBox.Show(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    if (Progress.IsShown)
                    {
                        Progress.Hide();
                    }
                    MessageBox.Show(Localization.GetString("messageNoInstallationFilesFound", "No installation files were found"), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception ex) // install problem
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                MessageBox.Show(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Extracts all packages in one elevated extractor run, then registers assemblies app by
        /// app. Returns true if any assembly in any app was registered; unlike InstallApp, it does
        /// not stop at the first one. Each description's InstallPathFinal is overwritten with its
        /// extraction folder.
        /// </summary>
        public bool InstallApps(List<AppDescription> apps, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            try
            {
                // One process serves the whole batch, and its argument string gains one
                // package/folder pair per app.
                Process msiExtractor = new Process();
                msiExtractor.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                msiExtractor.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "Selnotia.MsiExtractor.exe";

                foreach (AppDescription app in apps)
                {
                    string appName = app.AppName;
                    if (string.IsNullOrWhiteSpace(appName))
                    {
                        appName = AppInstallerFromConfig.GetAppName(app.InstallTempFilePath);
                    }
                    // The version and the name fallback both come from each app's own temp
                    // package.
                    string productVersion = AppInstallerFromConfig.GetProductVersion(app.InstallTempFilePath);

                    string folderDocktools = System.IO.Path.Combine(
                            AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData),
                            AppInstallConstants.FolderDockTools,
                            AppInstallConstants.CurrentRevitVersion,
                            appName,
                            productVersion);

                    // The first pair starts the string and later pairs are appended after a space,
                    // e.g. two apps give "a.msi" "dirA" "b.msi" "dirB".
                    if (string.IsNullOrWhiteSpace(msiExtractor.StartInfo.Arguments))
                    {
                        msiExtractor.StartInfo.Arguments = "\"" + app.InstallTempFilePath + "\" \"" + folderDocktools + "\"";
                    }
                    else
                    {
                        msiExtractor.StartInfo.Arguments += " \"" + app.InstallTempFilePath + "\" \"" + folderDocktools + "\"";
                    }
                    // Stored on the description so that the second pass reads the same folder
                    // without computing it again.
                    app.InstallPathFinal = folderDocktools;
                }

                msiExtractor.StartInfo.Verb = "runas";
                msiExtractor.Start();
                msiExtractor.WaitForExit();

                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    // Set by any registration in any app and never cleared, so one success
                    // anywhere makes the result true.
                    bool isAppInstalled = false;
                    foreach (AppDescription appDescription in apps)
                    {
                        if (appDescription != null)
                        {
                            string appName = appDescription.AppName;
                            if (string.IsNullOrWhiteSpace(appName))
                            {
                                appName = AppInstallerFromConfig.GetAppName(appDescription.InstallTempFilePath);
                            }
                            // Outside the per-app try. A missing extraction folder is treated as
                            // having no manifests, so the remaining apps are still processed.
                            string[] filesAddin = Directory.Exists(appDescription.InstallPathFinal) ? Directory.GetFiles(appDescription.InstallPathFinal, "*.addin", SearchOption.AllDirectories) : new string[0];
                            if (filesAddin.Any())
                            {
                                try
                                {
                                    foreach (String fileAddin in filesAddin)
                                    {
                                        try
                                        {
                                            XmlReader reader = XmlReader.Create(fileAddin);
                                            string fileDLL = XmlSerializerUtils.RetrieveXmlElementValue(reader, "Assembly");

                                            // Reduces the Assembly value to a bare file name, as
                                            // InstallApp does.
                                            fileDLL = fileDLL.Split('\\').Last().ToString();
                                            string dllDirectory = Path.GetDirectoryName(fileAddin);

                                            string[] dllFoundPaths = Directory.GetFiles(dllDirectory, fileDLL, SearchOption.AllDirectories);
                                            if ((dllFoundPaths != null) && (dllFoundPaths.Length > 0))
                                            {
                                                // The shortest matching path is read, as in
                                                // InstallApp.
                                                dllFoundPaths = dllFoundPaths.OrderBy(x => x.Length).ToArray();
                                                SmartRevitAppBase revitExtension = appReaderController.ReadApp(appDescription, dllFoundPaths.First());
                                                if (revitExtension != null)
                                                {
                                                    appRegisterController.RegisterApp(revitExtension);
                                                    // The loop keeps going after a success, so every
                                                    // manifest of every app can register.
                                                    isAppInstalled = true;
                                                }
                                            }
                                            else
                                            {
                                                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, fileDLL));
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                                    // Stops processing all remaining apps. The result still
                                    // reflects registrations made before this point.
                                    break;
                                }
                            }
                            else
                            {
                                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, appDescription.InstallPathFinal));
                            }
                        }
                    }
                    return isAppInstalled;
                }
                
            }
            catch (Exception ex) // install problem
            {
                ModalContentMessageBoxUtils.ShowMessage(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }

            // Reached for an empty list, or when anything outside the per-app handlers throws.
            return false;
        }

        /// <summary>
        /// Runs the same single extraction as InstallApps, but returns every extension that was
        /// read and registered, across all apps and manifests, in the order found. After an error
        /// it returns what was registered before that error.
        /// </summary>
        public List<SmartRevitAppBase> InstallAppsForUpdate(List<AppDescription> apps, IReadAppFromDisk appReaderController, IRegisterApp appRegisterController)
        {
            // Created before the try block so that partial results survive an exception.
            List<SmartRevitAppBase> outputList = new List<SmartRevitAppBase>();
            try
            {
                Process msiExtractor = new Process();
                msiExtractor.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                msiExtractor.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "Selnotia.MsiExtractor.exe";

                foreach (AppDescription app in apps)
                {
                    string appName = app.AppName;
                    if (string.IsNullOrWhiteSpace(appName))
                    {
                        appName = AppInstallerFromConfig.GetAppName(app.InstallTempFilePath);
                    }
                    string productVersion = AppInstallerFromConfig.GetProductVersion(app.InstallTempFilePath);

                    string folderDocktools = System.IO.Path.Combine(
                            AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData),
                            AppInstallConstants.FolderDockTools,
                            AppInstallConstants.CurrentRevitVersion,
                            appName,
                            productVersion);

                    if (string.IsNullOrWhiteSpace(msiExtractor.StartInfo.Arguments))
                    {
                        msiExtractor.StartInfo.Arguments = "\"" + app.InstallTempFilePath + "\" \"" + folderDocktools + "\"";
                    }
                    else
                    {
                        msiExtractor.StartInfo.Arguments += " \"" + app.InstallTempFilePath + "\" \"" + folderDocktools + "\"";
                    }
                    app.InstallPathFinal = folderDocktools;
                }

                msiExtractor.StartInfo.Verb = "runas";
                msiExtractor.Start();
                msiExtractor.WaitForExit();

                if (!CollectionUtils.IsNullOrEmptyIList(apps))
                {
                    foreach (AppDescription appDescription in apps)
                    {
                        if (appDescription != null)
                        {
                            string appName = appDescription.AppName;
                            if (string.IsNullOrWhiteSpace(appName))
                            {
                                appName = AppInstallerFromConfig.GetAppName(appDescription.InstallTempFilePath);
                            }
                            // Shows which app is being processed while a progress display is open.
                            if (Progress.IsShown)
                            {
                                Progress.SetComment(String.Format(Localization.GetString("labelInstallingApp", "Installing {0} app"), appName));
                            }
                            // Unlike InstallApps, there is no existence check here. A missing
                            // folder throws outside the per-app try, and the outer handler ends
                            // the whole run.
                            string[] filesAddin = Directory.GetFiles(appDescription.InstallPathFinal, "*.addin", SearchOption.AllDirectories);
                            if (filesAddin.Any())
                            {
                                try
                                {
                                    foreach (string fileAddin in filesAddin)
                                    {
                                        XmlReader reader = XmlReader.Create(fileAddin);
                                        // Unlike the other two methods, this one keeps the full
                                        // Assembly value and uses it both as the search pattern
                                        // and to build the final path.
                                        string fileRelativePath = XmlSerializerUtils.RetrieveXmlElementValue(reader, "Assembly");

                                        string fileDLL = fileRelativePath;
                                        string dllDirectory = Path.GetDirectoryName(fileAddin);

                                        // This search only confirms that the assembly exists
                                        // somewhere under the manifest's folder.
                                        string[] dllFoundPaths = Directory.GetFiles(dllDirectory, fileDLL, SearchOption.AllDirectories);
                                        if ((dllFoundPaths != null) && (dllFoundPaths.Length > 0))
                                        {
                                            // Drops a leading relative prefix from the Assembly
                                            // value, e.g. ".\Tool.dll" becomes "Tool.dll". The path
                                            // is then built from the manifest's folder, not from
                                            // the match found above.
                                            if (fileRelativePath.StartsWith(".\\") || fileRelativePath.StartsWith("./"))
                                            {
                                                fileRelativePath = fileRelativePath.Substring(2, fileRelativePath.Length -2);
                                            }
                                            // For example, a manifest in C:\X with ".\Tool.dll"
                                            // gives C:\X\Tool.dll.
                                            string assemblyFile = Path.Combine(dllDirectory, fileRelativePath);

                                            SmartRevitAppBase revitExtension = appReaderController.ReadApp(appDescription, assemblyFile);
                                            if (revitExtension != null)
                                            {
                                                appRegisterController.RegisterApp(revitExtension);
                                                // An extension is added only after RegisterApp has
                                                // returned for it.
                                                outputList.Add(revitExtension);
                                            }
                                        }
                                        else
                                        {
                                            // Every message path in this method first hides an
                                            // open progress display.
                                            if (Progress.IsShown)
                                            {
                                                Progress.Hide();
                                            }
                                            MessageBox.Show(String.Format(Localization.GetString("messageAppDllFileNotFound", "Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found."), appName, fileDLL), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    if (Progress.IsShown)
                                    {
                                        Progress.Hide();
                                    }
                                    MessageBox.Show(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                    // One failure stops the remaining apps; outputList keeps what
                                    // was registered before it.
                                    break;
                                }
                            }
                            else
                            {
                                if (Progress.IsShown)
                                {
                                    Progress.Hide();
                                }
                                MessageBox.Show(String.Format(Localization.GetString("messageInstalledAppFilesNotFound", "Extracted app:\n{0},\naddin file was not found in:\n{1}"), appName, appDescription.InstallPathFinal), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }

                    // Clears the per-app comment once the loop ends, even after a break, and
                    // leaves the display open for the caller.
                    if (Progress.IsShown)
                    {
                        Progress.SetComment(string.Empty);
                    }
                }

            }
            catch (Exception ex) // install problem
            {
                if (Progress.IsShown)
                {
                    Progress.Hide();
                }
                MessageBox.Show(String.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message), Localization.GetString("labelTOOLS4BIMDock"), MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            return outputList;
        }
    }
}
