/*
 * Writable form of the distributor app settings that replaces or removes the stored base URI in a
 * .NET Configuration and saves it.
 */
using System;
using System.Configuration;

namespace Sp.Agent.Distributor.AppSettingsHelpers
{
	internal class SpAgentWritableDistributorAppSettings : SpAgentDistributorAppSettings
	{
		public SpAgentWritableDistributorAppSettings(Configuration configuration)
			: base(configuration)
		{
		}

		public void UpdateBaseUri(Uri value)
		{
			// Removing the entry first means Add never meets an existing key, and a null value
			// leaves the setting absent.
			_configuration.AppSettings.Settings
				.Remove(ConfigSettingName);
			if (value != null)
			{
				_configuration.AppSettings.Settings
					.Add(ConfigSettingName, value.ToString());
			}
			_configuration.Save();
		}
	}
}
