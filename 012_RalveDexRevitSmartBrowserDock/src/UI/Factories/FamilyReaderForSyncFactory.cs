/*
 * Creates a FamilyReader from a BrowseSettings and UIApplication pair. It derives an XML path from
 * the settings and passes the application, that path, the 3D DWF flag and the extra-files
 * location. The remaining arguments are fixed.
 */
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Autodesk.Revit.UI;
using System;
using System.IO;

namespace RalveDex.Revit.SmartBrowserDock.UI.Factories
{
    /// <summary>
    /// Factory for creating FamilyReader for synchronize families
    /// </summary>
    public class FamilyReaderForSyncFactory :
        IFactory
        <RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader,
        Tuple<BrowseSettings, UIApplication>>
    {
        public FamilyReaderForSyncFactory() { }

        /// <summary>
        /// Constructs family reader
        /// </summary>
        /// <param name="helper">instance of tuple containing two elements: BrowseSettings, Uiapplication</param>
        /// <returns></returns>
        public RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader Construct(
            Tuple<BrowseSettings, UIApplication> helper)
        {
            BrowseSettings settings = helper.Item1;
            // For example, StorageLocation C:\Lib and StorageName Families give
            // C:\Lib\Families.xml. The extension is appended after combining, so a name that
            // already ends in .xml gets it twice.
            var xmlLocation = Path.Combine(settings.StorageLocation, settings.StorageName) + ".xml";

            return new RalveDex.Revit.SmartBrowser.ParameterUtils.FamilyReader(
                helper.Item2, xmlLocation, null, "", "",
               settings.Create3DDwfOnSynchronization,
                settings.ExtraFilesLocation);
        }
    }
}
