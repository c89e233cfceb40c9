/*
 * Returns the stored BrowseSettings, or builds and saves a default one when the repository yields
 * none. The caller gets a non-null object unless the repository call throws. Defaults point
 * storage at the user's Desktop and leave the other paths and the name blank.
 */
using System;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Repository.Repositories.Interfaces;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.UI.Factories
{
    /// <summary>
    /// Factory, that is used for creating Browse Settings
    /// </summary>
    public class DefaultSettingsFactory : IFactory<BrowseSettings, IRepositoryWithMaybe<BrowseSettings>>
    {
        /// <summary>
        /// Constructs BrowseSettings from provided repository
        /// </summary>
        /// <param name="settingsRepository">Setting repository</param>
        /// <returns>Constructed browse settings</returns>
        public BrowseSettings Construct(IRepositoryWithMaybe<BrowseSettings> settingsRepository)
        {
            // Only the first stored entry is used, and any later ones are ignored. An empty
            // result, or a null first item, gives null here and selects the default branch.
            BrowseSettings browseSettings = settingsRepository.Get().FirstOrDefault();

            if (browseSettings == null)
            {
                browseSettings = new BrowseSettings();
                // The storage folder defaults to the current user's Desktop. The extra-files
                // location, storage name and families location start as empty strings, not null.
                browseSettings.StorageLocation = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                browseSettings.ExtraFilesLocation = "";
                browseSettings.StorageName = "";
                browseSettings.FamiliesLocation = "";

                // Saved through the same repository before returning, so the object returned is
                // the instance that was passed to Save.
                settingsRepository.Save(browseSettings);
            }

            return browseSettings;
        }
    }
}
