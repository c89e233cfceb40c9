/*
 * Builds a new BrowseSettingsv2 in memory, without reading or saving anything. It creates one
 * example FamiliesLibraryLocation whose families and extra-files lists both point at the Desktop.
 * It then copies that location's ID into ActiveLibraryID and adds the location to
 * AvailableLibraries, so the active ID refers to an entry in that list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;

namespace RalveDex.Revit.SmartBrowserDock.UI.Factories
{
    /// <summary>
    /// Factory, that is used for creating Browse Settings
    /// </summary>
    public class DefaultSettingsFactoryv2 : IFactory<BrowseSettingsv2>
    {
        public BrowseSettingsv2 Construct()
        {
            var browseSettings = new BrowseSettingsv2();

            var nameExample = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                , $"LibraryNameExample.xml");

            FamiliesLibraryLocation exampleLocation =
                new FamiliesLibraryLocation(nameExample)
                {
                    FamiliesLocations = new List<string>()
                    {
                        Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                    },
                    ExtraFilesLocation = new List<string>()
                {
                        Environment.GetFolderPath(Environment.SpecialFolder.Desktop)
                }
                };
            browseSettings.ActiveLibraryID = exampleLocation.ID;

            browseSettings.AvailableLibraries.Add(exampleLocation);

            return browseSettings;
        }
    }

}
