/*
 * Update dialog that shows a themed logo, starts the dock update download and install on a button
 * click, and reports progress through three callbacks handed to the update checker. The download
 * first drives a percentage progress bar, which then turns indeterminate while installing. The
 * installer exit code decides between a success message and an error, and the dialog closes after
 * either.
 */
using System;
using System.Windows;
using Dalsara.plus4revitDock18.Models.Update;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Views.Themes;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// Interaction logic for UpdateDialog.xaml
    /// </summary>
    public partial class UpdateDialog
    {
        /// <summary>
        /// Serves as data context and as the source of the version number shown after a successful
        /// install.
        /// </summary>
        private readonly UpdateDockModel updateModel = new UpdateDockModel();
        public UpdateDialog()
        {
            InitializeComponent();

            this.DataContext = updateModel;
            this.ResizeMode = ResizeMode.NoResize;

            imageLogo.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(ThemeManager.GetValue("UpdateLogo"), UriKind.Relative));
            // For this vendor value, the logo keeps its native size instead of being stretched.
            if (ThemeManager.GetVendorValue() == "DALSARA")
            {
                imageLogo.Stretch = System.Windows.Media.Stretch.None;
            }
        }

        /// <summary>
        /// Downloads and installs the Dock update.
        /// </summary>
        private void ButtonUpdateClick(object sender, RoutedEventArgs e)
        {
            try
            {
                labelProgressBar.Content = Ac.Mui.Localization.GetString("messageDownloadingUpdate", "Downloading update...");
                // The three callbacks update the dialog in order: progress, end of download, then
                // the installer exit code. A failure to start shows an error and closes the dialog.
                ApplicationControllers.DockUpdateChecker.DownloadAndInstallDockUpdate(DownloadProgressChanged, DownloadProgressCompleated, InstallCompleated);
            }
            catch (Exception ex)
            {
                MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageUnexpectedError", "Unexpected error occurred:\n{0}"), ex.Message));
                this.Close();
            }
        }

        private void DownloadProgressChanged(int progressPercentage)
        {
            try
            {
                // Exceptions from setting the value are swallowed, so a progress report cannot
                // throw back into the caller.
                progressBarDownloading.Value = progressPercentage;
            }
            catch { }
        }

        private void DownloadProgressCompleated()
        {

            labelProgressBar.Content = Ac.Mui.Localization.GetString("messageInstallingUpdate", "Installing update...");
            progressBarDownloading.Value = 0;
            // The value is reset and the bar made indeterminate because only the end of the
            // install is reported, not its progress.
            progressBarDownloading.IsIndeterminate = true;


        }

        private void InstallCompleated(int msiExitCode)
        {

            // Exit code 0 counts as success; any non-zero code is shown unchanged in the failure
            // message.
            if (msiExitCode == 0)
            {
                var message = string.Format(
                    Ac.Mui.Localization.GetString("messageDockUpdatedToVersion",
                        "TOOLS 4 BIM Dock Updated to version - {0}"), updateModel.Newest.Ver.ToString())
                              + "\n\n" + Ac.Mui.Localization.GetString("messageRestartRevitToCompleUpdate",
                                  "Restart Revit to start using the updated version.");
                ModalContentMessageBoxUtils.ShowMessage(message);
                // Cleared only on success, so a failed install leaves the update flagged as
                // available.
                ApplicationControllers.DockUpdateChecker.IsDockUpdateAvailable = false;
            }
            else
            {
                MessageBoxUtils.ShowErrorMessage(string.Format(Ac.Mui.Localization.GetString("messageUpdateFailedCode", "Update failed. Failure code - {0}"), msiExitCode.ToString()));
            }
            this.Close();

        }
    }

}
