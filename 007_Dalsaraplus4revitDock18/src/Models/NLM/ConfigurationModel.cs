using System.Collections.Generic;
using System.Linq;
using Selnotia.Utilities;
using Sp.Agent;

namespace Dalsara.plus4revitDock18.Models.NLM
{
    /// <summary>
    /// The network licence server (distributor) address being edited.
    /// </summary>
    public class ConfigurationModel
    {
        public string DistributorUrl { get; set; } = DistributorConfigurationRepository.Load();

        public bool HasValidDistributorUrl() => UriUtils.IsValidDistributorUrl(DistributorUrl);
    }

    /// <summary>
    /// The network licences borrowed from the distributor.
    /// </summary>
    public class CurrentCheckoutModel
    {
        public List<string> Features { get; } = SpAgent.Product.Licenses.Valid().Where(l => l.IsConcurrent).SelectMany(l => l.Features).ToList();

        /// <summary>
        /// Gives the borrowed licences back; the licence client stand-in refuses.
        /// </summary>
        public void JustCheckin()
        {
            SpAgent.Distributors.ServiceVersion(SpAgent.Configuration.DistributorBaseUri);
        }
    }
}
