using System;

namespace RalveDex.Utilities.AppDomainUtils
{
    /// <summary>
    /// Settings shared by the add-ins loaded in one host session, kept as AppDomain data (the dock sets the
    /// panel name and language keys).
    /// </summary>
    public static partial class ConfigAppDomain
    {
        public static void SetValue(string code, string value)
        {
            AppDomain.CurrentDomain.SetData(code, value);
        }

        public static string GetValue(string code, string defaultValue)
        {
            return AppDomain.CurrentDomain.GetData(code)?.ToString() ?? defaultValue;
        }

        public static string GetDesiredLanguage(string defaultValue) => GetValue("SmartDockDesiredLanguage", defaultValue);

        public static string GetPanelNameBySmartDock() => GetValue("SmartDockVendorPanelName", "TOOLS 4 BIM");

        public static void SetComponentDisplayName(string name) => SetValue("ComponentDisplayName", name);

        public static string GetComponentDisplayName() => GetValue("ComponentDisplayName", "");
    }
}
