/*
 * Builds packages for the installer tests and sets up the environment they run in. The static
 * constructor runs before any member is used. It creates a fresh Root, points XDG_CONFIG_HOME at
 * Root/appdata, and sets ConstantsModel.InstallFolder to the test binaries folder. Pack writes a
 * zip with an .msi name that holds Property.idt, an .addin manifest, a dll copied from the
 * binaries and the serialized description. Install instead puts the dll and description in a
 * folder and registers them for the current user. AppKey and Unregister open and delete those
 * per-GUID registry keys so tests can check them and clean up.
 */
using System;
using System.IO;
using System.IO.Compression;
using Microsoft.Win32;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.Utilities;

namespace Tests
{
    /// <summary>
    /// Packed test tools in the stand-in package form (a zip with Property.idt) and a private
    /// AppData folder for the dock's files.
    /// </summary>
    public static class Part001Package
    {
        /// <summary>
        /// The GUID in N form has no hyphens. Each run gets its own folder, so packages and .dtx
        /// files from separate runs do not mix.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "p007tests-" + Guid.NewGuid().ToString("N"));
        public static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;

        static Part001Package()
        {
            Directory.CreateDirectory(Root);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "appdata"));
            // The trailing slash makes a Uri resolve relative names inside the folder. Against a
            // base of .../bin, x.dll gives .../x.dll, but against .../bin/ it gives .../bin/x.dll.
            ConstantsModel.InstallFolder = new Uri(Bin.EndsWith("/") ? Bin : Bin + "/");
        }

        /// <summary>
        /// RevitVersion and the commerce type are the same for every description; only the four
        /// arguments vary.
        /// </summary>
        public static AppDescription Description(string guid, string shortName, string name, string version) =>
            new AppDescription { AppGUID = guid, AppShortName = shortName, AppName = name, Version = version, RevitVersion = "2018", AppCommerceType = AppCommercialType.Commercial };

        /// <summary>
        /// A package holding Tool/short.addin naming ./short.dll (or the given assembly), the dll and its .dtx description.
        /// </summary>
        public static string Pack(string folder, AppDescription app, string assembly = null)
        {
            Directory.CreateDirectory(folder);
            // The name is short name, underscore, version and .msi, e.g. Reader_3.1.0.msi, even
            // though the content is a zip archive.
            string msi = Path.Combine(folder, app.AppShortName + "_" + app.Version + ".msi");
            using (var zip = ZipFile.Open(msi, ZipArchiveMode.Create))
            {
                // Property.idt holds tab-separated name/value rows, one per line. ProductName and
                // ProductVersion are the rows the reading tests expect back.
                Write(zip, "Property.idt", "ProductName\t" + app.AppName + "\nProductVersion\t" + app.Version + "\n");
                // With a null assembly the manifest names ./short.dll, so the relative prefix is
                // the default. Callers pass a bare name to get the other form.
                Write(zip, "Tool/" + app.AppShortName + ".addin", "<RevitAddIns><AddIn Type=\"Command\"><Assembly>" + (assembly ?? "./" + app.AppShortName + ".dll") + "</Assembly></AddIn></RevitAddIns>");
                zip.CreateEntryFromFile(Path.Combine(Bin, "Prism.dll"), "Tool/" + app.AppShortName + ".dll");
                // CreateEntryFromFile copies from a path on disk, so the description is first
                // serialized to a uniquely named scratch file under Root.
                string dtx = Path.Combine(Root, Guid.NewGuid() + ".dtx");
                XmlSerializerUtils.SerializeXml(app, dtx);
                zip.CreateEntryFromFile(dtx, "Tool/" + app.AppShortName + ".dtx");
            }
            return msi;
        }

        /// <summary>
        /// An installed tool: its dll and description in the folder, registered for the user.
        /// </summary>
        public static void Install(string folder, AppDescription app)
        {
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Bin, "Prism.dll"), Path.Combine(folder, app.AppShortName + ".dll"), true);
            XmlSerializerUtils.SerializeXml(app, Path.Combine(folder, app.AppShortName + ".dtx"));
            // Called only after both the dll and the .dtx are in the folder; the registry entry is
            // built from what this call returns.
            var read = Selnotia.MsiAppInstaller.Utils.PackageReadUtils.ReadAppForDeployment(Path.Combine(folder, app.AppShortName + ".dll"), null);
            new Selnotia.MsiAppInstaller.Services.RegisterAppToRegistryController().RegisterApp(read);
        }

        /// <summary>
        /// Returns null when no key exists for the GUID. The caller owns the returned key and must
        /// dispose it.
        /// </summary>
        public static RegistryKey AppKey(string guid) => Registry.CurrentUser.OpenSubKey(Ac.Dock.AppRemover.Model.RegistyConstants.PathToKeys + "\\" + guid);

        public static void Unregister(params string[] guids)
        {
            using (var apps = Registry.CurrentUser.OpenSubKey(Ac.Dock.AppRemover.Model.RegistyConstants.PathToKeys, true))
            {
                // The null-conditional skips deletion when the parent key is absent. Passing false
                // stops DeleteSubKeyTree throwing for a GUID that was never registered, so cleanup
                // can list every GUID a test might have created.
                foreach (var guid in guids) apps?.DeleteSubKeyTree(guid, false);
            }
        }

        private static void Write(ZipArchive zip, string name, string text)
        {
            // In Create mode a ZipArchive allows only one open entry at a time. Disposing the
            // writer here flushes the text and closes this entry before the next one is created.
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open())) writer.Write(text);
        }
    }
}
