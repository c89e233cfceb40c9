/*
 * Wraps one file so it can be deleted or copied beside itself, with failures reported through the
 * return value instead of an exception.
 */
using System.IO;

namespace RalveDex.Revit.SmartBrowserDock.Common
{
    public class FileManager
    {
        private FileInfo _fileInfo;

        public FileManager(FileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        public bool Delete()
        {
            try
            {
                File.Delete(_fileInfo.FullName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string MakeCopy(string prefix)
        {
            // The copy goes in the same directory with the prefix placed before the base name; for
            // example, prefix "old_" on dir\wall.rfa gives dir\old_wall.rfa.
            var fullPathToCopy = Path.Combine(_fileInfo.DirectoryName, prefix + Path.GetFileNameWithoutExtension(_fileInfo.Name)) + _fileInfo.Extension;
            try
            {
                // File.Copy without overwrite throws when the target already exists, so an
                // existing copy gives null.
                File.Copy(_fileInfo.FullName, fullPathToCopy);
                return fullPathToCopy;
            }
            catch
            {
                return null;
            }
        }
    }
}
