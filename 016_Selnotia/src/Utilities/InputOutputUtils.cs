using System.IO;

namespace Selnotia.Utilities
{
    public static class InputOutputUtils
    {
        /// <summary>
        /// The folder for downloads; it ends with a separator, since callers append file names to it.
        /// </summary>
        public static string GetTemporaryPath()
        {
            string path = Path.Combine(Path.GetTempPath(), "Selnotia");
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }

        public static bool FileExists(string path) => !string.IsNullOrWhiteSpace(path) && File.Exists(path);

        public static void DeleteFile(string path)
        {
            if (FileExists(path)) File.Delete(path);
        }
    }
}
