/*
 * Reads and writes the distributor base address stored in SpAgent.Configuration, converting
 * between a Uri and its string form; Load gives an empty string when no address is set.
 */
namespace Dalsara.plus4revitDock18.Models.NLM
{

	using System;
	using Selnotia.Utilities;
	using Sp.Agent;

	public static class DistributorConfigurationRepository
    {
        public static string Load()
        {
            Uri uri = SpAgent.Configuration.DistributorBaseUri;

            return uri != null ? uri.ToString() : string.Empty;
        }

        public static void Save(ConfigurationModel model)
        {
            // An invalid URL clears the stored address to null, while the string overload below
            // leaves the stored address unchanged.
            Uri uri = model.HasValidDistributorUrl() ? new Uri(model.DistributorUrl) : null;
            SpAgent.Configuration.DistributorBaseUri = uri;
        }

        public static void Save(string distributorUrl)
        {
            if (UriUtils.IsValidDistributorUrl(distributorUrl))
            {
                Uri uri = new Uri(distributorUrl);
                SpAgent.Configuration.DistributorBaseUri = uri;
            }
        }
    }
}
