/*
 * Builds a FamilyReader from a FamiliesLibraryLocation instead of from the settings. It uses only
 * the first families folder and the first extra-files folder, and 3D DWF creation is always off.
 * Folder scanning is a depth-first, recursive collection of .rfa paths into a set.
 */
using RalveDex.CollectionExtensions;
using RalveDex.Utilities.Extensions;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace RalveDex.Revit.SmartBrowserDock.UI
{
    public class FamilyReaderFactoryv2 : IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>>
    {
        public FamilyReader Construct(System.Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication> helper)
        {
            var browseSettings = helper.Item1;
            FamiliesLibraryLocation location = helper.Item2;
            UIApplication uiApp = helper.Item3;
            
            // FirstOrDefault gives null on an empty list, and DirectoryInfo throws on a null path,
            // so at least one families folder is needed.
            var directoryInfo = new DirectoryInfo(location.FamiliesLocations.FirstOrDefault());

            // The library path passed on is the parent of the first families folder, e.g.
            // D:\Lib\Families gives D:\Lib.
            var familiesLibraryPath = Path.GetDirectoryName(location.FamiliesLocations.FirstOrDefault());

            var paths = new List<DirectoryInfo>();

            paths.Add(directoryInfo);
            return new FamilyReader(uiApp, location.StorageLocation, GetFamilyPaths(paths),
                familiesLibraryPath,
                location.FamiliesLocations.FirstOrDefault(),false,location.ExtraFilesLocation.FirstOrDefault());
        }

        private HashSet<string> GetFamilyPaths(IEnumerable<DirectoryInfo> directoryInfos)
        {
            HashSet<string> paths = new HashSet<string>();

            // A folder whose files are denied is skipped with its subtree; other listing errors
            // skip only its own files.
            directoryInfos.ForEach(di =>
            {
                IEnumerable<FileInfo> files = Enumerable.Empty<FileInfo>();
                try
                {
                    files = di.EnumerateFiles("*.rfa");
                }
                catch (UnauthorizedAccessException)
                {
                    return;
                }
                catch (Exception)
                {
                }


                foreach (var item in files)
                {
                    paths.Add(item.FullName);
                }

                paths.UnionWith(GetFamilyPaths(di.EnumerateDirectories()));

            });


            return paths;
        }
    }
}
