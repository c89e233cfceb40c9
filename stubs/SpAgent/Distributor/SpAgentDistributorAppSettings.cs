// Stands in for the Sp.Agent package's reader of the distributor address in a .config file.
using System;
using System.Configuration;

namespace Sp.Agent.Distributor
{
    public class SpAgentDistributorAppSettings
    {
        protected const string ConfigSettingName = "Sp.Agent.Distributor.BaseUri";
        protected readonly Configuration _configuration;

        public SpAgentDistributorAppSettings(Configuration configuration)
        {
            _configuration = configuration;
        }

        public Uri BaseUri
        {
            get
            {
                var setting = _configuration.AppSettings.Settings[ConfigSettingName];
                return setting == null ? null : new Uri(setting.Value);
            }
        }
    }
}
