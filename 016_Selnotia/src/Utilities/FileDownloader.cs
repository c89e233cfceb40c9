using System;
using System.ComponentModel;
using System.Net;

namespace Selnotia.Utilities
{
    /// <summary>
    /// Downloads a file into the temporary folder in the background and reports through the two
    /// handlers a subclass sets.
    /// </summary>
    public class FileDownloader
    {
        protected AsyncCompletedEventHandler DownloadCompleated;
        protected DownloadProgressChangedEventHandler DownloadProgressChanged;

        /// <summary>
        /// userState comes back in the completion arguments; useProxy takes the system proxy.
        /// </summary>
        public void Download(string url, object userState, bool useProxy)
        {
            var client = new WebClient();
            if (useProxy)
            {
                var uri = new Uri(url);
                Uri proxyAddress = WebRequest.DefaultWebProxy.GetProxy(uri);
                if (proxyAddress != uri)
                {
                    client.Proxy = new WebProxy(proxyAddress, false) { Credentials = CredentialCache.DefaultNetworkCredentials };
                }
            }
            if (DownloadCompleated != null) client.DownloadFileCompleted += DownloadCompleated;
            if (DownloadProgressChanged != null) client.DownloadProgressChanged += DownloadProgressChanged;
            client.DownloadFileCompleted += (s, e) => client.Dispose();
            System.IO.Directory.CreateDirectory(InputOutputUtils.GetTemporaryPath());
            client.DownloadFileAsync(new Uri(url), InputOutputUtils.GetTemporaryPath() + System.IO.Path.GetFileName(url), userState);
        }
    }
}
