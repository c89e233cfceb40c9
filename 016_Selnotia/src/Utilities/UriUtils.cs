using System;

namespace Selnotia.Utilities
{
    public static class UriUtils
    {
        /// <summary>
        /// An absolute http or https address.
        /// </summary>
        public static bool IsValidDistributorUrl(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
    }
}
