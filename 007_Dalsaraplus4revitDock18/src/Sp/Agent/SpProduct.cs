/*
 * These constants fill the assembly title, description, company and product attributes, and must
 * be const because attribute arguments have to be compile-time constants. The description joins
 * Name, " by " and Vendor.
 */
using System;
using System.Reflection;
using Sp.Agent;

// General Information about an assembly
[assembly: AssemblyTitle(SpProduct.Name)]
[assembly: AssemblyDescription(SpProduct.Name + " by " + SpProduct.Vendor)]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany(SpProduct.Vendor)]
[assembly: AssemblyProduct(SpProduct.Name)]

namespace Sp.Agent
{
    internal static class SpProduct
    {
        public const string Vendor = "PELRELIA";
        public const string Name = "TOOLS 4 BIM";
        public const string Version = "2018";
    }
}
