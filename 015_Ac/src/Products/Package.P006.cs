// The maker's product framework (Ac.Products): the product definition and what is installed of it.
// No product files are read here: the package lists every component it is asked for, installed
// beside the calling assembly.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Ac.Products
{
    public partial class Parameter
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public partial class ParameterCollection : List<Parameter>
    {
        public string GetValue(string key) => this.FirstOrDefault(p => p.Key == key)?.Value;
    }

    public partial class PackageDefinition
    {
        public string Id { get; set; } = "RalveDex";
    }

    public partial class Component
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
    }

    public partial class ComponentCollection : List<Component>
    {
        public Component GetComponent(string id)
        {
            var c = this.FirstOrDefault(x => x.Id == id);
            if (c == null) Add(c = new Component { Id = id, Name = id, DisplayName = id });
            return c;
        }
    }

    public partial class Package
    {
        public PackageDefinition Definition { get; } = new PackageDefinition();
        public string DisplayName { get; set; } = "RalveDex";
        public ComponentCollection Components { get; } = new ComponentCollection();
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public static Package Load() => new Package();
    }

    public partial class InstalledComponent
    {
        public string Id { get; set; }
        public string ProgramLocation { get; set; }
    }

    public partial class InstalledComponentCollection : List<InstalledComponent>
    {
        internal string Location;
        public InstalledComponent GetInstalledComponent(string id)
        {
            var c = this.FirstOrDefault(x => x.Id == id);
            if (c == null) Add(c = new InstalledComponent { Id = id, ProgramLocation = Location });
            return c;
        }
    }

    public partial class InstalledPackageBase
    {
        public string Id { get; set; }
        public ParameterCollection Parameters { get; } = new ParameterCollection();
        public InstalledComponentCollection InstalledComponents { get; } = new InstalledComponentCollection();
    }

    public static partial class InstalledPackageAnalizer
    {
        public static InstalledPackageBase GetInstalledPackage(Package package, string assemblyPath)
        {
            var installed = new InstalledPackageBase { Id = package.Definition.Id };
            installed.InstalledComponents.Location = Path.GetDirectoryName(assemblyPath);
            return installed;
        }
    }
}
