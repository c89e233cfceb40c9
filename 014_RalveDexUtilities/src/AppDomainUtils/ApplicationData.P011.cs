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

        /// <summary>Writes the object as XML, making the folder when it is missing.</summary>
        public static void SerializeXmlWithPath(object value, string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            using (var stream = File.Create(path)) new XmlSerializer(value.GetType()).Serialize(stream, value);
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
