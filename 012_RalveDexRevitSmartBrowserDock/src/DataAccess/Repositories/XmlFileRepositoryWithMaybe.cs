namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
    using RalveDex.Repository.Repositories.Interfaces;
    using RalveDex.CollectionExtensions;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;
    using RalveDex.Repository.Data.Xml.Interfaces;

    /// <summary>
    /// Repository over a single file; the path is both the store and the only item.
    /// </summary>
    public class XmlFileRepositoryWithMaybe<T> : IRepositoryWithMaybe<T>
    {
        private IXmlReaderWithMaybe<T> _xmlReader;

        public XmlFileRepositoryWithMaybe(string repositoryFullPath, IXmlReaderWithMaybe<T> xmlReader)
        {
            RepositoryFullPath = repositoryFullPath;
            _xmlReader = xmlReader;
        }

        public string RepositoryFullPath { get; private set; }

        public List<T> Get()
        {
            // The id passed is ignored by Get(id), so this gives a list of zero or one item.
            return Get(Path.GetFileNameWithoutExtension(RepositoryFullPath)).ToList();
        }

        /// <summary>
        /// The id is not used; the item always comes from RepositoryFullPath.
        /// </summary>
        public Maybe<T> Get(string id)
        {
            return _xmlReader.DeserializeItem(RepositoryFullPath);
        }
        
        public void Delete(T configuration)
        {
            // Uses RepositoryFullPath as is, the same path that reads and saves use.
            var filePath = RepositoryFullPath;

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        public void Save(T configuration)
        {
            _xmlReader.SerializeItem(configuration, RepositoryFullPath);
        }
    }

}
