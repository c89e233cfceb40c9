/*
 * Downloads app installers from each AppDescription's InstallerUrl into the temporary folder, by
 * several routes: single downloads reported through AppDownloaded, a serial batch driven by modal
 * progress bars and a concurrent task batch both reported through AppsDownloaded, and a blocking
 * batch for updates reported through AppsDownloadedForUpdate. Every route first points the
 * WebClient at the system default proxy, with default network credentials, when
 * Start.UseDefaultProxy is set and the URL is not bypassed. Batch methods remove null apps and
 * apps with blank URLs from the caller's list in place. They count an app as downloaded only when
 * its InstallTempFilePath names an existing file. Progress handlers write percentages either into
 * the modal content model or onto the matching AppDescription, and _appsForDownload serves as the
 * shared lookup list for task-based downloads.
 */
using Ac.Gui.Forms;
using Selnotia.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Selnotia.Dock.Api.Model.Apps;
using Ac.Mui;

namespace Dalsara.plus4revitDock18.Controllers.AppStore {

    public class AppDownloader {

        /// <summary>
        /// Raised with the app and an installer path rebuilt from the temporary folder and the
        /// URL's file name, after a single download started by DownloadAppWitModalProgress or
        /// DownloadApp finishes without error.
        /// </summary>
        public event Action<AppDescription, string> AppDownloaded;

        /// <summary>
        /// Raised once per batch with only the apps whose installer file exists; when that list is
        /// empty it is not raised and a message is shown instead.
        /// </summary>
        public event Action<List<AppDescription>> AppsDownloaded;

        /// <summary>
        /// Raised by DownloadAppsForUpdate with the apps that downloaded; when none did, nothing is
        /// raised and no message is shown.
        /// </summary>
        public event Action<List<AppDescription>> AppsDownloadedForUpdate;

        /// <summary>
        /// Starts a non-blocking download and returns at once; the result arrives in
        /// wc_DownloadProgressModalCompleated, which recovers the app from the user-state argument.
        /// An exception while setting up the download clears AppIsBeingInstalled and shows its
        /// message.
        /// </summary>
        public void DownloadAppWitModalProgress(AppDescription app) {
            // Read once here; the completion handler calls GetTemporaryPath again to rebuild the
            // installer path rather than receiving it.
            var tempFolder = InputOutputUtils.GetTemporaryPath();
            try {
                using (WebClient client = new WebClient()) {
                    var url = app.InstallerUrl;
                    #region proxy
                    try {
                        // GetProxy returns the destination itself when the default proxy is
                        // bypassed for it, so a proxy is set only when a different address comes
                        // back. Any failure in this block is swallowed and the client's proxy is
                        // left unchanged.
                        if (Start.UseDefaultProxy && !Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), new Uri(url))) {//check if a proxy needed
                            var proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                            // Passing false means local addresses are not bypassed by this proxy.
                            var webProxy = new WebProxy(proxyAddress, false);
                            webProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            client.Proxy = webProxy;
                        }
                    }
                    catch {
                    }
                    #endregion proxy
                    Directory.CreateDirectory(tempFolder);
                    var fileName = Path.GetFileName(url);
                    if (InputOutputUtils.FileExists(fileName)) {
                        InputOutputUtils.DeleteFile(fileName);
                    }
                    // Cleared again by the completion handler on success and by the catch below
                    // when setup fails.
                    app.AppIsBeingInstalled = true;
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadProgressModalCompleated);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressModalChanged);

                    Utils.ModalContentMessageBoxUtils.ShowProgressWaiting();
                    // The app is passed as user state so the completion handler can tell which app
                    // finished without any shared field.
                    client.DownloadFileAsync(new Uri(url), tempFolder + fileName, app);
                    Utils.ModalContentMessageBoxUtils.ShowDowloadProgressBar();
                }
            }
            catch (Exception ex) {
                app.AppIsBeingInstalled = false;
                Utils.ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Writes the percentage into the model shown by the modal presenter; if that content is
        /// missing or is not a ModalContentModel, the access throws and the update is silently
        /// dropped.
        /// </summary>
        private void wc_DownloadProgressModalChanged(object sender, DownloadProgressChangedEventArgs e) {
            try {
                ((Models.ModalContentModel)Utils.ModalContentMessageBoxUtils.modalContentPresenter.Content).InstalProgress = e.ProgressPercentage;
            }
            catch {
            }
        }

        private void wc_DownloadProgressModalCompleated(object sender, AsyncCompletedEventArgs e) {
            try {
                // The null-conditional chain covers missing args and a missing error; on error the
                // message is shown and the method returns before AppIsBeingInstalled is reset and
                // before the window is closed.
                if (!string.IsNullOrWhiteSpace(e?.Error?.Message)) {
                    Utils.ModalContentMessageBoxUtils.ShowMessage(e.Error.Message);
                    return;
                }
                var app = e.UserState as AppDescription;
                app.AppIsBeingInstalled = false;
                // The path is rebuilt from the temporary folder and the URL's last segment; for
                // example an InstallerUrl ending in /tools/setup.msi yields the temporary folder
                // combined with setup.msi.
                var tempFolder = InputOutputUtils.GetTemporaryPath();
                var url = app.InstallerUrl;
                var fileName = Path.GetFileName(url);
                var pathToInstaller = Path.Combine(tempFolder, fileName);
                // The modal window is closed before AppDownloaded subscribers run.
                Utils.ModalContentMessageBoxUtils.CloseWindow();
                AppDownloaded?.Invoke(app, pathToInstaller);
            }
            catch(Exception ex) {
                // Any failure in this handler, including a null app when UserState is not an
                // AppDescription, is reported as an unexpected error.
                Utils.ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        #region download many apps done serially each after each witjh modal content presenter, each release modal content presenter

        /// <summary>
        /// Downloads the apps one after another, awaiting the modal progress bar for each app with
        /// its 1-based position and the total; for three apps it asks for 1 of 3, 2 of 3, then 3 of
        /// 3. As async void it cannot be awaited, so results come only through AppsDownloaded or a
        /// message. A null or empty list does nothing and shows nothing.
        /// </summary>
        public async void DownloadAppsWithModalConternPresenter(List<AppDescription> apps) {
            // Resets the shared lookup list; this method never fills it.
            _appsForDownload = new List<AppDescription>();
            if (!CollectionUtils.IsNullOrEmptyIList(apps)) {
                //remove those without urls
                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));
                //check urls again if there are still some left
                if (!CollectionUtils.IsNullOrEmptyIList(apps)) {
                    //create temp location
                    string tempFolder = InputOutputUtils.GetTemporaryPath();
                    try {
                        // CreateDirectory does nothing when the folder already exists; the Exists
                        // check then confirms the folder is there.
                        Directory.CreateDirectory(tempFolder);
                        if (Directory.Exists(tempFolder)) {
                            List<AppDescription> downloadedSuccesfully = new List<AppDescription>();
                            int index = 0;
                            foreach (var app in apps) {
                                index++;
                                // A failure for one app is swallowed so the remaining apps still
                                // download.
                                try {
                                    var appDownloaded = await Utils.ModalContentMessageBoxUtils.ShowDowloadAppProgressBar(app, index, apps.Count);
                                    // Success means a returned app whose temporary path is set and
                                    // names an existing file.
                                    if (appDownloaded != null && !string.IsNullOrWhiteSpace(appDownloaded.InstallTempFilePath) && InputOutputUtils.FileExists(appDownloaded.InstallTempFilePath)) {
                                        downloadedSuccesfully.Add(appDownloaded);
                                    }
                                }
                                catch {
                                }
                            }
                            // The waiting indicator is shown before subscribers run or the failure
                            // message appears.
                            Utils.ModalContentMessageBoxUtils.ShowProgressWaiting();
                            if (!CollectionUtils.IsNullOrEmptyIList(downloadedSuccesfully)) {
                                AppsDownloaded?.Invoke(downloadedSuccesfully);
                            }
                            else {
                                Utils.ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageAppsWereNotDownloaded", "Applications were not downloaded"));
                            }
                        }
                        else {
                            Utils.ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads"));
                        }
                    }
                    catch (Exception ex) {
                        // Any exception in the block above, including one thrown by an
                        // AppsDownloaded subscriber, is reported with the temporary-folder
                        // message.
                        string message = String.Format(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") + "\n" + Localization.GetString("labelErrorMessage", "Error message:") + "\n{0}", ex.Message);
                        Utils.ModalContentMessageBoxUtils.ShowMessage(message);
                    }
                }
                else {
                    // Reached when every app was null or had a blank URL.
                    Utils.ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"));
                }
            }
        }

        #endregion download many apps done serially each after each witjh modal content presenter, each release modal content presenter

        #region download many apps done serially each after each with modal content presenter, each release modal content presenter static context

        /// <summary>
        /// Downloads one installer, awaits its completion and returns the same app object, setting
        /// InstallTempFilePath only when the file exists afterwards. Every exception, from a bad
        /// URL to a network error, is swallowed, so callers detect failure by checking the path and
        /// the file, like the check in DownloadAppsWithModalConternPresenter.
        /// </summary>
        public static async Task<AppDescription> DownloadAppWitModalProgressStatic(AppDescription app) {
            var tempFolder = InputOutputUtils.GetTemporaryPath();
            try {
                using (WebClient client = new WebClient()) {
                    var url = app.InstallerUrl;
                    #region proxy
                    try {
                        if (Start.UseDefaultProxy && !Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), new Uri(url))) {//check if a proxy needed
                            var proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                            var webProxy = new WebProxy(proxyAddress, false);
                            webProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            client.Proxy = webProxy;
                        }
                    }
                    catch {
                    }
                    #endregion proxy
                    Directory.CreateDirectory(tempFolder);
                    var fileName = Path.GetFileName(url);
                    // Here the full path is used both to delete a stale file and as the
                    // destination, so an earlier download with the same file name is replaced.
                    var fullPathToInstaller = Path.Combine(tempFolder, fileName);
                    if (InputOutputUtils.FileExists(fullPathToInstaller)) {
                        InputOutputUtils.DeleteFile(fullPathToInstaller);
                    }

                    #region no modal version

                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressModalChangedStatic);
                    // Awaited inside the using block, so the client stays alive until the file is
                    // written and the existence check below sees the finished download.
                    await client.DownloadFileTaskAsync(new Uri(url), fullPathToInstaller);

                    #endregion no modal version

                    if (InputOutputUtils.FileExists(fullPathToInstaller)) {
                        app.InstallTempFilePath = fullPathToInstaller;
                    }
                }
            }
            catch {
            }
            return app;
        }

        /// <summary>
        /// Static counterpart of the modal progress handler, so the static download can report into
        /// the same modal model without an instance.
        /// </summary>
        public static void wc_DownloadProgressModalChangedStatic(object sender, DownloadProgressChangedEventArgs e) {
            try {
                ((Models.ModalContentModel)Utils.ModalContentMessageBoxUtils.modalContentPresenter.Content).InstalProgress = e.ProgressPercentage;
            }
            catch {
            }
        }

        #endregion download many apps, done serially each after each, with modal content presenter, each release modal content presenter static context

        #region download app or apps with tasks

        /// <summary>
        /// Same event-based flow as DownloadAppWitModalProgress but with no modal window; progress
        /// is written onto the app itself and completion is handled by
        /// wc_DownloadProgressCompleated.
        /// </summary>
        public void DownloadApp(AppDescription app) {
            var tempFolder = InputOutputUtils.GetTemporaryPath();
            try {
                using (WebClient client = new WebClient()) {
                    var url = app.InstallerUrl;
                    #region proxy
                    try {
                        if (Start.UseDefaultProxy && !Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), new Uri(url))) {//check if a proxy needed
                            var proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                            var webProxy = new WebProxy(proxyAddress, false);
                            webProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                            client.Proxy = webProxy;
                        }
                    }
                    catch {
                    }
                    #endregion proxy
                    Directory.CreateDirectory(tempFolder);
                    var fileName = Path.GetFileName(url);
                    if (InputOutputUtils.FileExists(fileName)) {
                        InputOutputUtils.DeleteFile(fileName);
                    }
                    app.AppIsBeingInstalled = true;
                    client.DownloadFileCompleted += new AsyncCompletedEventHandler(wc_DownloadProgressCompleated);
                    client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);

                    // Passing the app as user state lets both handlers find which app each
                    // callback belongs to.
                    client.DownloadFileAsync(new Uri(url), tempFolder + fileName, app);
                }
            }
            catch (Exception ex) {
                app.AppIsBeingInstalled = false;
                Utils.ModalContentMessageBoxUtils.ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Apps of the current concurrent batch, searched by URL in wc_DownloadProgressChangedTask
        /// to route progress; each batch method replaces it, and only DownloadApps fills it.
        /// </summary>
        List<AppDescription> _appsForDownload = new List<AppDescription>();

        /// <summary>
        /// Downloads every app concurrently and waits for all of them before reporting. As async
        /// void it cannot be awaited by callers. A null or empty list does nothing.
        /// </summary>
        public async void DownloadApps(List<AppDescription> apps) {
            _appsForDownload = new List<AppDescription>();
            if (!CollectionUtils.IsNullOrEmptyIList(apps)) {
                //remove those without urls
                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));
                //check urls again if there are still some left
                if (!CollectionUtils.IsNullOrEmptyIList(apps)) {
                    //create temp location
                    string tempFolder = InputOutputUtils.GetTemporaryPath();
                    try {
                        Directory.CreateDirectory(tempFolder);
                        if (Directory.Exists(tempFolder)) {
                            // Published before any task starts so that progress callbacks can
                            // already find the apps.
                            _appsForDownload = apps;
                            // Each continuation turns a faulted or cancelled download back into
                            // the original app, so Task.WhenAll does not throw for a single
                            // failure and every app comes back; the lambda parameter named url is
                            // the AppDescription.
                            var downloadTasks = apps.Select(url => DownloadAppTask(url, tempFolder).ContinueWith(task => task.Status == TaskStatus.RanToCompletion ? task.Result : url));
                            // Select is lazy; ToList creates and starts all downloads at once, in
                            // list order.
                            var myTasks = downloadTasks.ToList();
                            // Results keep input order; for three apps where the second fails,
                            // results hold all three, and the filter below drops the second unless
                            // its InstallTempFilePath already named an existing file.
                            var results = await Task.WhenAll(myTasks);
                            if (!CollectionUtils.IsNullOrEmptyIList(results)) {
                                var succesfullDownloaded = new List<AppDescription>();
                                foreach (var app in results) {
                                    if (!string.IsNullOrWhiteSpace(app.InstallTempFilePath) && InputOutputUtils.FileExists(app.InstallTempFilePath)) {
                                        succesfullDownloaded.Add(app);
                                    }
                                }
                                if (!CollectionUtils.IsNullOrEmptyIList(succesfullDownloaded)) {
                                    if (AppsDownloaded != null) {
                                        AppsDownloaded(succesfullDownloaded);
                                    }
                                }
                                else {
                                    Utils.ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageAppsWereNotDownloaded", "Applications were not downloaded"));
                                }
                            }
                        }
                        else {
                            Utils.ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads"));
                        }
                    }
                    catch (Exception ex) {
                        string message = String.Format(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") + "\n" + Localization.GetString("labelErrorMessage", "Error message:") + "\n{0}", ex.Message);
                        Utils.ModalContentMessageBoxUtils.ShowMessage(message);
                    }
                }
                else {
                    Utils.ModalContentMessageBoxUtils.ShowMessage(Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"));
                }
            }
        }

        /// <summary>
        /// Downloads one installer into the given folder, which the caller must already have
        /// created. Download exceptions propagate, and DownloadApps absorbs them through its
        /// continuation. Returns the same app, with InstallTempFilePath set when the file exists.
        /// </summary>
        public async Task<AppDescription> DownloadAppTask(AppDescription app, string tempFolder) {
            using (WebClient client = new WebClient()) {
                var url = app.InstallerUrl;
                #region proxy
                try {
                    if (Start.UseDefaultProxy && !Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), new Uri(url))) {//check if a proxy needed
                        var proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                        var webProxy = new WebProxy(proxyAddress, false);
                        webProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        client.Proxy = webProxy;
                    }
                }
                catch {
                }
                #endregion proxy
                var fileName = Path.GetFileName(url);
                var fullPathToInstaller = Path.Combine(tempFolder, fileName);
                if (InputOutputUtils.FileExists(fullPathToInstaller)) {
                    InputOutputUtils.DeleteFile(fullPathToInstaller);
                }

                // This handler receives no app reference, so progress is routed by URL through
                // _appsForDownload.
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChangedTask);

                await client.DownloadFileTaskAsync(new Uri(url), fullPathToInstaller);

                if (InputOutputUtils.FileExists(fullPathToInstaller)) {
                    app.InstallTempFilePath = fullPathToInstaller;
                }
            }

            return app;
        }

        /// <summary>
        /// UserState is the app that DownloadApp passed to DownloadFileAsync; any other state makes
        /// the cast null, and the resulting exception is swallowed.
        /// </summary>
        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
            try {
                (e.UserState as AppDescription).InstalProgress = e.ProgressPercentage;
            }
            catch {
            }
        }

        /// <summary>
        /// Expects the user state to be a TaskCompletionSource whose task's AsyncState text equals
        /// an app's InstallerUrl. The match is an exact, case-sensitive string comparison, and the
        /// first app wins if two share a URL; anything else leaves progress unchanged.
        /// </summary>
        private void wc_DownloadProgressChangedTask(object sender, DownloadProgressChangedEventArgs e) {
            try {
                var task = e.UserState as TaskCompletionSource<Object>;
                if (task != null && task.Task != null && task.Task.AsyncState != null) {
                    var item = _appsForDownload.Find(x => x.InstallerUrl == task.Task.AsyncState.ToString());
                    if (item != null) {
                        item.InstalProgress = e.ProgressPercentage;
                    }
                }
            }
            catch {
            }
        }

        /// <summary>
        /// Clears the installing flag first, so it is reset on success, error and cancellation
        /// alike; a cancelled download returns silently, an error shows its message, and only
        /// success raises AppDownloaded.
        /// </summary>
        private void wc_DownloadProgressCompleated(object sender, AsyncCompletedEventArgs e) {
            try {
                var app = e.UserState as AppDescription;
                app.AppIsBeingInstalled = false;
                if (e.Error != null || e.Cancelled) {
                    if (e.Error != null) {
                        Utils.ModalContentMessageBoxUtils.ShowMessage(e.Error.Message);
                    }
                    return;
                }
                var tempFolder = InputOutputUtils.GetTemporaryPath();
                var url = app.InstallerUrl;
                var fileName = Path.GetFileName(url);
                var pathToInstaller = Path.Combine(tempFolder, fileName);
                AppDownloaded?.Invoke(app, pathToInstaller);
            }
            catch (Exception ex) {
                Utils.ModalContentMessageBoxUtils.ShowMessage(string.Format(Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }

        #endregion download app or apps with tasks

        #region for update

        /// <summary>
        /// Blocking batch download for updates: it runs on the calling thread and downloads apps
        /// one at a time through DownloadAppSync, updating the Progress status and comment only
        /// while Progress is shown. Errors are shown in Windows Forms message boxes after Progress
        /// is hidden. A null or empty list does nothing.
        /// </summary>
        public void DownloadAppsForUpdate(List<AppDescription> apps) {
            _appsForDownload = new List<AppDescription>();
            if (!CollectionUtils.IsNullOrEmptyIList(apps)) {
                //remove those without urls
                apps.RemoveAll(x => x == null || string.IsNullOrWhiteSpace(x.InstallerUrl));
                //check urls again if there are still some left
                if (!CollectionUtils.IsNullOrEmptyIList(apps)) {
                    //create temp location
                    string tempFolder = InputOutputUtils.GetTemporaryPath();
                    try {
                        Directory.CreateDirectory(tempFolder);
                        if (Directory.Exists(tempFolder)) {
                            if (Progress.IsShown) {
                                Progress.SetStatus(Localization.GetString("labelDownloadingAppsForUpdate", "Downloading apps for update..."));
                            }

                            var succesfullDownloaded = new List<AppDescription>();
                            // Each app's failure is swallowed so the next app still downloads.
                            foreach (var app in apps) {
                                try {
                                    if (Progress.IsShown) {
                                        Progress.SetComment(string.Format(Localization.GetString("labelDownloadingApp", "Downloading {0} for update"), app.AppName));
                                    }
                                    var downloadedApp = DownloadAppSync(app, tempFolder);
                                    if (!string.IsNullOrWhiteSpace(downloadedApp.InstallTempFilePath) && InputOutputUtils.FileExists(downloadedApp.InstallTempFilePath)) {
                                        succesfullDownloaded.Add(downloadedApp);
                                    }
                                }
                                catch {
                                }
                            }
                            if (Progress.IsShown) {
                                // Clears the per-app comment once the loop ends.
                                Progress.SetComment("");
                            }
                            // When nothing downloaded, no event is raised, no message is shown,
                            // and Progress is left as it is.
                            if (!CollectionUtils.IsNullOrEmptyIList(succesfullDownloaded)) {
                                if (Progress.IsShown) {
                                    Progress.SetStatus(Localization.GetString("labelDownloadedAppsForUpdate", "Apps for update downloaded"));
                                }
                                if (AppsDownloadedForUpdate != null) {
                                    AppsDownloadedForUpdate(succesfullDownloaded);
                                }
                            }
                        }
                        else {
                            if (Progress.IsShown) {
                                Progress.Hide();
                            }
                            System.Windows.Forms.MessageBox.Show(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads"), Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex) {
                        string message = String.Format(Localization.GetString("messageCouldNotCreateTemporaryFolder", "Could not create temporary folder for downloads") + "\n" + Localization.GetString("labelErrorMessage", "Error message:") + "\n{0}", ex.Message);
                        if (Progress.IsShown) {
                            Progress.Hide();
                        }
                        System.Windows.Forms.MessageBox.Show(message, Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                else {
                    if (Progress.IsShown) {
                        Progress.Hide();
                    }
                    System.Windows.Forms.MessageBox.Show(Localization.GetString("messageNoValidUrlForApps", "No valid url for apps was found"), Localization.GetString("labelTOOLS4BIMDock"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Synchronous download into a folder that must already exist; it blocks until the file is
        /// written. Download exceptions propagate to the caller, and DownloadAppsForUpdate catches
        /// them per app. Returns the same app, with InstallTempFilePath set only when the file
        /// exists.
        /// </summary>
        public AppDescription DownloadAppSync(AppDescription app, string tempFolder) {
            using (WebClient client = new WebClient()) {
                var url = app.InstallerUrl;
                #region proxy
                try {
                    if (Start.UseDefaultProxy && !Object.Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(url)), new Uri(url))) {//check if a proxy needed
                        var proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(url));
                        var webProxy = new WebProxy(proxyAddress, false);
                        webProxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        client.Proxy = webProxy;
                    }
                }
                catch {
                }
                #endregion proxy
                var fileName = Path.GetFileName(url);
                var fullPathToInstaller = Path.Combine(tempFolder, fileName);
                if (InputOutputUtils.FileExists(fullPathToInstaller)) {
                    InputOutputUtils.DeleteFile(fullPathToInstaller);
                }

                // Uses the same URL-based progress handler as the task path, so progress reaches
                // an app only if that app is in _appsForDownload.
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(wc_DownloadProgressChangedTask);

                client.DownloadFile(new Uri(url), fullPathToInstaller);

                if (InputOutputUtils.FileExists(fullPathToInstaller)) {
                    app.InstallTempFilePath = fullPathToInstaller;
                }
            }

            return app;
        }

        #endregion for update
    }
}
