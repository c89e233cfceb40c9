/*
 * Builds a directory filter for a family model from the folder that holds its file and from the
 * model's root folder.
 */
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.Common.Filtering.Filters;
using System.IO;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories
{
    public class DirectoryFilterFactory : IFilterFactory<FamilyModel>
    {
        public ITreeFilter<FamilyModel> Construct(FamilyModel item)
        {
            // Path.GetDirectoryName drops the file name, so C:\Lib\Doors\D1.rfa yields
            // C:\Lib\Doors.
            return new DirectoryFilter<FamilyModel>(Path.GetDirectoryName(item.Path), item.RootFolder);
        }
    }
}
