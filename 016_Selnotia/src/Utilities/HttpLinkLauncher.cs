namespace Selnotia.Utilities
{
    public static class HttpLinkLauncher
    {
        /// <summary>
        /// Opens the link with the system's handler (the browser).
        /// </summary>
        public static void OpenLink(string url)
        {
            if (!string.IsNullOrWhiteSpace(url)) System.Diagnostics.Process.Start(url);
        }
    }
}
