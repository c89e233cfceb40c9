using System;

namespace RalveDex.Utilities.AppDomainUtils
{
    /// <summary>Settings of the running tool kept in the application domain, so every library of it reads the same.</summary>
    public static partial class ConfigAppDomain
    {
        public static void SetValue(string code, string value)
        {
            try { AppDomain.CurrentDomain.SetData(code, value); } catch { }
        }

        public static string GetValue(string code, string defaultValue) =>
            AppDomain.CurrentDomain.GetData(code)?.ToString() ?? defaultValue;

        public static void SetComponentName(string name) => SetValue("ComponentName", name);
        public static string GetComponentName() => GetValue("ComponentName", "");
        public static string GetComponentDisplayName() => GetValue("ComponentDisplayName", GetComponentName());
        public static string GetDesiredLanguage(string defaultValue) => GetValue("DesiredLanguage", defaultValue);

        public static void InitAppDomain(string language, string productLi, string subProductLi)
        {
            SetValue("DesiredLanguage", language);
            SetValue("ApplicationData_ProductLI", productLi);
            SetValue("ApplicationData_SubProductLI", subProductLi);
        }
    }
}
