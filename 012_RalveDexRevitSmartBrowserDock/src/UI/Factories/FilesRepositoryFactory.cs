/*
 * Turns a string argument into a new FilesRepository built with that string and a fixed .xml
 * extension, and exposes it as an IRepositoryWithMaybe of strings.
 */
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories;


namespace RalveDex.Revit.SmartBrowserDock.UI.Factories
{
    public class FilesRepositoryFactory : IFactory<IRepositoryWithMaybe<string>, string>
    {
        public IRepositoryWithMaybe<string> Construct(string helper)
        {
            return new FilesRepository(helper, ".xml");
        }
    }
}
