/*
 * Shares a few string settings through named data slots of the current AppDomain, so any code in
 * that AppDomain can read what another part wrote without a direct reference. SetValue and
 * GetValue wrap SetData and GetData and swallow every exception. The typed setters substitute a
 * fixed fallback for null, empty or whitespace input before writing.
 */
using System;

namespace Dalsara.plus4revitDock18.Utils
{
    public class ConfigAppDomain
    {
        public static string SmartDockVendorPanelNameDomainKey = "SmartDockVendorPanelName";
        public static string DesiredLanguageDomainKey = "SmartDockDesiredLanguage";
        public static string SmartDockVendorDomainKey = "SmartDockVendorDomainValue";

        public static void SetValue(string code, string value)
        {
            try
            {
                AppDomain.CurrentDomain.SetData(code, value);
            }
            catch { }
        }

        /// <summary>
        /// Returns the slot's ToString(), so non-string data comes back as text. An unset slot or
        /// any exception yields defaulValue; for example, GetValue("missing", "en") gives "en".
        /// </summary>
        public static string GetValue(string code, string defaulValue)
        {
            try
            {
                var value = AppDomain.CurrentDomain.GetData(code);
                if (value != null)
                {
                    return value.ToString();
                }
                return defaulValue;
            }
            catch { }
            return defaulValue;
        }

        public static void SetDesiredLanguage(string twoLetterIsoLanguage)
        {
            // Null, empty or whitespace input is stored as "en" rather than left blank.
            if (string.IsNullOrWhiteSpace(twoLetterIsoLanguage))
            {
                twoLetterIsoLanguage = "en";
            }
            ConfigAppDomain.SetValue(ConfigAppDomain.DesiredLanguageDomainKey, twoLetterIsoLanguage);
        }

        public static void SetSmartDockVendorPanelName(string panelName)
        {
            // A blank panel name is replaced with a fixed default label before it is stored.
            if (string.IsNullOrWhiteSpace(panelName))
            {
                panelName = "TOOLS 4 BIM";
            }
            ConfigAppDomain.SetValue(ConfigAppDomain.SmartDockVendorPanelNameDomainKey, panelName);
        }

        public static string GetDesiredLanguage(string defaultValue)
        {
            return ConfigAppDomain.GetValue(ConfigAppDomain.DesiredLanguageDomainKey, defaultValue);
        }

        public static void SetDockVendorDomainValue(string owner)
        {
            // A blank owner is replaced with a fixed default owner string before it is stored.
            if (string.IsNullOrWhiteSpace(owner))
            {
                owner = "ZALTEZA";
            }
            ConfigAppDomain.SetValue(ConfigAppDomain.SmartDockVendorDomainKey, owner);
        }
    }
}
