/*
 * Gets a folder's parent by cutting FullName at its last backslash: C:\A\B gives C:\A.
 */
namespace RalveDex.Revit.SmartBrowserDock.Common.Extensions
{
    using System;
    using System.IO;

    public static class DirectoryInfoExtensions
    {
        public static DirectoryInfo GetPrevious(this DirectoryInfo directory)
        {
            var lastIndex = directory.FullName.LastIndexOf('\\');
            return new DirectoryInfo(directory.FullName.Substring(0, lastIndex));
        }
    }
}
