/*
 * Runs the package installer end to end against zip packages from Part001Package: reading
 * properties, installing from a folder, saving the distributor address and running the install
 * custom action. Each install test registers under its own GUID and deletes that key in finally,
 * so a failed assertion leaves no registration behind. The Part007 collection makes xunit run
 * these tests one after another. That matters because they share registry keys, static settings
 * such as InstallFolder and the agent configuration, and the process environment.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.MsiAppInstaller.Services;
using Xunit;

namespace Tests
{
    [Collection("Part007")]
    public class Part001Tests
    {
        [Fact]
        public void ReadsNameAndVersionFromThePackageAndADotWhenMissing()
        {
            string msi = Part001Package.Pack(Path.Combine(Part001Package.Root, "read"), Part001Package.Description(Guid.NewGuid().ToString(), "Reader", "Reader Tool", "3.1.0"));
            Assert.Equal("Reader Tool", AppInstallerFromConfig.GetAppName(msi));
            Assert.Equal("3.1.0", AppInstallerFromConfig.GetProductVersion(msi));
            // A property the package does not define comes back as a single dot, not null or an
            // empty string.
            Assert.Equal(".", AppInstallerFromConfig.GetPropertyFromMSI(msi, "Manufacturer"));
            // A path with no file on disk also yields the dot rather than throwing; none.msi is
            // never created under Root.
            Assert.Equal(".", AppInstallerFromConfig.GetAppName(Path.Combine(Part001Package.Root, "none.msi")));
        }

        [Fact]
        public void InstallFromFolderExtractsAndRegistersTheAddinAssembly()
        {
            string guid = Guid.NewGuid().ToString();
            string msi = Part001Package.Pack(Path.Combine(Part001Package.Root, "setup"), Part001Package.Description(guid, "Folder", "Folder Tool", "1.0.0"));
            // The session collects the installer messages it receives in Messages, which the test
            // inspects after the install.
            var session = new Session();
            try
            {
                AppInstallerFromConfig.InstallAppsFromFolder(session, new[] { msi });
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.NotNull(key);
                    // The manifest named ./Folder.dll, yet the registered AssemblyName is the bare
                    // file name, so the relative prefix is removed.
                    Assert.Equal("Folder.dll", key.GetValue("AssemblyName"));
                    // AppConfiguration holds the folder the tool was placed in. The dll must exist
                    // there, which shows the files were extracted and not only registered.
                    Assert.True(File.Exists(Path.Combine((string)key.GetValue("AppConfiguration"), "Folder.dll")));
                }
                Assert.Contains(session.Messages, m => m.Item1 == InstallMessage.Progress);
            }
            finally
            {
                Part001Package.Unregister(guid);
            }
        }

        [Fact]
        public void InstallFromFolderRegistersAnAssemblyNamedWithoutARelativePrefix()
        {
            string guid = Guid.NewGuid().ToString();
            // Passing Plain.dll gives a manifest without the ./ prefix, the form the previous test
            // does not cover.
            string msi = Part001Package.Pack(Path.Combine(Part001Package.Root, "plain"), Part001Package.Description(guid, "Plain", "Plain Tool", "1.0.0"), "Plain.dll");
            try
            {
                AppInstallerFromConfig.InstallAppsFromFolder(new Session(), new[] { msi });
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.NotNull(key);
                    Assert.Equal("Plain.dll", key.GetValue("AssemblyName"));
                }
            }
            finally
            {
                Part001Package.Unregister(guid);
            }
        }

        [Fact]
        public void DistributorAddressIsSavedOnlyWhenItIsAnAbsoluteUri()
        {
            var session = new Session();
            // A string that is not an absolute URI is rejected, and the session log gets a line
            // starting with ERROR.
            Assert.False(DistributorRepository.SaveWithoutCheck("not an address", session));
            Assert.Contains(session.LogLines, l => l.StartsWith("ERROR"));
            Assert.True(DistributorRepository.SaveWithoutCheck("http://licences.example:8080/", session));
            // A saved address goes straight into the agent's static configuration. Later tests in
            // the collection see it until another save replaces it.
            Assert.Equal(new Uri("http://licences.example:8080/"), Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
        }

        [Fact]
        public void InstallerCustomActionInstallsTheConfiguredAndTheNamedShopTools()
        {
            // These GUIDs are fixed, not new, because the tools come from prepared files in the
            // binaries folder (the SmartBrowser package and AppStore.xml) rather than from Pack.
            string cut = "0a1b2c3d-0000-4000-8000-00000000000a", browser = "0a1b2c3d-0000-4000-8000-00000000000b";
            string folder = Path.Combine(Part001Package.Root, "installer");
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(Part001Package.Bin, "SmartBrowser_1.2.0.msi"), Path.Combine(folder, "SmartBrowser_1.2.0.msi"), true);
            // options.xml names the package to install by its file name in the same folder.
            File.WriteAllText(Path.Combine(folder, "options.xml"), "<InstallOptions><Apps><App><File>SmartBrowser_1.2.0.msi</File></App></Apps></InstallOptions>");
            var installFolder = ConstantsModel.InstallFolder;
            // InstallFolder is cleared so the custom action has to set it from INSTALLFOLDER. The
            // assertion after the run checks that it ends up equal to the saved value.
            ConstantsModel.InstallFolder = null;
            // AppStoreUrl becomes a file URI to the local AppStore.xml, where the tool named by
            // the shop key is looked up.
            SettingsModel.AppStoreUrl = new Uri(Path.Combine(Part001Package.Bin, "AppStore.xml")).AbsoluteUri;
            var session = new Session();
            // The dock installer's name carries the shop key of the tool to add: CutOpening.
            session["CustomActionData"] = "INSTALLFOLDER=" + installFolder.LocalPath + ";ORIGINALDATABASE=" + Path.Combine(folder, "Dock_2018_CutOpening_1.5.0.msi") + ";DISTRIBUTORURL=http://licences.example:8081/";
            try
            {
                Assert.Equal(ActionResult.Success, CustomActions.InstallApps(session));
                Assert.Equal(installFolder, ConstantsModel.InstallFolder);
                Assert.Equal(new Uri("http://licences.example:8081/"), Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
                using (var key = Part001Package.AppKey(browser))
                {
                    Assert.Equal("SmartBrowser.dll", key.GetValue("AssemblyName"));
                }
                using (var key = Part001Package.AppKey(cut))
                {
                    Assert.Equal("CutOpening.dll", key.GetValue("AssemblyName"));
                }
            }
            finally
            {
                // InstallFolder and AppStoreUrl are static and seen by every later test, so they
                // are restored in finally even when an assertion fails.
                ConstantsModel.InstallFolder = installFolder;
                SettingsModel.AppStoreUrl = null;
                Part001Package.Unregister(cut, browser);
            }
        }
    }
}
