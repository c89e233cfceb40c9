using System;
using System.Linq;
using System.Reflection;

namespace Selnotia.Utilities
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// The first concrete type of the assembly that implements T, or null.
        /// </summary>
        public static Type GetInterfaceImplementations<T>(Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            return types.FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
        }

        /// <summary>
        /// An instance method of T by name, public or not.
        /// </summary>
        public static MethodInfo GetMethod<T>(string name)
        {
            return typeof(T).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
    }
}
