/*
 * Resolves the component with id "LI" once per process, in a static constructor, from the package
 * that CurrentPackage loads, together with its installed counterpart, and derives the program data
 * folder from the installed location. Any failure throws; the runtime wraps that in a
 * TypeInitializationException, so every later use of the class fails the same way.
 */
using Ac.Products;
using System;

namespace RalveDex.Revit.SmartBrowserDock
{
    internal class CurrentComponent
    {
        public static Component Component { get; private set; }
        public static InstalledComponent InstalledComponent { get; private set; }
        public static string ProgramDataFolder { get; private set; }

        static CurrentComponent()
        {
            if (CurrentPackage.Package == null)
                throw new Exception(@"Failed to load product information for software 'LI')");

            Component = CurrentPackage.Package.Components.GetComponent("LI");
            InstalledComponent = CurrentPackage.InstalledPackage.InstalledComponents.GetInstalledComponent("LI");

            if (Component is null)
                throw new Exception($"Software '{"LI"}' not found in product '{CurrentPackage.Package.Definition.Id}'");

            if (CurrentPackage.InstalledPackage == null)
                throw new Exception($"Failed to load installed product information for software '{"LI"}'");

            if (InstalledComponent == null)
                throw new Exception($"Installed Software '{"LI"}' not found in product '{CurrentPackage.InstalledPackage.Id}'");

            // The data folder is the Data subfolder of the installed program location, e.g. C:\App
            // gives C:\App\Data.
            ProgramDataFolder = System.IO.Path.Combine(InstalledComponent.ProgramLocation, "Data");
        }
    }
}
