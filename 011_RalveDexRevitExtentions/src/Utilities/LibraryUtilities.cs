using System.IO;
using Ac.Products;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static partial class LibraryUtilities
    {
        /// <summary>The family library the component installs: the "Library" folder of its program location.</summary>
        public static string GetInstalledLibraryLocation(InstalledComponent installedComponent) => Path.Combine(installedComponent.ProgramLocation, "Library");
    }

    /// <summary>Whether the add-ins check that the current package and host software are installed.</summary>
    public static partial class CheckCurrentPackageAndSoftware
    {
        public static bool CheckIfInstalled { get; set; } = true;
    }
}
