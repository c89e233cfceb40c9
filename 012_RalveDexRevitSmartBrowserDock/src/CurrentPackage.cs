/*
 * Loads the package description once, in a static constructor, and finds the installed package
 * that matches the running assembly's location, throwing if either is missing.
 */
using System;
using System.Reflection;
using Ac.Products;
using Ac.Products.Licence;

namespace RalveDex.Revit.SmartBrowserDock
{
    internal class CurrentPackage
    {
        public static Package Package { get; private set; }
        public static InstalledPackageBase InstalledPackage { get; private set; }

        /// <summary>
        /// Reading Package first runs the static constructor, so this call can throw instead of
        /// returning false.
        /// </summary>
        public static bool CheckLicence()
        {
            return Manager.CheckLicence(Package, InstalledPackage, "LI");
        }

        static CurrentPackage()
        {
            Package = Package.Load();

            if (Package is null)
                throw new Exception(@"Failed to load product information for software 'LI')");

            InstalledPackage = InstalledPackageAnalizer.GetInstalledPackage(Package, Assembly.GetExecutingAssembly().Location);

            if (InstalledPackage == null)
                throw new Exception(@"Failed to load installed product information for software 'LI')");
        }
    }
}
