using System;

namespace RalveDex.Utilities.AppDomainUtils
{
    /// <summary>Settings of the running tool kept in the application domain, so every library of it reads the same.</summary>
    public static partial class ConfigAppDomain
    {
        public static void SetComponentName(string name) => SetValue("ComponentName", name);
        public static string GetComponentName() => GetValue("ComponentName", "");

        public static void InitAppDomain(string language, string productLi, string subProductLi)
        {
            SetValue("SmartDockDesiredLanguage", language);
            SetValue("ApplicationData_ProductLI", productLi);
            SetValue("ApplicationData_SubProductLI", subProductLi);
        }
    }
}
