using System;
using System.IO;
using System.Linq;
using Microsoft.Deployment.WindowsInstaller;
using Selnotia.MsiAppInstaller;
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
            Assert.Equal(".", AppInstallerFromConfig.GetPropertyFromMSI(msi, "Manufacturer"));
            Assert.Equal(".", AppInstallerFromConfig.GetAppName(Path.Combine(Part001Package.Root, "none.msi")));
        }

        [Fact]
        public void InstallFromFolderExtractsAndRegistersTheAddinAssembly()
        {
            string guid = Guid.NewGuid().ToString();
            string msi = Part001Package.Pack(Path.Combine(Part001Package.Root, "setup"), Part001Package.Description(guid, "Folder", "Folder Tool", "1.0.0"));
            var session = new Session();
            try
            {
                AppInstallerFromConfig.InstallAppsFromFolder(session, new[] { msi });
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.NotNull(key);
                    Assert.Equal("Folder.dll", key.GetValue("AssemblyName"));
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
        public void DistributorAddressIsSavedOnlyWhenItIsAnAbsoluteUri()
        {
            var session = new Session();
            Assert.False(DistributorRepository.SaveWithoutCheck("not an address", session));
            Assert.Contains(session.LogLines, l => l.StartsWith("ERROR"));
            Assert.True(DistributorRepository.SaveWithoutCheck("http://licences.example:8080/", session));
            Assert.Equal(new Uri("http://licences.example:8080/"), Sp.Agent.SpAgent.Configuration.DistributorBaseUri);
        }

        [Fact]
        public void LocalizedDescriptionFallsBackToItsDefaultText() =>
            Assert.Equal("Install for all users", new LocalizedAttribute("labelInstallForAll", "Install for all users").Description);
    }
}
