/*
 * Reports where the executing assembly's file sits on disk, as Uris. GetAssemblyPath reads the
 * location afresh on every call and caches it, and GetInstallLocation reuses that cache to return
 * the containing folder.
 */
using System;
using System.IO;
using System.Reflection;

namespace Dalsara.plus4revitDock18.Utils
{
    public class CurrentAssemblyUtils
    {
        private static Uri _fullAssemblyPath;
        private static Uri _durlInstallFolder;
        public static Uri GetAssemblyPath()
        {
            _fullAssemblyPath = new Uri(Assembly.GetExecutingAssembly().Location);
            return _fullAssemblyPath;
        }

        public static Uri GetInstallLocation()
        {
            if (_fullAssemblyPath == null)
            {
                GetAssemblyPath();
            }
            // The appended backslash marks the Uri as a folder: C:\Tools\Dock.dll gives C:\Tools\,
            // so relative Uris resolved against it land inside that folder.
            _durlInstallFolder = new Uri(Path.GetDirectoryName(_fullAssemblyPath.LocalPath) + @"\");
            return _durlInstallFolder;
        }
    }
}
