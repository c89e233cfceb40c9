/*
 * Stores, loads and deletes objects of type T as files in one directory, each found by joining a
 * file name to the repository path. Save and Load build a per-file reader from the injected
 * factory and hand it the serialization work. When loading yields null and a default provider was
 * given, Load builds a default object and writes it back to that file.
 */
using System.IO;
using System.Xml.Serialization;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Repository.Data.Xml.Interfaces;

namespace RalveDex.Repository.Repositories.Implementations
{
    public class XmlDirecotoryRepository<T> : IDirectoryRepository<T>
    {
        private IFactory<IXmlReader<T>, string> _xmlReaderFactory;

        private IFactory<T> _defaultSettingsProvider;

        public string RepositoryFullPath { get; private set; }

        public bool Save(string fileName, T configuration)
        {
            return _xmlReaderFactory
                .Construct(Path.Combine(RepositoryFullPath, fileName))
                .SerializeItem(configuration);
        }

        public XmlDirecotoryRepository(string repositoryFullPath, IFactory<IXmlReader<T>, string> xmlReaderFactory)
        {
            RepositoryFullPath = repositoryFullPath;

            _xmlReaderFactory = xmlReaderFactory;
        }

        public XmlDirecotoryRepository(string repositoryFullPath, IFactory<IXmlReader<T>, string> xmlReaderFactory, IFactory<T> defaultSettingsProvider)
            : this(repositoryFullPath, xmlReaderFactory)
        {
            _defaultSettingsProvider = defaultSettingsProvider;
        }

        public T Load(string fileName)
        {
            var configuration = _xmlReaderFactory
                .Construct(Path.Combine(RepositoryFullPath, fileName))
                .DeserializeItem();

            // A null result is returned as is when no default provider was supplied, as with the
            // two-argument constructor.
            if (configuration == null && _defaultSettingsProvider != null)
            {
                configuration = _defaultSettingsProvider.Construct();
                Save(fileName, configuration);
            }

            return configuration;
        }

        public bool Delete(string fileName)
        {
            var filePath = Path.Combine(RepositoryFullPath, fileName);

            if (File.Exists(filePath))
            {
                File.Delete(filePath);

                // Success is judged by rechecking existence after deletion; a file that was never
                // there gives false.
                return !File.Exists(filePath);
            }

            return false;
        }      
    }
}
