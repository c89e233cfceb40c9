using System;
using Ac.Products;
using Autodesk.Revit.UI;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.Extentions.Licencing
{
    public static class LicencingManager
    {
        /// <summary>
        /// Runs a tool whose body the code-protection runtime holds; when the runtime refuses
        /// (no licence), the user is told why in the host's message box and nothing runs.
        /// </summary>
        public static void LaunchProtectedTool(Action tool)
        {
            try
            {
                tool();
            }
            catch (UnauthorizedAccessException e)
            {
                TaskDialog.Show(ConfigAppDomain.GetComponentDisplayName(), e.Message);
            }
        }
    }
}

namespace RalveDex.Revit.Extentions.Nlm
{
    /// <summary>The licence check of a component of a package (the maker's licence manager).</summary>
    public static class Nl
    {
        public static bool CheckLicence(Package package, InstalledPackageBase installedPackage, Component component, string componentId) =>
            Ac.Products.Licence.Manager.CheckLicence(package, installedPackage, componentId);

        /// <summary>Restarts the licence's idle timer after a use (no licence is held here, so there is none).</summary>
        public static void ResetTimer(Package package) { }
    }
}
