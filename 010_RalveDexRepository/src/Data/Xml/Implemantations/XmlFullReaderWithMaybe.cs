/*
 * Reads and writes XML files of type T at a path given on each call, returning reads as Maybe so
 * that callers test for a value instead of null. DeserializeItems runs DeserializeItem over many
 * paths and keeps only the files that read. A missing file, a read error and a null result all
 * become None. SerializeItem overwrites the target and swallows every error.
 */
namespace RalveDex.Repository.Data.Xml.Implemantations
{
    using Interfaces;
    using RalveDex.CollectionExtensions;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlFullReaderWithMaybe<T> : IXmlReaderWithMaybe<T> where T : class
    {
        public XmlFullReaderWithMaybe(string repositoryPath)
        {
            RepositoryPath = repositoryPath;
        }

        public string RepositoryPath { get; private set; }

        public List<T> DeserializeItems(IEnumerable<string> fullPaths)
        {
            List<T> configurations = new List<T>();

            foreach (var filePath in fullPaths)
            {
                // Do adds only when the Maybe holds a value, so skipped files make the list
                // shorter than fullPaths.
                DeserializeItem(filePath).Do(c => { configurations.Add(c); });
            }

            return configurations;
        }

        public Maybe<T> DeserializeItem(string fullPath)
        {
            var filePath = fullPath;

            if (!System.IO.File.Exists(filePath))
            {
                return Maybe<T>.None();
            }

            var serializer = new XmlSerializer(typeof(T));

            T item = null;
            try
            {
                // Read-only access with FileShare.ReadWrite lets the file be read while another
                // process holds it open for writing.
                using (var fileStream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    using (var reader = XmlReader.Create(fileStream))
                    {
                        item = serializer.Deserialize(reader) as T;
                    }
                }
            }
            catch { }

            // After a failed read, item is still null, and Some(null) returns None.
            return Maybe<T>.Some(item);
        }
        public void SerializeItem(T item, string fullPath)
        {
            var filePath = fullPath;

            var serializer = new XmlSerializer(typeof(T));

            // The directory created is the one holding RepositoryPath; the directory of fullPath
            // is not created here.
            CreateDirectoryIfNotExist(RepositoryPath);

            try
            {
                // Any error while writing is swallowed, and the caller gets no result to check.
                using (var fileStream = new FileStream(filePath, System.IO.FileMode.Create))
                {
                    serializer.Serialize(fileStream, item);
                }
            }
            catch { }
        }

        private void CreateDirectoryIfNotExist(string fullPath)
        {
            var directory = System.IO.Path.GetDirectoryName(fullPath);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
        }
    }
}
