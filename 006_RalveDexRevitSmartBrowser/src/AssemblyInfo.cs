using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyCompany("Example Software, Inc.")]
[assembly: AssemblyCopyright("")]

[assembly: AssemblyProduct("Schedule Browser")]

[assembly: ComVisible(false)]

[assembly: AssemblyConfiguration("")]
[assembly: AssemblyDescription("Schedule Browser for Revit")]
[assembly: AssemblyFileVersion("19.7.2.5")]
[assembly: AssemblyTitle("Schedule Browser")]
[assembly: AssemblyTrademark("")]
[assembly: AssemblyVersion("1.0.1.0")]
