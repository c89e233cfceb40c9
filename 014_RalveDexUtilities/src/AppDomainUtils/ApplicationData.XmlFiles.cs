using System;
using System.IO;
using System.Xml.Serialization;

namespace RalveDex.Utilities.AppDomainUtils
{
    /// <summary>
    /// Files of the tool in the user's application data folder (product\subproduct, by default the
    /// ones set in ConfigAppDomain), written and read with XmlSerializer.
    /// </summary>
    public static partial class ApplicationData
    {
        public enum FileExistsAction { Add, Create, Overwrite, Move, AlwaysOverwriteFile }

        public static string GetFolderPath() =>
            GetFolderPath(ConfigAppDomain.GetValue("ApplicationData_ProductLI", ""), ConfigAppDomain.GetValue("ApplicationData_SubProductLI", ""));

        public static string GetFolderPath(string product, string subProduct)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), product ?? "", subProduct ?? "");
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetFileName(string fileName) => GetFileName(fileName, FileExistsAction.Add);

        /// <summary>Create makes an empty file when none is there; Overwrite deletes the one there; Move renames it to .bak; AlwaysOverwriteFile leaves it to be overwritten.</summary>
        public static string GetFileName(string fileName, FileExistsAction action)
        {
            // names may hold subfolders (Windows separators too); their folders are made
            var path = Path.Combine(GetFolderPath(), fileName.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            if (action == FileExistsAction.Create && !File.Exists(path)) File.Create(path).Dispose();
            else if (action == FileExistsAction.Overwrite && File.Exists(path)) File.Delete(path);
            else if (action == FileExistsAction.Move && File.Exists(path)) { File.Delete(path + ".bak"); File.Move(path, path + ".bak"); }
            return path;
        }

        public static bool CheckWritePermissionsInApplicationDataFolder(string folder)
        {
            try
            {
                var probe = Path.Combine(folder, Guid.NewGuid().ToString("N") + ".tmp");
                File.WriteAllText(probe, "");
                File.Delete(probe);
                return true;
            }
            catch { return false; }
        }

        public static void SerializeXml(object item, string fileName) => SerializeXmlWithPath(item, GetFileName(fileName));

        public static void SerializeXml(object item, string fileName, string product, string subProduct) =>
            SerializeXmlWithPath(item, Path.Combine(GetFolderPath(product, subProduct), fileName));

        public static void SerializeXmlWithPath(object item, string path)
        {
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            using (var writer = new StreamWriter(path, false))
                new XmlSerializer(item.GetType()).Serialize(writer, item);
        }

        public static object DeserializeXml(Type type, string fileName) => DeserializeXmlFromPath(type, GetFileName(fileName), true);

        public static object DeserializeXml(Type type, string fileName, string product, string subProduct) =>
            DeserializeXmlFromPath(type, Path.Combine(GetFolderPath(product, subProduct), fileName), true);

        /// <summary>Null when the file is missing; a file that does not read throws unless catchErrors is set.</summary>
        public static object DeserializeXmlFromPath(Type type, string path, bool catchErrors)
        {
            if (!File.Exists(path)) return null;
            try
            {
                using (var reader = new StreamReader(path))
                    return new XmlSerializer(type).Deserialize(reader);
            }
            catch when (catchErrors) { return null; }
        }
    }
}
