/*
 * Decides whether a newer release exists by comparing the running assembly's version with a
 * supplied latest release, and raises a change notification when it does. On request it downloads
 * that release's installer asynchronously with a WebClient into a temporary folder, optionally
 * through the system proxy. Its completion handler then runs msiexec silently on the downloaded
 * file. Caller callbacks are stored in fields before the download starts so the WebClient event
 * handlers can report progress, completion and the installer's exit code.
 */
using Dalsara.plus4revitDock18.Models.AppStore;
using Dalsara.plus4revitDock18.Utils;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Utils = Dalsara.plus4revitDock18.Utils;
using Ac.Dock.AppRemover.Utils;
using Microsoft.Win32;
using Selnotia.MsiAppInstaller;
using Selnotia.Utilities;

namespace Dalsara.plus4revitDock18.Controllers
{
    public class UpdateCheckController : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the Version string of currentDockVersion is filled, from the assembly attributes;
        /// lattestDockVersion may be null, and then no update is reported.
        /// </summary>
        Dock currentDockVersion;
        Dock lattestDockVersion;
        private bool isDockUpdateAvailable;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even an unchanged one; nothing
        /// here ever sets the flag back to false.
        /// </summary>
        public bool IsDockUpdateAvailable
        {
            get { return isDockUpdateAvailable; }
            set
            {
                isDockUpdateAvailable = value;
                OnPropertyChanged(nameof(IsDockUpdateAvailable));
            }
        }
        /// <summary>
        /// The check runs during construction, so bound listeners see the flag as soon as the
        /// object exists; any exception leaves it false.
        /// </summary>
        public UpdateCheckController(Dock lattestDockVersion)
        {
            try
            {
                currentDockVersion = new Dock();
                currentDockVersion.Version = AssemblyAttributeUtils.AssemblyVersion;
                this.lattestDockVersion = lattestDockVersion;
                CheckForDockUpdates();
            }
            catch
            {
                // ignored, because no exception is thrown from main application functionality
            }
        }

        internal void CheckForDockUpdates()
        {
            if (lattestDockVersion != null)
            {
                Version lattestVersion = null;
                Version currentVersion = null;
                if (Version.TryParse(lattestDockVersion.Version, out lattestVersion) && Version.TryParse(currentDockVersion.Version, out currentVersion) && currentVersion.CompareTo(lattestVersion) < 0)
                {
                    IsDockUpdateAvailable = true;
                }
            }
        }

        private Version GetCurrentVersion()
        {
            RegistryKey baseKey = RegistryUtils.GetBaseRegisterKey(RegistryHive.CurrentUser);
            RegistryKey dockKey = baseKey.OpenSubKey("Software\\Ixvira\\SmartRevit\\" + AppInstallConstants.CurrentRevitVersion + "\\Dock\\Release");
            var verionString = dockKey.GetValue("Version").ToString();
            return new Version(verionString);
        }

        Action<int> downloadProgressChanged;
        Action downloadCompleated;
        Action<int> installCompleated;
        /// <summary>
        /// The callbacks are kept in fields because the WebClient handlers read them later, and a
        /// second call replaces them. lattestDockVersion must be non-null here.
        /// </summary>
        public void DownloadAndInstallDockUpdate(Action<int> downloadProgressChanged, Action downloadCompleated, Action<int> installCompleated)
        {
            this.downloadCompleated = downloadCompleated;
            this.downloadProgressChanged = downloadProgressChanged;
            this.installCompleated = installCompleated;
            DownloadAndInstallDockUpdate(lattestDockVersion.InstallerUrl);
        }

        void DownloadAndInstallDockUpdate(string InstallerUrl)
        {
            // Create and set values for our WebClient
            WebClient wc = new WebClient();
            string temporaryDirectory = InputOutputUtils.GetTemporaryPath();

            try
            {
                Directory.CreateDirectory(temporaryDirectory);

                // The last segment of the URL becomes the local name, so ".../setup.msi" is saved
                // as setup.msi in the temporary folder.
                string fileName = Path.GetFileName(InstallerUrl);
                string downloadPath = temporaryDirectory + "\\" + fileName;

                // Set up web client event handlers
                wc.DownloadFileCompleted += wc_DownloadProgressCompleated;
                wc.DownloadProgressChanged += wc_DownloadProgressChanged;

                // Use the system proxy if configured and the default proxy has been explicitely set
                try
                {
                    // GetProxy returns the target URI itself when no proxy applies, so a proxy is
                    // set only when one is configured for this address. It uses the current user's
                    // network credentials.
                    if (Start.UseDefaultProxy
                        && !Equals(WebRequest.DefaultWebProxy.GetProxy(new Uri(InstallerUrl)), new Uri(InstallerUrl)))
                    {
                        Uri proxyAddress = WebRequest.DefaultWebProxy.GetProxy(new Uri(InstallerUrl));
                        WebProxy proxy = new WebProxy(proxyAddress, false);
                        proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                        wc.Proxy = proxy;
                    }
                }
                catch
                {
                    // ignored, because no exception is thrown from main application functionality
                }

                // downloadPath is also passed as userState so the completion handler gets the file
                // path back. The call returns at once, and download failures arrive later in the
                // completion event's Error.
                wc.DownloadFileAsync(new Uri(InstallerUrl), downloadPath, downloadPath);
            }
            catch
            {
                // ignored, because no exception is thrown from main application functionality
            }
        }

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName = null)
        {
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            try
            {
                // ProgressPercentage runs from 0 to 100; exceptions thrown by the callback are
                // swallowed.
                downloadProgressChanged?.Invoke(e.ProgressPercentage);
            }
            catch
            {
                // ignored, because no exception is thrown from main application functionality
            }
        }

        private void wc_DownloadProgressCompleated(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // This fires before the Cancelled and Error checks, so it also runs for failed or
                // cancelled downloads.
                downloadCompleated?.Invoke();

                if (e.Cancelled)
                {
                    return;
                }
                if (e.Error != null)
                {
                    // Rethrowing sends download failures to the catch below, which shows them to
                    // the user.
                    throw e.Error;
                }

                string installerFullPath = e.UserState as string;

                Process msiProcess = new Process();
                msiProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                msiProcess.StartInfo.FileName = "msiexec";
                msiProcess.StartInfo.Verb = "runas";  // This should result in a UAC prompt
                // /i installs the package, /norestart suppresses a reboot and /qn shows no
                // installer UI; the path is quoted so spaces survive.
                msiProcess.StartInfo.Arguments = "/i \"" + installerFullPath + "\" /norestart /qn";
                msiProcess.Start();
                // This blocks the thread that raised the completion event until msiexec exits; its
                // ExitCode, 0 on success, then goes to the caller.
                msiProcess.WaitForExit();

                installCompleated?.Invoke(msiProcess.ExitCode);
            }
            catch (Exception ex)
            {
                // The localized text has a fallback and takes the exception message as its {0}
                // argument.
                Utils.MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
            }
        }
        #endregion
    }
}
