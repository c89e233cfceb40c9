/*
 * Handles hyperlink clicks for a resource dictionary. One fixed mailto address gets a support
 * message whose body lists the installed licenses, and any other link is handed to the shell.
 * SendZaltezaSupportEmail reads the product name, version and licenses from the SpAgent product
 * context and builds a percent-encoded body with one block per license. If it finds nothing, it
 * uses a single no-licenses line instead. It then appends the body as a query parameter and
 * launches the link.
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

namespace Dalsara.plus4revitDock18.Views.Themes.AGAFR
{
    /// <summary>
    /// Interaction logic for AGAFR.xaml
    /// </summary>
    public partial class AGAFR : ResourceDictionary
    {
        /// <summary>
        /// Wired from XAML. The cast means it must be attached only to Hyperlink elements.
        /// </summary>
        private void Hyperlink_MouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            var link = (Hyperlink)sender;
            if (link == null)
                return;
            // An exact string match, so only that address with no query part takes the
            // license-report path.
            if (link.NavigateUri.ToString() == "mailto:support@vendor.example")
            {
                SendZaltezaSupportEmail(link.NavigateUri.ToString());
                return;
            }
            // Given a URI string, Process.Start lets the shell open it in the handler registered
            // for its scheme.
            Process.Start(link.NavigateUri.ToString());
        }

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
                    // %0d%0A is a percent-encoded CR LF, the line break inside a mailto body. The
                    // header line reads, for example, "Installed licenses for {name} {version}:".
                    body = "%0d%0A" + string.Format(Localization.GetString("messageInstalledLicensesForTo", "Installed licenses for {0} {1}"), license, version) + ":";
                    foreach (LicenseItemModel licenseItem in licences)
                    {
                        // Two line breaks start each license block. The block lists the expiration
                        // date, the license type, the features joined by ", ", and the activation
                        // key.
                        body += "%0d%0A%0d%0A";
                        body += Localization.GetString("labelExporationDate", "Expiration Date") + ": " + licenseItem.ValidUntil + "%0d%0A";

                        body += Localization.GetString("labelLicenseType", "License Type") + ": " + licenseItem.LicenseType + "%0d%0A";
                        body += Localization.GetString("labelFeatures", "Features") + ": " + string.Join(", ", licenseItem.Features);
                        body += "%0d%0A" + Localization.GetString("labelActivationKey", "Activation Key") + ": " + licenseItem.ActivationKey + "%0d%0A";
                    }
                }
            }
            // Reached when there is no product context, or when the repository returns null or an
            // empty collection.
            if (string.IsNullOrWhiteSpace(body))
            {
                body = "%0d%0A" + Localization.GetString("messageNoLicenseInstalled", "No licenses installed") + "%0d%0A";
            }
            if (!string.IsNullOrWhiteSpace(body))
            {
                // Uses & if the link already has a query and ? if not. For example, a bare mailto
                // link becomes "mailto:…?body=…".
                link += (link != null && link.Contains("?") ? "&body=" : "?body=") + body;
            }
            Process.Start(link);
            // Blocks the calling thread for 500 ms after the mail handler is launched.
            Thread.Sleep(500);
        }
    }
}
