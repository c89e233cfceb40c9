/*
 * Checks whether a distributor URL can be reached and packages the outcome with localized user
 * messages. GetDiagnosticsInformation returns a DiagnosticsResult whose flag says whether the
 * connection succeeded and whose messages explain the next step, and GetAllMessagesAsString joins
 * those messages for display.
 */
namespace Dalsara.plus4revitDock18.Models.NLM
{
	using Ac.Mui;
    using Sp.Agent;
    using System;
    using System.Collections.Generic;
    using System.Net.Sockets;

	internal class DistributorDiagnosticsHelper
    {
        public static DiagnosticsResult GetDiagnosticsInformation(Uri url)
        {
            bool canConnect = false;
            List<String> messages = new List<String>();
            // A SocketException is handled like a refused connection: canConnect stays false and
            // the failure messages are returned.
            try {
                canConnect = SpAgent.Distributors.CanConnect(url);
            }
            catch(SocketException) { 
		    }

            if (!canConnect)
            {
                // The URL fills the {0} slot of the localized text.
                messages.Add(string.Format(Localization.GetString("messageCouldNotConnectToUrl", "Could not connect to {0}.") , url));
                messages.Add(Localization.GetString("messageReferToDocumentation", "Refer to TOOLS 4 BIM Dock documentation or contact support."));
			    return new DiagnosticsResult(false, messages);
            }

            string serviceVersion = SpAgent.Distributors.ServiceVersion(url);
            messages.Add(Localization.GetString("messageConnectionEstablished","Connection was established successfully."));
			// When GetAllMessagesAsString joins the list with new lines, the leading "\n" adds a
			// blank line before each of these two notes.
			messages.Add("\n" + Localization.GetString("messageInstallationInStoreTab", "All activated products are located in TOOLS 4 BIM Dock → \"My Tools\" tab."));
            messages.Add("\n" + Localization.GetString("messagePleaseSaveInOrderToPreserve", "Note: Don't forget to click \"Save\" to remain connected."));
            return new DiagnosticsResult(true, messages);
        }
    }

    internal class DiagnosticsResult
    {
        public bool AllVerificationsPassed { get; private set; }
        public IEnumerable<string> Messages { get; private set; }

        public DiagnosticsResult(bool allVerificationsPassed, IEnumerable<string> messages)
        {
            this.AllVerificationsPassed = allVerificationsPassed;
            this.Messages = messages;
        }

        public string GetAllMessagesAsString()
        {
            return string.Join(Environment.NewLine, Messages);
        }
    }
}
