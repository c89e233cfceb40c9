/*
 * Keeps one settings object of type T in an XML file, reading and writing through an IXmlReader
 * and falling back to factory defaults. When nothing can be read, Load saves the defaults at once,
 * so later loads read them from the file.
 */
namespace RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories
{
    using System.IO;
    using RalveDex.Repository.Repositories.Interfaces;
    using RalveDex.Repository.Data.Factory.Interfaces;
    using System.Xml.Serialization;
    using RalveDex.Repository.Data.Xml.Interfaces;

    public class XmlFileRepository<T> : IRepository<T>
    {
        private IXmlReader<T> _xmlReader;
        private IFactory<T> _defaultSettingsProvider;
        public string RepositoryFullPath { get; private set; }

        public void Save(T configuration)
        {
            _xmlReader.SerializeItem(configuration);
        }
        public XmlFileRepository(string repositoryFullPath, IXmlReader<T> xmlReader, IFactory<T> defaultSettingsProvider)
        {
            RepositoryFullPath = repositoryFullPath;

            _xmlReader = xmlReader;
            _defaultSettingsProvider = defaultSettingsProvider;
        }

        public T Load()
        {
            var settings = _xmlReader.DeserializeItem();

            if (settings == null)
            {
                // Any null from the reader is handled the same way, whether the file is missing or
                // unreadable, and Save then writes the defaults through the same reader.
                settings = _defaultSettingsProvider.Construct();
                Save(settings);
            }

            return settings;
        }

        public void Delete()
        {
            // RepositoryFullPath is set apart from the reader's own path, so Delete removes the
            // saved file only when both were given the same path.
            if (File.Exists(RepositoryFullPath))
            {
                File.Delete(RepositoryFullPath);
            }
        }
    }

}
