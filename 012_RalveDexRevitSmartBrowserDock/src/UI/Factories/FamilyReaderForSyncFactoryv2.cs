using System;
using System.Linq;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.UI.Factories
{
    /// <summary>
    /// Factory for creating FamilyReader for synchronize families
    /// </summary>
    public class FamilyReaderForSyncFactoryv2 :
        IFactory
        <RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader,
        Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>>
    {
        public FamilyReaderForSyncFactoryv2() { }

        /// <summary>
        /// Constructs family reader
        /// </summary>
        /// <param name="helper">instance of tuple containing three elements: BrowseSettingsv2, FamiliesLibraryLocation, Uiapplication</param>
        /// <returns></returns>
        public RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader Construct(
            Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication> helper)
        {
            // Only the library location in Item2 and the application in Item3 feed the reader;
            // Item1 is not read.
            var libraryLocation = helper.Item2;

            // 3D DWF creation on sync is always off, and only the first extra files folder is
            // passed; an empty list passes null.
            return new RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader(
                helper.Item3, libraryLocation.StorageLocation, null, "", "",
                false,
                libraryLocation.ExtraFilesLocation.FirstOrDefault());
        }
    }
}
