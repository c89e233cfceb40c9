/*
 * Reads licences from the licence client, activates keys, and works out which tools those licences
 * unlock. ActivationModel's command is enabled only for a well-formed key. Activate refreshes the
 * shared ActivatedAppsController cache and then publishes LicenseActivatedEvent, which makes
 * LicenseListModel rebuild its collection. ActivatedAppsController matches each valid licence's
 * features against tool short names to set each app's ActivationStatus. Its cache is empty until
 * ReadLicences runs. SendClientInfo posts the client's details as plain text to an address taken
 * from the theme.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Input;
using Dalsara.plus4revitDock18.Events;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Models.AppStore;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.Views.Themes;
using Dalsara.plus4revitDock18.Views.WPF;
using Prism.Events;
using Selnotia.Dock.Api.Model.Apps;
using Sp.Agent;

namespace Dalsara.plus4revitDock18.Models.Activation
{
    /// <summary>
    /// One licence of the licence client.
    /// </summary>
    public class LicenseItemModel
    {
        public string ActivationKey { get; set; }
        public DateTime ValidUntil { get; set; }
        public bool IsTrial { get; set; }
        public bool IsSubscription { get; set; }
        public bool IsNetworkLicence { get; set; }
        public List<string> Features { get; set; } = new List<string>();

        /// <summary>
        /// The checks run in order, so earlier flags win: a licence that is both a trial and
        /// concurrent shows "Trial", and one with no flags shows "Permanent".
        /// </summary>
        public string LicenseType => IsTrial ? "Trial" : IsNetworkLicence ? "Network" : IsSubscription ? "Subscription" : "Permanent";
    }

    public static class LicenseRepository
    {
        public static IEnumerable<LicenseItemModel> RetrieveAllLicenses(IProductContext context)
        {
            // ToList reads the licence client once, at call time, rather than each time the result
            // is enumerated.
            return context.Licenses.All().Select(l => new LicenseItemModel
            {
                ActivationKey = l.ActivationKey,
                ValidUntil = l.ValidUntil,
                IsTrial = l.IsEvaluation,
                IsNetworkLicence = l.IsConcurrent,
                Features = l.Features.ToList()
            }).ToList();
        }
    }

    /// <summary>
    /// The licences shown in the licence list; read again when a licence is activated.
    /// </summary>
    public class LicenseListModel
    {
        public LicenseListModel(IEventAggregator eventAggregator)
        {
            Load();
            // Loading runs before subscribing, so the list is filled even with a null aggregator;
            // in that case it is never refreshed. Prism holds this subscription weakly by default,
            // so it lasts only while the model is referenced elsewhere.
            eventAggregator?.GetEvent<LicenseActivatedEvent>().Subscribe(Load);
        }

        public ObservableCollection<LicenseItemModel> Licenses { get; } = new ObservableCollection<LicenseItemModel>();

        private void Load()
        {
            // Clearing first keeps repeated activations from adding duplicate entries.
            Licenses.Clear();
            foreach (var licence in LicenseRepository.RetrieveAllLicenses(SpAgent.Product)) Licenses.Add(licence);
        }
    }

    /// <summary>
    /// Activates the key entered through the licence client, online.
    /// </summary>
    public class ActivationModel
    {
        private readonly IEventAggregator _eventAggregator;

        public ActivationModel(IEventAggregator eventAggregator, System.Windows.Threading.Dispatcher dispatcher = null)
        {
            _eventAggregator = eventAggregator;
            // The command is enabled only while the licence client's own check finds the key well
            // formed.
            ActivationCommand = new RelayCommand(p => Activate(), p => SpAgent.Product.Activation.IsWellFormedKey(ActivationKey));
        }

        public string ActivationKey { get; set; }

        public string LastMessage { get; private set; }

        public ICommand ActivationCommand { get; }

        /// <summary>
        /// On success the licences are read again and the activation is published; a refusal
        /// leaves its message in LastMessage and is shown.
        /// </summary>
        private async void Activate()
        {
            try
            {
                // Trim removes pasted whitespace. A null key throws here, inside the try, and ends
                // up in LastMessage.
                await SpAgent.Product.Activation.OnlineActivateAsync(ActivationKey.Trim());
                // The shared cache is refreshed before publishing, so subscribers that read
                // activation status already see the new licence.
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
                _eventAggregator?.GetEvent<LicenseActivatedEvent>().Publish();
            }
            catch (Exception ex)
            {
                // In an async void method an escaping exception cannot be caught by the caller, so
                // every failure is handled here.
                LastMessage = ex.Message;
                // Showing the message may itself fail. That failure is swallowed so nothing
                // escapes the async void method.
                try
                {
                    ShowRefusal(ex.Message);
                }
                catch
                {
                }
            }
        }

        private static void ShowRefusal(string message) => ModalContentMessageBoxUtils.ShowMessage(message);

        /// <summary>
        /// Asks the vendor for a trial of the tool or tool group chosen for trial.
        /// </summary>
        public static bool SendTrialRequest()
        {
            // A single chosen tool takes priority over the group. With neither, the tool list is
            // empty and the request still goes out with an empty "Tools:" line.
            var tools = ApplicationControllers.AppForTrial != null ? new List<string> { ApplicationControllers.AppForTrial.AppShortName }
                : (ApplicationControllers.AppsForTrial ?? new List<AppDescription>()).Select(a => a.AppShortName).ToList();
            return SendClientInfo(tools, "Trial", null);
        }

        /// <summary>
        /// Sends the client's details with the tools and licence type to the vendor's
        /// registration address of the theme; false when there is none or it answers otherwise
        /// than OK.
        /// </summary>
        public static bool SendClientInfo(List<string> tools, string licenceType, LicenseItemModel licence)
        {
            string url = ThemeManager.GetValue("ClientInfoRequest");
            // Returns false before any network access when the theme lacks a valid address;
            // GetValue gives null for a missing key.
            if (!Selnotia.Utilities.UriUtils.IsValidDistributorUrl(url)) return false;
            var client = ClientInfo.ClientInfoSingleton;
            var body = new StringBuilder();
            // The body is one labelled line per field. With a null licence the last line is just
            // "Licence: Trial"; otherwise " until " and the date in year-month-day form are
            // appended.
            body.AppendLine("Name: " + client.Firstname + " " + client.Surname).AppendLine("Company: " + client.Company).AppendLine("Email: " + client.Email)
                .AppendLine("Phone: " + client.Phone).AppendLine("Country: " + client.Country).AppendLine("Tools: " + string.Join(", ", tools))
                .AppendLine("Licence: " + licenceType + (licence != null ? " until " + licence.ValidUntil.ToString("yyyy-MM-dd") : ""));
            try
            {
                var request = WebRequest.Create(url);
                request.Method = "POST";
                byte[] data = Encoding.UTF8.GetBytes(body.ToString());
                using (var stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
                // Only status 200 counts as success. GetResponse throws on error statuses, and the
                // catch turns that into false.
                using (var response = (HttpWebResponse)request.GetResponse()) return response.StatusCode == HttpStatusCode.OK;
            }
            catch
            {
                return false;
            }
        }

        public static string ReadResponseMessage(HttpWebResponse response)
        {
            // Disposing the reader closes the response stream; the response object itself stays
            // with the caller.
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

namespace Dalsara.plus4revitDock18.Controllers
{
    using Dalsara.plus4revitDock18.Models.Activation;

    /// <summary>
    /// Which tools the valid licences cover, by feature (the tool's short name).
    /// </summary>
    public class ActivatedAppsController
    {
        /// <summary>
        /// Stays empty until ReadLicences runs, so before then every app reports NotActivated.
        /// </summary>
        private List<LicenseItemModel> _valid = new List<LicenseItemModel>();

        public static ActivatedAppsController ValidLicencesSingleton { get; } = new ActivatedAppsController();

        public void ReadLicences()
        {
            // Keeps only licences the client reports as currently valid, copying each one's
            // features into a list.
            _valid = SpAgent.Product.Licenses.Valid().Select(l => new LicenseItemModel { IsTrial = l.IsEvaluation, ValidUntil = l.ValidUntil, Features = l.Features.ToList() }).ToList();
        }

        /// <summary>
        /// Activated when a full licence names the tool, Trial when only a trial does.
        /// </summary>
        public ActivationStatus GetActivationStatus(AppDescription app)
        {
            // A tool is covered when any valid licence lists its short name among its features.
            // List.Contains compares strings exactly and case-sensitively.
            var covering = _valid.Where(l => l.Features.Contains(app.AppShortName)).ToList();
            // A full licence wins. For example, a trial and a permanent licence that both name the
            // tool give Activated.
            if (covering.Any(l => !l.IsTrial)) return ActivationStatus.Activated;
            return covering.Any() ? ActivationStatus.Trial : ActivationStatus.NotActivated;
        }

        public static void RefreshStatusOfActivatedApps(IEnumerable<AppDescription> apps)
        {
            // A null collection is treated as empty, so nothing is changed.
            foreach (var app in apps ?? new AppDescription[0]) app.ActivationStatus = ValidLicencesSingleton.GetActivationStatus(app);
        }

        public static void RefreshStatusOfActivatedApps(AvailableApps apps)
        {
            // A null AvailableApps passes null to the overload, which then updates no apps.
            RefreshStatusOfActivatedApps(apps?.Apps);
        }
    }
}
