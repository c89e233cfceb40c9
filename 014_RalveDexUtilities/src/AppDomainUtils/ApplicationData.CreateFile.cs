using System;
using System.IO;

namespace RalveDex.Utilities.AppDomainUtils
{
    public static partial class ApplicationData
    {
        /// <summary>
        /// The file's path in the user's application data folder of the current product and sub-product
        /// (AppDomain keys ApplicationData_ProductLI and ApplicationData_SubProductLI); the folder is created.
        /// </summary>
        public static string GetFileName(string fileName, bool createFile)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                ConfigAppDomain.GetValue("ApplicationData_ProductLI", ""), ConfigAppDomain.GetValue("ApplicationData_SubProductLI", ""));
            Directory.CreateDirectory(folder);
            var path = Path.Combine(folder, fileName);
            if (createFile && !File.Exists(path)) File.Create(path).Dispose();
            return path;
        }
    }
}
