using System;

namespace Selnotia.MsiAppInstaller.Models
{
    public static class ConstantsModel
    {
        /// <summary>
        /// The dock's folder, ending with a separator; the MSI extractor lies in it.
        /// </summary>
        public static Uri InstallFolder { get; set; }

        public static Uri AssemblyPath { get; set; }
    }

    /// <summary>
    /// A tool package to install.
    /// </summary>
    public class App
    {
        public string Name { get; set; }
        public string File { get; set; }
        public string FinalLocation { get; set; }
        public string Url { get; set; }
        public bool IncludeInFavoriteToolsTab { get; set; } = true;
        public bool IncludeInRibbonMenu { get; set; }
    }
}
