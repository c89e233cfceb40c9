/*
 * Downloads a file while showing a modal progress display, then runs the file once the download
 * finishes. The constructor wires both handlers, shows a waiting overlay, starts the download and
 * then switches the overlay to a progress bar. Progress events write the percentage into the
 * overlay's model. The completion event either reports the failure or launches the downloaded file
 * from the temporary folder.
 */
using Selnotia.Utilities;
using Dalsara.plus4revitDock18.Models;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace Dalsara.plus4revitDock18.Utils
{
    public class DockFileDowloader : FileDownloader
    {
        public DockFileDowloader(string url)
        {
            string downloadPath = InputOutputUtils.GetTemporaryPath() + Path.GetFileName(url);

            DownloadCompleated = new AsyncCompletedEventHandler(wc_DownloadProgressCompleated);
            DownloadProgressChanged = new DownloadProgressChangedEventHandler(wc_DownloadProgressChanged);
            ModalContentMessageBoxUtils.ShowProgressWaiting();
            this.Download(url, url, Start.UseDefaultProxy);
            ModalContentMessageBoxUtils.ShowDowloadProgressBar();
        }

        private void wc_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            // Progress is dropped silently when the overlay's content is not a ModalContentModel
            // or the presenter is unset.
            try
            {
                ((ModalContentModel)ModalContentMessageBoxUtils.modalContentPresenter.Content).InstalProgress = e.ProgressPercentage;
            }
            catch
            {
            }
        }

        private void wc_DownloadProgressCompleated(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                // An error that has a message shows that message in the overlay. Cancellation, or
                // an error without text, just closes the overlay, and neither case launches
                // anything.
                if (e != null && (e.Error != null || e.Cancelled))
                {
                    if (!string.IsNullOrWhiteSpace(e.Error?.Message))
                    {
                        ModalContentMessageBoxUtils.ShowMessage(e.Error.Message);
                    }
                    else
                    {
                        ModalContentMessageBoxUtils.CloseWindow();
                    }
                    return;
                }
                // The local path is the temporary path followed by the file name taken from the
                // download's user state; a state ending in /setup.exe gives the temporary path
                // plus setup.exe.
                var path = InputOutputUtils.GetTemporaryPath() + System.IO.Path.GetFileName(e?.UserState.ToString());
                LaunchFileUtils.LaunchExecutableFromDisk(path);
                // The overlay closes after the launch attempt, including when the file was missing
                // and an error box was shown.
                ModalContentMessageBoxUtils.CloseWindow();
            }
            catch
            {
            }
        }
    }
}
