using System;
using System.Reflection;
using Ac.Products;

namespace RalveDex.Revit.SmartBrowser
{
    /// <summary>Short component code of this add-in.</summary>
    static class CurrentComponentId
    {
        public const string Id = "SB";
    }

    /// <summary>Loads the package definition and the matching installed package once per application domain.</summary>
    internal class CurrentPackage
    {
        public static Package Package { get; private set; }
        public static InstalledPackageBase InstalledPackage { get; private set; }

        static CurrentPackage()
        {
            Package = Package.Load();
            if (Package is null)
                throw new Exception($"Failed to load product information for software '{CurrentComponentId.Id}'");
            InstalledPackage = InstalledPackageAnalizer.GetInstalledPackage(Package, Assembly.GetExecutingAssembly().Location);
            if (InstalledPackage == null)
                throw new Exception($"Failed to load installed product information for software '{CurrentComponentId.Id}'");
        }
    }

    /// <summary>Resolves this add-in's component and its install once.</summary>
    internal class CurrentComponent
    {
        public static Component Component { get; private set; }
        public static InstalledComponent InstalledComponent { get; private set; }

        static CurrentComponent()
        {
            Component = CurrentPackage.Package.Components.GetComponent(CurrentComponentId.Id);
            InstalledComponent = CurrentPackage.InstalledPackage.InstalledComponents.GetInstalledComponent(CurrentComponentId.Id);
            if (Component is null || InstalledComponent == null)
                throw new Exception($"Software '{CurrentComponentId.Id}' not found in product '{CurrentPackage.Package.Definition.Id}'");
        }
    }
}
