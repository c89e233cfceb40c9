using System.Reflection;
using System.Runtime.CompilerServices;

namespace Selnotia.Utilities
{
    public static class AssemblyAttributeUtils
    {
        /// <summary>
        /// The version of the assembly that asks.
        /// </summary>
        public static string AssemblyVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Assembly.GetCallingAssembly().GetName().Version.ToString(); }
        }
    }
}
