/*
 * Reads and writes one object of type T as a whole XML file at the path set in the constructor,
 * using XmlSerializer. DeserializeItem returns null on any failure, a missing file or XML that
 * does not fit T included. SerializeItem makes the file's directory first, then reports success as
 * a bool.
 */
namespace RalveDex.Repository.Data.Xml.Implemantations
{
    using Interfaces;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlFullReader<T> : IXmlReader<T> where T : class
    {
        public string XmlFilePath { get; private set; }

        public XmlFullReader(string repositoryPath)
        {
            XmlFilePath = repositoryPath;
        }

        public T DeserializeItem()
        {
            var filePath = XmlFilePath;
            var serializer = new XmlSerializer(typeof(T));

            T item = null;
            try
            {
                using (var fileStream = new FileStream(filePath, System.IO.FileMode.Open))
                {
                    using (var reader = XmlReader.Create(fileStream))
                    {
                        // The as cast gives null instead of throwing when the result is not a T,
                        // and the empty catch below gives null for every other error.
                        item = serializer.Deserialize(reader) as T;
                    }
                }
            }
            catch { }

            return item;
        }
        public bool SerializeItem(T item)
        {
            var filePath = XmlFilePath;

            var serializer = new XmlSerializer(typeof(T));

            // Runs outside the try, so an error while creating the directory reaches the caller
            // instead of giving false.
            CreateDirectoryIfNotExist(XmlFilePath);

            try
            {
                // FileMode.Create overwrites the whole file; an error gives false.
                using (var fileStream = new FileStream(filePath, System.IO.FileMode.Create))
                {
                    serializer.Serialize(fileStream, item);
                }
                return true;
            }
            catch { return false; }
        }

        private void CreateDirectoryIfNotExist(string fullPath)
        {
            // GetDirectoryName strips the file name: C:\Data\s.xml gives C:\Data.
            var directory = System.IO.Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}
