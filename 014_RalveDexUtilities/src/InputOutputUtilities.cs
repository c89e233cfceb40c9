using System.IO;

namespace RalveDex.Utilities
{
    public static partial class InputOutputUtilities
    {
        public static bool FileExists(string path) => !string.IsNullOrEmpty(path) && File.Exists(path);
        /// <summary>Whether the file exists; when it does, the path is given back in full.</summary>
        public static bool FileExists(ref string path)
        {
            if (!FileExists(path)) return false;
            path = Path.GetFullPath(path);
            return true;
        }

        public static bool DirectoryExists(string path) => !string.IsNullOrEmpty(path) && Directory.Exists(path);

        /// <summary>False when there was no file or it could not be deleted.</summary>
        public static bool DeleteFile(string path)
        {
            try
            {
                if (!FileExists(path)) return false;
                File.Delete(path);
                return true;
            }
            catch { return false; }
        }

        public static bool CopyFile(string source, string target)
        {
            try { File.Copy(source, target, true); return true; }
            catch { return false; }
        }
    }
}
