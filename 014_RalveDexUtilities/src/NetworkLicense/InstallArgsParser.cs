using System.Collections.Generic;
using Ac.Products;

namespace RalveDex.Revit.NetworkLicense.Classes
{
    /// <summary>The install arguments of an installed package (key/value pairs such as CompanyXmlPath).</summary>
    public partial class InstallArgsParser
    {
        public List<Parameter> Parameters { get; }

        public InstallArgsParser(InstalledPackageBase installedPackage)
        {
            Parameters = installedPackage?.Parameters ?? new List<Parameter>();
        }
    }
}
