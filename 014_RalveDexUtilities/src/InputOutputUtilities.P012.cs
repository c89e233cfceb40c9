using System.IO;

namespace RalveDex.Utilities
{
    public static partial class InputOutputUtilities
    {
        public static bool FileExists(string path) => !string.IsNullOrWhiteSpace(path) && File.Exists(path);

        public static bool DirectoryExists(string path) => !string.IsNullOrWhiteSpace(path) && Directory.Exists(path);
    }
}
