/*
 * Registry and folder cleanup for the dock's apps. Each app has a key, named by its GUID, under a
 * path built from fixed segments plus a host version. RegistryUtils opens or creates these keys
 * and gives null, with the error text where it takes one, instead of throwing.
 * UninstallAppController deletes app keys under a caller-given path, using the machine hive for
 * ProgramData installs and the user hive otherwise, and removes stale version folders from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace Ac.Dock.AppRemover.Model
{
    /// <summary>
    /// The registry path of the dock's apps: Software\Owner\LauncherName\Apps\RevitVersion\AppGUID.
    /// </summary>
    public static class RegistyConstants
    {
        public const string Software = "Software";
        public const string Owner = "Ixvira";
        public const string LauncherName = "SmartRevit";
        public const string Apps = "Apps";
        public const string RevitVersion = "2018";
        /// <summary>
        /// The same segments GetAppsRegistryKey joins, here with the fixed version instead of a
        /// passed one.
        /// </summary>
        public const string PathToKeys = Software + "\\" + Owner + "\\" + LauncherName + "\\" + Apps + "\\" + RevitVersion;
    }

    public enum InstallResult
    {
        Success = 0,
        Failure = 1
    }
}

namespace Ac.Dock.AppRemover.Utils
{
    using Ac.Dock.AppRemover.Model;

    public static class RegistryUtils
    {
        public static RegistryKey GetBaseRegisterKey(RegistryHive hive)
        {
            // Default view: a 32-bit process on 64-bit Windows sees the redirected registry view.
            return RegistryKey.OpenBaseKey(hive, RegistryView.Default);
        }

        /// <summary>
        /// Opens the subkey, creating it when absent; null with the error text on failure.
        /// </summary>
        public static RegistryKey RetrieveCreateRegisterKey(RegistryKey parent, string name, bool writable, ref string errorMessage)
        {
            try
            {
                // OpenSubKey gives null when the key is absent, and only then is it created.
                return parent.OpenSubKey(name, writable) ?? parent.CreateSubKey(name);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        public static string RetrieveRegisterValue(RegistryKey key, string name)
        {
            // A missing key or value gives null; other value kinds come back as their ToString
            // text.
            return key?.GetValue(name)?.ToString();
        }

        public static void CreateUpdateValueKey(RegistryKey key, string name, string value)
        {
            // Null is stored as an empty string.
            key.SetValue(name, value ?? "");
        }

        /// <summary>
        /// The key of the apps of one Revit version; created when writable.
        /// </summary>
        public static RegistryKey GetAppsRegistryKey(RegistryHive hive, string revitVersion, bool writable, ref string errorMessage)
        {
            try
            {
                string path = string.Join("\\", RegistyConstants.Software, RegistyConstants.Owner, RegistyConstants.LauncherName, RegistyConstants.Apps, revitVersion);
                var baseKey = GetBaseRegisterKey(hive);
                // Read-only callers never create the path and get null when it is absent.
                return writable ? baseKey.CreateSubKey(path) : baseKey.OpenSubKey(path);
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        public static RegistryKey GetAppRegistryKey(RegistryHive hive, string revitVersion, string appGuid, bool writable)
        {
            string error = "";
            var appsKey = GetAppsRegistryKey(hive, revitVersion, writable, ref error);
            if (appsKey == null) return null;
            // As above for the app's own GUID key: writable creates it, read-only gives null when
            // it is absent.
            return writable ? appsKey.CreateSubKey(appGuid) : appsKey.OpenSubKey(appGuid);
        }
    }
}

namespace Ac.Dock.AppRemover.Controllers
{
    using Ac.Dock.AppRemover.Model;
    using Ac.Dock.AppRemover.Utils;

    public class UninstallAppController
    {
        /// <summary>
        /// Deletes the keys of the given apps under the key the path segments name, in the
        /// machine hive for ProgramData installs, else the user's. Errors come back as Failure.
        /// </summary>
        public InstallResult DeleteRegistryInformation(bool showErrors, bool installedInProgramData, List<string> appGuids, List<string> registryKeysBases)
        {
            try
            {
                var hive = installedInProgramData ? RegistryHive.LocalMachine : RegistryHive.CurrentUser;
                // Segments are joined with backslashes; the key is opened writable so subkeys can
                // be deleted.
                using (var appsKey = RegistryUtils.GetBaseRegisterKey(hive).OpenSubKey(string.Join("\\", registryKeysBases), true))
                {
                    // An absent parent key counts as Failure.
                    if (appsKey == null) return InstallResult.Failure;
                    foreach (var guid in appGuids)
                    {
                        // With throwOnMissingSubKey false, unknown GUIDs are skipped; an access
                        // error ends the loop as Failure, and earlier deletions stay done.
                        appsKey.DeleteSubKeyTree(guid, false);
                    }
                }
                return InstallResult.Success;
            }
            catch
            {
                return InstallResult.Failure;
            }
        }

        /// <summary>
        /// Removes the version folders of an app, under root\toolsFolder\revitVersion\appName and
        /// the same under the alternative tools folder, other than the current version's.
        /// </summary>
        public static void GetOlderVersionFoldersAndRemove(string rootFolder, string toolsFolder, string revitVersion, string appName, string currentVersion, string alternativeToolsFolder)
        {
            // The same sweep runs under both tools folders; blank names are skipped.
            foreach (var folder in new[] { toolsFolder, alternativeToolsFolder })
            {
                if (string.IsNullOrWhiteSpace(folder)) continue;
                string appFolder = Path.Combine(rootFolder, folder, revitVersion, appName);
                if (!Directory.Exists(appFolder)) continue;
                foreach (var versionFolder in Directory.GetDirectories(appFolder))
                {
                    // Folder names are compared exactly. With current "1.2", the folder 1.2 stays
                    // and 1.1 and 1.0 go; a folder that can't be deleted is left and the loop goes
                    // on.
                    if (Path.GetFileName(versionFolder) != currentVersion)
                    {
                        try
                        {
                            Directory.Delete(versionFolder, true);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
    }
}
