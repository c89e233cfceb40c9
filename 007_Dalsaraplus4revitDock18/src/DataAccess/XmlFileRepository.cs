/*
 * Keeps one object of type T in a single XML file at a fixed path, behind the repository
 * interface. Load deserializes the whole file, and any exception while reading gives an empty
 * Maybe, so a missing or unreadable file is not treated as an error. Save creates the folder and
 * then writes the file. Delete removes the file.
 */
using System.Collections.Generic;
using System.IO;
using Dalsara.plus4revitDock18.DataAccess.Interfaces;
using Selnotia.Common;
using Selnotia.Utilities;

namespace Dalsara.plus4revitDock18.DataAccess
{
    /// <summary>
    /// One item kept in one XML file; the name is not used.
    /// </summary>
    public class XmlFileRepository<T> : IRepository<T> where T : class
    {
        private readonly string _path;

        public XmlFileRepository(string path)
        {
            _path = path;
        }

        /// <summary>
        /// The name argument is ignored, so this list comes from the one file's result.
        /// </summary>
        public List<T> Load() => new List<T>(Load(null));

        public Maybe<T> Load(string name)
        {
            try
            {
                return Maybe<T>.Some(XmlSerializerUtils.DeserializeXmlFromPath(typeof(T), _path) as T);
            }
            catch
            {
                return Maybe<T>.None();
            }
        }

        public void Delete(T item)
        {
            if (File.Exists(_path)) File.Delete(_path);
        }

        public void Save(T item)
        {
            // CreateDirectory does nothing when the folder already exists. It is needed before the
            // first save into a fresh folder.
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            XmlSerializerUtils.SerializeXml(item, _path);
        }
    }
}
