/*
 * Installs Revit add-in apps packaged as MSI files inside a Windows Installer session, starting
 * from a list of MSI paths, from a folder holding an XML install configuration, or from keys in
 * the installer's file name that are looked up in an app store and downloaded. Each MSI is read
 * for its ProductName and ProductVersion, then one external extractor process unpacks all of them
 * into per-app, per-version folders. After that, each extracted .addin file is parsed to find its
 * assembly, and the assembly's description is registered through the registry controller. Status
 * text and progress ticks go to the installer UI through session messages. The static fields
 * _session, _downloadedApp and _progress are shared by the download helpers and their WebClient
 * event handlers, so downloads run one at a time and rely on InstallAppsFromMsiFileName having set
 * _session first.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Net;
using System.Diagnostics;
using Selnotia.MsiAppInstaller.Models;
using System.Collections.Generic;
using Selnotia.Utilities;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.MsiAppInstaller.Utils;

namespace Selnotia.MsiAppInstaller.Services
{
    public static class AppInstallerFromConfig
    {
        /// <summary>
        /// Session used by the download helpers and event handlers, which receive no session of
        /// their own; it is set only in InstallAppsFromMsiFileName, so those paths post status
        /// messages through whatever session that call stored.
        /// </summary>
        private static Session _session;

        /// <summary>
        /// Wraps each given MSI path in an App model marked to show in the favorite tools tab but
        /// not in the ribbon, then hands the whole list to InstallApps. GetPropertyFromMSI swallows
        /// its own errors, so an MSI whose properties can't be read is still added with the name
        /// "."; the per-file catch only stops other failures from ending the loop.
        /// </summary>
        public static void InstallAppsFromFolder(Session session, string[] msiFiles)
        {
            try
            {
                List<Models.App> appsMsiFiles = new List<Models.App>();
                // The bar is sized to the file count, and the increment after each file runs
                // whether or not that file failed, so the bar always reaches its total.
                ResetProgressBar(session, msiFiles.Length);
                int i = 1;
                foreach (string file in msiFiles)
                {

                    try
                    {
                        string appName = GetAppName(file);
                        string appVersion = GetProductVersion(file);
                        StatusMessage(session, string.Format("Reading {0}... {1}//{2}", appName,i, msiFiles.Length),InstallMessage.ActionData);
                        Models.App app = new Models.App();
                        app.Name = appName;
                        app.FinalLocation = file;
                        app.File = Path.GetFileName(file);
                        app.IncludeInFavoriteToolsTab = true;
                        app.IncludeInRibbonMenu = false;
                        appsMsiFiles.Add(app);
                    }
                    catch (Exception ex)
                    {
                        session.Log("ERROR : App read error message:\n{0}.\nStack trace:\n{1}\n{2}", ex.Message, ex.StackTrace, ex);
                        
                    }
                    IncrementProgressBar(session, 1);
                    i++;
                }
                // Clears the per-file status text before the install phase begins.
                StatusMessage(session, "", InstallMessage.ActionData);
                if (!CollectionUtils.IsNullOrEmptyIList(appsMsiFiles))
                {
                    // The ProgramData setting picks the root folder that the extracted apps go
                    // under.
                    InstallApps(SettingsModel.InstallAppsInProgramData, appsMsiFiles,new RegisterAppToRegistryController(), session);
                }
                
            }
            catch (Exception ex)
            {
                session.Log("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}\n{2}", ex.Message, ex.StackTrace, ex);
            }
        }

        /// <summary>
        /// Looks in the folder for XML files and applies the first one that deserializes as
        /// InstallOptions, then stops. A file that fails to load, or loads as some other type, is
        /// logged and the next file is tried. When no file qualifies, nothing is installed and no
        /// error is logged beyond the per-file messages.
        /// </summary>
        public static void InstallAppsFromMsiFilesInFolder(Session session,string folder)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(folder) && Directory.Exists(folder))
                {
                    // get every installation setting xml file
                    var confiXmls = Directory.GetFiles(folder, "*.xml");
                    if (confiXmls != null && confiXmls.Length > 0)
                    {
                        foreach (var xmlConfigFile in confiXmls)
                        {
                            session?.Log(string.Format("TOOlS4BIM DOCK : Trying to read installation configuration file:{0}", xmlConfigFile));
                            try
                            {
                                var fileContent = XmlSerializerUtils.DeserializeXmlFromPath(typeof(InstallOptions), xmlConfigFile);
                                // The pattern test also rejects a null result, which falls to the
                                // error branch below.
                                if (fileContent is InstallOptions installOptions)
                                {
                                    installOptions.ProceedOptions(session, xmlConfigFile);
                                    // Only one configuration is ever applied, even when several
                                    // XML files would qualify.
                                    break;
                                }
                                else
                                {
                                    session?.Log(string.Format("ERROR : Could not open installation configuration file {0}", xmlConfigFile));
                                }
                            }
                            catch(Exception xmlReadException) 
                            {
                                session?.Log(string.Format("ERROR : Could not open installation configuration file {0}. Error message:\n{1}.\nStack trace:\n{2}",
                                    xmlConfigFile, xmlReadException.Message, xmlReadException.StackTrace));
                            }
                        }

                    }
                }
                else
                {
                    // A blank or nonexistent folder is only logged; the method returns without
                    // throwing.
                    session?.Log(string.Format("ERROR : Installation call directory '{0}' could not be found", folder));
                }
                
            }
            catch (Exception ex)
            {
                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Runs in three steps. First it computes a target folder for each app and builds one
        /// argument string for the extractor. Then it runs the extractor once for all apps and
        /// waits for it to finish. Finally it walks each target folder, registering every add-in it
        /// finds. A failure in one app's first or last step is logged and the other apps go on. An
        /// app whose folder step throws is left out of both the extraction and the registration.
        /// </summary>
        public static void InstallApps(bool installAppsInProgramData, List<Models.App> appsMsiFiles, RegisterAppToRegistryController appRegisterController, Session session = null)
        {
            try
            {
                List<Tuple< Models.App, string>> extractedAppsToInstall = new List<Tuple<Models.App, string>>();
                string fileToExtract = "";
                foreach (Models.App app in appsMsiFiles)
                {
                    try
                    {
                        // The folder name comes from the MSI's own ProductName, not from app.Name,
                        // so the same app always lands in the same folder whatever name its model
                        // carries.
                        string appName = GetAppName(app.FinalLocation);
                        // A product name ending in a space plus the current Revit version drops
                        // that suffix, so builds for different Revit versions share one base name
                        // under the version folder.
                        if (appName.EndsWith(" " + AppInstallConstants.CurrentRevitVersion))
                        {
                            appName = appName.Replace(" " + AppInstallConstants.CurrentRevitVersion, "");
                        }
                        string appVersion = GetProductVersion(app.FinalLocation);
                        // The path is root / FolderDockTools / Revit version / product name /
                        // product version, so a new product version extracts beside the old one
                        // instead of over it.
                        string appInstallTempFolder = Path.Combine(AppInstallConstants.GetRooFolderForInstall(installAppsInProgramData), AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion, appName, appVersion);
                        session?.Log(string.Format("TOOlS4BIM DOCK : Adding app install path {0}", appInstallTempFolder ));
                        // The first pair has no leading space; each later pair is appended after a
                        // space. With two apps the result reads "a.msi" "F1" "b.msi" "F2", with
                        // each path in its own quotes, so the extractor receives alternating MSI
                        // and target folder arguments.
                        if (string.IsNullOrWhiteSpace(fileToExtract))
                        {
                            fileToExtract = '"' + app.FinalLocation + '"' + " " + '"' + appInstallTempFolder + '"';
                        }
                        else
                        {
                            fileToExtract = fileToExtract + " " + '"' + app.FinalLocation + '"' + " " + '"' + appInstallTempFolder + '"';
                        }
                        // The app stays paired with its target folder so the registration pass can
                        // find its files and visibility flags.
                        extractedAppsToInstall.Add(new Tuple<Models.App, string>(app, appInstallTempFolder));
                    }
                    catch (Exception ex)
                    {
                        session?.Log(string.Format("ERROR TOOlS4BIM DOCK : App read error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                    }
                }
                if (!CollectionUtils.IsNullOrEmptyIList(extractedAppsToInstall))
                {
                    //extract apps //
                    Process process = new Process();
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    // The executable name is appended straight to LocalPath, so
                    // InstallFolder.LocalPath must end with a directory separator.
                    process.StartInfo.FileName = ConstantsModel.InstallFolder.LocalPath + "Selnotia.MsiExtractor.exe";
                    session?.Log(string.Format("TOOlS4BIM DOCK : Starting extraction process with arguments\n {0}",fileToExtract));
                    session?.Log(string.Format("TOOlS4BIM DOCK : Starting extraction process {0}", process.StartInfo.FileName));
                    process.StartInfo.Arguments = fileToExtract;
                    // The runas verb asks the shell to start the extractor elevated, because the
                    // target root may need administrator rights to write.
                    process.StartInfo.Verb = "runas";
                    process.Start();
                    // Registration reads the extracted files, so it must not begin until the
                    // extractor exits. The exit code is not checked; success is judged later by
                    // whether each target folder exists.
                    process.WaitForExit();
                    session?.Log("TOOlS4BIM DOCK : Extraction process completed");
                    if (!CollectionUtils.IsNullOrEmptyIList(extractedAppsToInstall))
                    {
                        // The bar is reset to one tick per app for the registration pass.
                        ResetProgressBar(session, extractedAppsToInstall.Count);
                        int i = 1;
                        foreach (var appFolder in extractedAppsToInstall)
                        {
                            StatusMessage(session, string.Format("Installing {0}... {1}//{2}", appFolder.Item1.Name, i, extractedAppsToInstall.Count), InstallMessage.ActionData);
                            // register app // 
                            try
                            {
                                session?.Log(string.Format("TOOlS4BIM DOCK : Analyzing app directory : {0}", appFolder.Item2));
                                if (Directory.Exists(appFolder.Item2))
                                {
                                    session?.Log(string.Format("TOOlS4BIM DOCK : App directory exist: {0}", appFolder.Item2));
                                    // The search is recursive, and an app holding several .addin
                                    // files has each of them registered separately.
                                    string[] addinFilesInAppFolder = Directory.GetFiles(appFolder.Item2, "*.addin", SearchOption.AllDirectories);
                                    if (addinFilesInAppFolder.Any())
                                    {
                                        // This try surrounds the whole add-in loop, so an
                                        // exception on one .addin file skips that app's remaining
                                        // add-ins but not the other apps.
                                        try
                                        {
                                            foreach (string addinFileInAppFolder in addinFilesInAppFolder)
                                            {
                                                // find assembly file
                                                session?.Log(string.Format("TOOlS4BIM DOCK : App Addin file found: {0}", addinFileInAppFolder));
                                                // The Assembly element's value is used next as a
                                                // file search pattern under the .addin file's own
                                                // folder and its subfolders.
                                                var fileAssemblyName = XmlSerializerUtils.RetrieveXmlElementValue(System.Xml.XmlReader.Create(addinFileInAppFolder), "Assembly");
                                                string appOutputFolder = Path.GetDirectoryName(addinFileInAppFolder);
                                                var assemblyFilesInAppFolder = Directory.GetFiles(appOutputFolder, fileAssemblyName, SearchOption.AllDirectories);
                                                if (assemblyFilesInAppFolder != null && assemblyFilesInAppFolder.Length > 0)
                                                {
                                                    // When several files match, only the first is read
                                                    // and registered.
                                                    var assemblyPath = Path.GetFullPath(assemblyFilesInAppFolder[0]);
                                                    session?.Log(string.Format("TOOlS4BIM DOCK : Reading app data: {0}", assemblyPath));
                                                    var appDescription = Utils.PackageReadUtils.ReadAppForDeployment(assemblyPath, session);
                                                    if (appDescription != null)
                                                    {
                                                        // The visibility flags come from the App model, so
                                                        // apps installed here show in the app window and
                                                        // stay out of the Revit ribbon.
                                                        appDescription.IsVisibleInAppWindow = appFolder.Item1.IncludeInFavoriteToolsTab;
                                                        appDescription.IsVisibleInRevitRibbon = appFolder.Item1.IncludeInRibbonMenu;
                                                        session?.Log(string.Format("TOOlS4BIM DOCK : Registering app {0}", appDescription.AppName));
                                                        // The controller's session is assigned before each
                                                        // registration, so its logging goes to the current
                                                        // install.
                                                        appRegisterController.session = session;
                                                        appRegisterController.RegisterApp(appDescription);
                                                    }
                                                    else
                                                    {
                                                        session?.Log(string.Format("TOOlS4BIM DOCK : App could not be read {0}", appFolder.Item1.FinalLocation));
                                                    }
                                                }
                                                else
                                                {
                                                    session?.Log(string.Format("TOOlS4BIM DOCK : Application's \"{0}\" install error.\nAssembly file \"{1}\" was not found.",
                                                        appFolder.Item1.File, fileAssemblyName));
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                                        }
                                    }
                                    else
                                    {
                                        session?.Log(string.Format("ERROR : Extracted app:\n{0},\n'addin' file was not found in:\n{1}", appFolder.Item1.File, appFolder.Item2));
                                    }
                                }
                                else
                                {
                                    session?.Log(string.Format("ERROR : Extracted app:\n{0},\nfiles were not found in:\n{1}", appFolder.Item1.File, appFolder.Item2)); 
                                }
                            }
                            catch (Exception ex)
                            {
                                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
                            }
                            // One tick per app, whatever the outcome, keeps the bar in step with
                            // the count set above.
                            IncrementProgressBar(session, 1);
                            i++;
                        }
                        // Clears the per-app status text once every app has been processed.
                        StatusMessage(session, "", InstallMessage.ActionData);
                    }
                }

            }
            catch (Exception ex)
            {
                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
            }
        }

        public static string GetAppName(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductName");
        }

        public static string GetProductVersion(string fullPathtoMSi)
        {
            return GetPropertyFromMSI(fullPathtoMSi, "ProductVersion");
        }

        /// <summary>
        /// Opens the MSI read-only and runs a parameterized query on its Property table, binding
        /// the property name through a one-field Record. It returns the Value column (field 1 of
        /// the fetched record) or "." when the file can't be opened, the property is absent, or
        /// anything else throws.
        /// </summary>
        public static string GetPropertyFromMSI(string fullPathtoMSi, string propertyName)
        {
            // Callers get "." rather than null on any failure, so string methods on the result
            // never meet a null.
            string result = ".";
            try
            {
                using (Database database = new Database(fullPathtoMSi, DatabaseOpenMode.ReadOnly))
                {
                    string sql = "SELECT Value FROM Property WHERE Property=?";

                    var view = database.OpenView(sql);
                    view.Execute(new Record(propertyName));
                    Record record = view.Fetch();

                    if (record != null)
                    {
                        result = record.GetString(1);
                    }
                }
            }
            catch
            {
                // do nothing, return string default value
            }

            return result;
        }

        /// <summary>
        /// Reads install keys from the installer's file name, looks them up in the app store,
        /// downloads the matches and installs them. The name without its extension is split on '_',
        /// and parts from index 2 up to, but not including, the last one are the keys. For example,
        /// "A_B_k1_k2_v.msi" gives five parts and the keys k1 and k2. Both lookups accept a key's
        /// matches only when every match has an installer URL, and they skip any app whose GUID or
        /// short name is already collected.
        /// </summary>
        public static void InstallAppsFromMsiFileName(Session session, string msiName)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(msiName))
                {
                    string[] nameParts = Path.GetFileNameWithoutExtension(msiName).Split('_');
                    
                    // Logging is wrapped so that a failure to log cannot stop the install.
                    try
                    {
                        session.Log(string.Format("TOOlS4BIM DOCK : Msi file name {0}", msiName));
                        session.Log(string.Format("TOOlS4BIM DOCK : Msi file name parts count {0}", nameParts.Length));
                    }
                    catch { }
                    // More than three parts means at least one key between the two leading parts
                    // and the last part.
                    if (nameParts.Length > 3)
                    {
                        // Stored for the download and install helpers that post status messages
                        // without a session parameter.
                        _session = session;
                        AvailableApps outputApps = new AvailableApps() { RevitVersion = AppInstallConstants.CurrentRevitVersion };
                        for (int i = 2; i < nameParts.Length - 1; i++)
                        {
                            var matchedApps = AppStoreSource.GetAvailableAppsMerged(AppInstallConstants.CurrentRevitVersion, nameParts[i], session);
                            if (matchedApps != null && !CollectionUtils.IsNullOrEmptyIList(matchedApps.Apps))
                            {
                                // One match without an installer URL discards every match for that
                                // key.
                                if (matchedApps.Apps.All(x => !string.IsNullOrWhiteSpace(x.InstallerUrl)))
                                {
                                    session.Log(string.Format("TOOlS4BIM DOCK : Install key :{0} found", nameParts[i]));
                                    foreach (var appDescription in matchedApps.Apps)
                                    {
                                        // Two apps count as the same when either the GUID or the
                                        // short name matches, so the first one seen wins.
                                        if (!outputApps.Apps.Any(x => x.AppGUID == appDescription.AppGUID || x.AppShortName == appDescription.AppShortName))
                                        {
                                            outputApps.Apps.Add(appDescription);
                                        }
                                    }
                                }
                                
                            }
                        }
                        
                        // When no single key matched, the keys are joined with spaces and looked
                        // up as one name. For "A_B_k1_k2_v" that is "k1 k2", which matches app
                        // names that themselves contained the separators.
                        if (CollectionUtils.IsNullOrEmptyIList(outputApps.Apps))
                        {
                            try
                            {
                                session.Log(string.Format("TOOlS4BIM DOCK : Trying to join name parts"));
                            }catch { }
                            List<string> unionNameParts = new List<string>();
                            for (int i = 2; i < nameParts.Length - 1; i++)
                            {
                                unionNameParts.Add(nameParts[i]); 
                            }
                            string namesJoin = string.Join(" ", unionNameParts);
                            var matchedApps = AppStoreSource.GetAvailableAppsMerged(AppInstallConstants.CurrentRevitVersion, namesJoin, session);
                            if (matchedApps != null && !CollectionUtils.IsNullOrEmptyIList(matchedApps.Apps))
                            {
                                if (matchedApps.Apps.All(x => !string.IsNullOrWhiteSpace(x.InstallerUrl)))
                                {
                                    session.Log(string.Format("TOOlS4BIM DOCK : Install key by join:{0} found", namesJoin));
                                    foreach (var appDescription in matchedApps.Apps)
                                    {
                                        if (!outputApps.Apps.Any(x => x.AppGUID == appDescription.AppGUID || x.AppShortName == appDescription.AppShortName))
                                        {
                                            outputApps.Apps.Add(appDescription);
                                        }
                                    }
                                }

                            }
                        }

                        // Nothing is downloaded unless at least one app was collected and every
                        // collected app has an installer URL.
                        if (!CollectionUtils.IsNullOrEmptyIList(outputApps.Apps))
                        {
                            if (outputApps.Apps.All(x => !string.IsNullOrWhiteSpace(x.InstallerUrl)))
                            {

                                session.Log(string.Format("TOOlS4BIM DOCK : Apps download start"));
                                DownloadAndInstallApps(outputApps.Apps, session);
                            }
                            else
                            {
                                session.Log(string.Format("TOOlS4BIM DOCK : No apps were found"));
                            }
                        }
                        else
                        {
                            session.Log(string.Format("TOOlS4BIM DOCK : No apps were found"));
                        }
                    }
                    else
                    {
                        session.Log(string.Format("TOOlS4BIM DOCK : No key found in installer name"));
                    }
                }
            }
            catch (Exception ex)
            {
                session?.Log(string.Format("ERROR : Installing additional apps error message:\n{0}.\nStack trace:\n{1}", ex.Message, ex.StackTrace));
            }
        }

        /// <summary>
        /// Downloads the apps, keeps those whose installer file is actually on disk, and installs
        /// them through InstallApps with the favorite-tab-only visibility. Status messages and the
        /// install itself go through the shared _session, not the session parameter, so _session
        /// must already be set.
        /// </summary>
        public static void DownloadAndInstallApps(List<Selnotia.Dock.Api.Model.Apps.AppDescription> apps, Session session)
        {
            var downloadedApps = DownloadApps(session, apps);
            List<Models.App> appsMsiFiles = new List<Models.App>();
            foreach (var availableApp in downloadedApps)
            {
                // A download that failed or was skipped leaves no file, so that app is dropped
                // here without further notice.
                if (File.Exists(availableApp.InstallTempFilePath))
                {
                    Models.App app = new Models.App();
                    app.FinalLocation = availableApp.InstallTempFilePath;
                    app.File = Path.GetFileName(availableApp.InstallTempFilePath);
                    app.IncludeInFavoriteToolsTab = true;
                    app.IncludeInRibbonMenu = false;
                    app.Name = availableApp.AppName;
                    app.Url = availableApp.InstallerUrl;
                    appsMsiFiles.Add(app);
                }
            }
            if (!CollectionUtils.IsNullOrEmptyIList(appsMsiFiles))
            {
                session.Log(string.Format("TOOlS4BIM DOCK : Apps installation begins"));
                StatusMessage(_session, string.Format("Installing..."), InstallMessage.ActionData);
                InstallApps(SettingsModel.InstallAppsInProgramData, appsMsiFiles, new RegisterAppToRegistryController(), _session);
            }
        }

        /// <summary>
        /// Downloads each app with an installer URL into a new temporary folder, one after another.
        /// Each download has its own try, so a failure drops only that app. The result holds only
        /// apps whose file exists after the download. When nothing was downloaded, or the folder
        /// can't be made, the result is an empty list, never null.
        /// </summary>
        public static List<Selnotia.Dock.Api.Model.Apps.AppDescription> DownloadApps(Session session, List<Dock.Api.Model.Apps.AppDescription> apps)
        {
            if (!CollectionUtils.IsNullOrEmptyIList(apps))
            {
                // Entries that are null or have no URL are removed from the caller's own list, not
                // from a copy.
                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));
            }
            if (!CollectionUtils.IsNullOrEmptyIList(apps))
            {
                string tempFolder = InputOutputUtils.GetTemporaryPath();
               
                try
                {
                    Directory.CreateDirectory(tempFolder);
                    // The folder is checked after creation because the outer catch would otherwise
                    // be the only sign that creation failed.
                    if (Directory.Exists(tempFolder))
                    {
                        List<Dock.Api.Model.Apps.AppDescription> downloadedApps = new List<Dock.Api.Model.Apps.AppDescription>();
                        foreach (var app in apps)
                        {
                            try
                            {
                                session.Log("TOOlS4BIM DOCK : Downloading app " + app.AppName);
                                var downloadedApp = DownloadAppSync(app, tempFolder);
                                if (!string.IsNullOrWhiteSpace(downloadedApp.InstallTempFilePath)
                                             && InputOutputUtils.FileExists(downloadedApp.InstallTempFilePath))
                                {
                                    StatusMessage(_session, app.AppName + " downloaded successfully", InstallMessage.ActionData);
                                    session.Log("TOOlS4BIM DOCK : App downloaded successfully " + app.AppName);
                                    downloadedApps.Add(downloadedApp);
                                }
                            }
                            catch { }
                        }
                        if (!CollectionUtils.IsNullOrEmptyIList(downloadedApps))
                        {
                            return downloadedApps;
                        }
                    }
                }
                catch { }
            }
            return new List<Dock.Api.Model.Apps.AppDescription>();
        }
        /// <summary>
        /// Status prefix, "Downloading &lt;name&gt;", set for each download and reused by the
        /// progress handler in its percentage messages.
        /// </summary>
        private static string _downloadedApp="";
        /// <summary>
        /// Highest percentage reported so far for the current download; it is reset to 0 at the
        /// start of each download.
        /// </summary>
        private static int _progress = 0;
        /// <summary>
        /// Downloads one installer into tempFolder, naming the file after the last segment of the
        /// URL. It blocks until the WebClient's completion event fires, so callers get the
        /// downloads in sequence. InstallTempFilePath is set before the download starts, so a
        /// failed download still carries a path, and callers must check that the file exists.
        /// </summary>
        public static Selnotia.Dock.Api.Model.Apps.AppDescription DownloadAppSync(Selnotia.Dock.Api.Model.Apps.AppDescription app, string tempFolder)
        {
            // The bar is reset to 100 ticks for each download, and the progress handler adds one
            // tick per rise in percentage.
            ResetProgressBar(_session, 100);
            _progress = 0;

            _downloadedApp = "";

            string appInstallerDownloadUrl = app.InstallerUrl;
            string fileName = Path.GetFileName(appInstallerDownloadUrl);
            string appInstallerTempLocation = Path.Combine(tempFolder, fileName);
            if (InputOutputUtils.FileExists(appInstallerTempLocation))
            {
                InputOutputUtils.DeleteFile(appInstallerTempLocation);
            }
            // This runs after the delete attempt. If the old file could not be removed, the else
            // branch reuses it instead of downloading again.
            if (!InputOutputUtils.FileExists(appInstallerTempLocation))
            {
                using (WebClient wc = new WebClient())
                {
                    try
                    {
                        // GetProxy returns the destination URI itself when the address bypasses
                        // the system proxy. So an explicit proxy with the default network
                        // credentials is set only when the system names a different proxy host.
                        // Any error here is ignored, and the download goes ahead with the
                        // WebClient's default proxy.
                        if (AppStoreSource.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(appInstallerDownloadUrl)), new Uri(appInstallerDownloadUrl)))
                        {


                            var systemUrl = WebRequest.DefaultWebProxy.GetProxy(new Uri(appInstallerDownloadUrl));

                            var proxy = new WebProxy(systemUrl, false);
                            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = proxy;
                        }
                    }
                    catch { }
                    _downloadedApp = "Downloading " + app.AppName;
                    StatusMessage(_session, _downloadedApp, InstallMessage.ActionData);
                    wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(HandleDownloadProgress);
                    wc.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(HandleDownloadComplete);
                    // The same object serves as the lock and as the download's UserState, so the
                    // completion handler pulses exactly the monitor this thread waits on.
                    var syncObject = new Object();
                    app.InstallTempFilePath = appInstallerTempLocation;
                    // The lock is taken before the download starts. A completion that fires at
                    // once must wait for the lock, which Monitor.Wait releases, so the pulse can't
                    // arrive before the wait and be lost.
                    lock (syncObject)
                    {
                        wc.DownloadFileAsync(new System.Uri(appInstallerDownloadUrl), appInstallerTempLocation, syncObject);
                        System.Threading.Monitor.Wait(syncObject);
                    }
                }
            }
            else
            {
                app.InstallTempFilePath = appInstallerTempLocation;
            }
            return app;
        }

        /// <summary>
        /// Wakes the thread blocked in DownloadAppSync. The event is raised on success, error and
        /// cancellation alike, so the wait always ends. The outcome in args is not inspected;
        /// callers test whether the file exists.
        /// </summary>
        public static void HandleDownloadComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs args)
        {
            lock (args.UserState)
            {
                System.Threading.Monitor.Pulse(args.UserState);
            }
        }

        /// <summary>
        /// Reports only when the percentage rises, adding one tick each time. With events at 0, 0,
        /// 3, 3 and 7, only 3 and 7 are reported, giving two ticks, so the bar counts rises, not
        /// percentage points. Exceptions are swallowed so a UI message failure can't disturb the
        /// download.
        /// </summary>
        public static void HandleDownloadProgress(object sender, DownloadProgressChangedEventArgs args)
        {
            try
            {
                // Equivalent to testing that the new percentage is greater than the last one
                // reported.
                if (_progress - args.ProgressPercentage < 0)
                {
                    _progress = args.ProgressPercentage;
                    StatusMessage(_session, string.Format("{0}... {1}%", _downloadedApp, args.ProgressPercentage), InstallMessage.ActionData);
                    IncrementProgressBar(_session, 1);
                }
            }
            catch { }
        }

        /// <summary>
        /// Blocking variant that uses DownloadFile instead of the event-and-monitor pair. The file
        /// is written to tempFolder plus fileName with no separator added, but InstallTempFilePath
        /// is set only when the file exists at the combined path, so tempFolder must end with a
        /// separator.
        /// </summary>
        public static Selnotia.Dock.Api.Model.Apps.AppDescription DownloadAppSync1(Selnotia.Dock.Api.Model.Apps.AppDescription app, string tempFolder)
        {
            using (WebClient wc = new WebClient())
            {
                string appInstallerDownloadUrl = app.InstallerUrl;
                string fileName = Path.GetFileName(appInstallerDownloadUrl);
                string appInstallerTempLocation = Path.Combine(tempFolder,fileName);
                if (InputOutputUtils.FileExists(appInstallerTempLocation))
                {
                    InputOutputUtils.DeleteFile(appInstallerTempLocation);
                }
                if (!InputOutputUtils.FileExists(appInstallerTempLocation))
                {
                    try
                    {
                        if (AppStoreSource.UseDefaultProxy && !object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(appInstallerDownloadUrl)), new Uri(appInstallerDownloadUrl)))
                        {


                            var systemUrl = WebRequest.DefaultWebProxy.GetProxy(new Uri(appInstallerDownloadUrl));

                            var proxy = new WebProxy(systemUrl, false);
                            proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            wc.Proxy = proxy;
                        }
                    }
                    catch { }
                    StatusMessage(_session, "Downloading " + app.AppName, InstallMessage.ActionData);
                    wc.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChangedTask);
                    wc.DownloadFile(new System.Uri(appInstallerDownloadUrl),
                            tempFolder +  fileName);


                    if (InputOutputUtils.FileExists(appInstallerTempLocation))
                    {
                        app.InstallTempFilePath = appInstallerTempLocation;
                    }
                }
                else
                {
                    app.InstallTempFilePath = appInstallerTempLocation;
                }
                
            }
            return app;
        }

        /// <summary>
        /// Attached in DownloadAppSync1; its body is empty, so that variant reports no progress.
        /// </summary>
        public static void wc_DownloadProgressChangedTask(object sender, DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sends a three-field record through the session, and as ActionData the fields fill the
        /// current action's display template. The status text is in field 2; the other two fields
        /// are fixed labels. A null session throws here, which is why the download paths depend on
        /// _session being set.
        /// </summary>
        public static void StatusMessage(Session session, string status, InstallMessage installMessageEnum = InstallMessage.ActionData)
        {
            Record record = new Record(3);
            record[1] = "App download status";
            record[2] = status ;
            record[3] = "Incrementing";
            session.Message(installMessageEnum, record);
        }

        /// <summary>
        /// A Progress message whose field 1 is 0 resets the bar. Field 2 sets the total tick count,
        /// and field 3 set to 0 makes the bar move forward.
        /// </summary>
        public static void ResetProgressBar(Session session, int totalStatements)
        {
            Record record = new Record(3);
            record[1] = 0;
            record[2] = totalStatements;
            record[3] = 0;
            session.Message(InstallMessage.Progress, record);
        }

        /// <summary>
        /// A Progress message whose field 1 is 2 moves the bar forward by the tick count in field
        /// 2. Every caller passes 1, so the value is a tick count, not a percentage.
        /// </summary>
        public static void IncrementProgressBar(Session session, int progressPercentage)
        {
            Record record = new Record(3);
            record[1] = 2;
            record[2] = progressPercentage;
            record[3] = 0;
            session.Message(InstallMessage.Progress, record);
        }
      

    }
}
