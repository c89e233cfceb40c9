/*
 * Handles hyperlink clicks for a resource dictionary. Clicking one fixed mailto address opens a
 * support message whose body reports the installed licenses, and any other link is opened by the
 * shell. SendZaltezaSupportEmail reads the product context from SpAgent and builds a
 * percent-encoded body of one block per license, or a no-licenses line when there are none. It
 * then appends that body to the link as a query parameter and launches it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Sp.Agent;
using Dalsara.plus4revitDock18.Models.Activation;
using Selnotia.Utilities;
using System.Diagnostics;
using Ac.Mui;
using Localization = Ac.Mui.Localization;
using System.Threading;

namespace Dalsara.plus4revitDock18.Views.Themes.ZALTEZACzech
{
    /// <summary>
    /// Interaction logic for ZALTEZACzech.xaml
    /// </summary>
    public partial class ZALTEZACzech : ResourceDictionary
    {
        /// <summary>
        /// Hooked up from XAML. The sender must be a Hyperlink for the cast to succeed.
        /// </summary>
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            var link = (Hyperlink)sender;
            if (link == null)
                return;
            // Only an exact match of the whole URI string triggers the license report.
            if (link.NavigateUri.ToString() == "mailto:support@vendor.example")
            {
                SendZaltezaSupportEmail(link.NavigateUri.ToString());
                return;
            }
            Process.Start(link.NavigateUri.ToString());
        }

        /// <summary>
        /// Public and static, so it runs without an instance. The link argument is the mailto URI
        /// that receives the body.
        /// </summary>
        public static void SendZaltezaSupportEmail(string link)
        {
            string body = string.Empty;
            IProductContext context = SpAgent.Product;
            if (context != null)
            {
                var license = context.ProductName;
                var version = context.ProductVersion;
                IEnumerable<LicenseItemModel> licences = LicenseRepository.RetrieveAllLicenses(context);
                if (CollectionUtils.IsNullOrEmpty(licences) == false)
                {
                    // %0d%0A encodes CR LF, giving line breaks in the mail body. The header looks
                    // like "Installed licenses for {name} {version}:".
                    body = "%0d%0A" + string.Format(Localization.GetString("messageInstalledLicensesForTo", "Installed licenses for {0} {1}"), license, version) + ":";
                    foreach (LicenseItemModel licenseItem in licences)
                    {
                        // Each license block begins after a blank line and lists expiration date,
                        // license type, comma-joined features and activation key.
                        body += "%0d%0A%0d%0A";
                        body += Localization.GetString("labelExporationDate", "Expiration Date") + ": " + licenseItem.ValidUntil + "%0d%0A";

                        body += Localization.GetString("labelLicenseType", "License Type") + ": " + licenseItem.LicenseType + "%0d%0A";
                        body += Localization.GetString("labelFeatures", "Features") + ": " + string.Join(", ", licenseItem.Features);
                        body += "%0d%0A" + Localization.GetString("labelActivationKey", "Activation Key") + ": " + licenseItem.ActivationKey + "%0d%0A";
                    }
                }
            }
            // True when the product context is null or the repository returned null or no
            // licenses.
            if (string.IsNullOrWhiteSpace(body))
            {
                body = "%0d%0A" + Localization.GetString("messageNoLicenseInstalled", "No licenses installed") + "%0d%0A";
            }
            if (!string.IsNullOrWhiteSpace(body))
            {
                // Picks "&body=" if the link already has a "?", else "?body=".
                link += (link != null && link.Contains("?") ? "&body=" : "?body=") + body;
            }
            Process.Start(link);
            // Pauses the calling thread for 500 ms after launching the link.
            Thread.Sleep(500);
        }
    }
}
