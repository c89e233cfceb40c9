// Stands in for Ac.Products (the maker's product/install information and licence client, not available).
// The package definition is the file Package.xml the install ships beside the add-in assembly; the
// installed package is the folder the add-in is loaded from. The licence manager always refuses.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Ac.Products
{
    public partial class Definition
    {
        [XmlAttribute] public string Id { get; set; }
        [XmlAttribute] public string Name { get; set; }
    }

    public partial class Component
    {
        public Definition Definition { get; set; }
        public string DisplayName => Definition?.Name;
    }

    /// <summary>An install argument (key and value) of an installed package.</summary>
    public partial class Parameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public partial class ParameterCollection : List<Parameter>
    {
        public string GetValue(string key) => this.FirstOrDefault(p => p.Key == key)?.Value;
    }

    public partial class ComponentCollection : List<Component>
    {
        public Component GetComponent(string id) => this.FirstOrDefault(c => c.Definition?.Id == id);
    }

    [XmlRoot("Package")]
    public partial class Package
    {
        public Definition Definition { get; set; }
        public string DisplayName => Definition?.Name;
        public string Language { get; set; } = "en";
        public ParameterCollection Parameters { get; set; } = new ParameterCollection();
        public ComponentCollection Components { get; set; } = new ComponentCollection();

        /// <summary>Null when the calling add-in's folder holds no readable Package.xml.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Package Load() => Load(Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "Package.xml"));

        public static Package Load(string path)
        {
            try
            {
                using (var stream = File.OpenRead(path))
                    return (Package)new XmlSerializer(typeof(Package)).Deserialize(stream);
            }
            catch
            {
                return null;
            }
        }
    }

    public partial class InstalledComponent
    {
        public Component Component { get; set; }
        public string ProgramLocation { get; set; }
    }

    public partial class InstalledComponentCollection : List<InstalledComponent>
    {
        public InstalledComponent GetInstalledComponent(string id) => this.FirstOrDefault(c => c.Component?.Definition?.Id == id);
    }

    public partial class InstalledPackageBase
    {
        public string Id { get; set; }
        public string Language { get; set; }
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public InstalledComponentCollection InstalledComponents { get; } = new InstalledComponentCollection();
    }

    public static partial class InstalledPackageAnalizer
    {
        /// <summary>Every component of the package is installed in the folder of the given assembly; null when that file is missing.</summary>
        public static InstalledPackageBase GetInstalledPackage(Package package, string assemblyLocation)
        {
            if (package == null || !File.Exists(assemblyLocation)) return null;
            var installed = new InstalledPackageBase { Id = package.Definition?.Id, Language = package.Language };
            installed.InstalledComponents.AddRange(package.Components.Select(c => new InstalledComponent { Component = c, ProgramLocation = Path.GetDirectoryName(assemblyLocation) }));
            return installed;
        }
    }
}

namespace Ac.Products.Licence
{
    public static partial class Manager
    {
        /// <summary>The licence server cannot be reached here: every check is refused.</summary>
        public static bool CheckLicence(Package package, InstalledPackageBase installedPackage, string componentId) => false;
    }
}
