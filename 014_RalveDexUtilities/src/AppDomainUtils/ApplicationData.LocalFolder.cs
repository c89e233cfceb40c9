using System;
using System.IO;
using System.Xml.Serialization;

namespace RalveDex.Utilities.AppDomainUtils
{
    public static partial class ApplicationData
    {
        /// <summary>The add-in's own data folder under the user's local application data.</summary>
        public static string Folder => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), ConfigAppDomain.GetComponentName());

        /// <summary>Reads an object of the type from an XML file; throws when the file is missing or broken.</summary>
        public static object DeserializeXmlFromPath(Type type, string path)
        {
            using (var stream = File.OpenRead(path)) return new XmlSerializer(type).Deserialize(stream);
        }

        /// <summary>Copies the file into the add-in's data folder under the given name; gives the copy's path.</summary>
        public static string CopyFile2IsolatedStorage(string path, string fileName)
        {
            Directory.CreateDirectory(Folder);
            var target = Path.Combine(Folder, fileName);
            File.Copy(path, target, true);
            return target;
        }
    }
}
