/*
 * Deletes a file only if it exists, so a missing file is no error.
 */
using System.IO;

namespace Selnotia.Dock.IOLayer
{
    public static class IOUtils
    {
        public static void DeleteFile(string path)
        {
            if (File.Exists(path)) File.Delete(path);
        }
    }
}
