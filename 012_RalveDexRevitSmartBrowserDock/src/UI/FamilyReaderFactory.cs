/*
 * Builds a FamilyReader from BrowseSettings and the Revit UIApplication. It scans the families
 * folder recursively for .rfa files and uses StorageLocation joined with StorageName plus .xml as
 * the storage path. GetFamilyPaths walks the folder tree depth first and gathers full file paths
 * into one set, so duplicates collapse.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalveDex.CollectionExtensions;
using RalveDex.Utilities.Extensions;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using Autodesk.Revit.UI;

namespace RalveDex.Revit.SmartBrowserDock.UI
{
    public class FamilyReaderFactory : IFactory<FamilyReader, System.Tuple<BrowseSettings, UIApplication>>
    {
        public FamilyReader Construct(System.Tuple<BrowseSettings, UIApplication> helper)
        {
            BrowseSettings browseSettings = helper.Item1;
            UIApplication uiApp=helper.Item2;
            
            var directoryInfo = new DirectoryInfo(browseSettings.FamiliesLocation);

            var paths = new List<DirectoryInfo>();
            
            paths.Add(directoryInfo);
            // Example: StorageLocation D:\Lib and StorageName Families give D:\Lib\Families.xml,
            // and the families folder's own name is passed next to it.
            return new FamilyReader(uiApp,Path.Combine( browseSettings.StorageLocation,browseSettings.StorageName) + ".xml", GetFamilyPaths(paths),
                directoryInfo .Name,
                browseSettings.FamiliesLocation, browseSettings.Create3DDwf,browseSettings.ExtraFilesLocation);
        }

        


        private HashSet<string> GetFamilyPaths(IEnumerable<DirectoryInfo> directoryInfos)
        {
             HashSet<string> paths = new HashSet<string>();

            // If listing a folder's files is denied, that folder and its whole subtree are
            // skipped. Any other error leaves the file list empty, but the code still recurses
            // into the folder's subfolders.
            directoryInfos.ForEach(di =>
            {
                IEnumerable<FileInfo> files = Enumerable.Empty<FileInfo>();
                try
                {
                    files = di.EnumerateFiles("*.rfa");
                }
                catch (System.UnauthorizedAccessException)
                {
                    return;
                }
                catch (System.Exception)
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
