/*
 * Tests the dock's store, install, delayed uninstall, update check, download, licence and settings
 * code against fixtures from Part001Package. These are a catalogue (AppStore.xml) and packages
 * beside the test binaries, plus helpers that install, pack, look up and unregister apps. The
 * tests share static state: SettingsModel.AppStoreUrl, registered app keys, static installer
 * events and the thread's SynchronizationContext. Each test puts back what it changes in a finally
 * block. Downloads that report through a SynchronizationContext are driven by Posts, which runs
 * their callbacks on the test thread until an expected result arrives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Controllers.AppStore;
using Dalsara.plus4revitDock18.Controllers.UninstallApp;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Models.Activation;
using Dalsara.plus4revitDock18.Models.AppStore;
using Dalsara.plus4revitDock18.Models.MyApps;
using Dalsara.plus4revitDock18.Models.NLM;
using Dalsara.plus4revitDock18.Utils;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Models;
using Selnotia.MsiAppInstaller.Services;
using Xunit;

namespace Tests
{
    /// <summary>
    /// DisableParallelization keeps this collection from running alongside any other, because these
    /// tests change shared settings and app keys.
    /// </summary>
    [CollectionDefinition("Part007", DisableParallelization = true)]
    public class Part007Collection
    {
    }

    [Collection("Part007")]
    public class Part007Tests
    {
        private static readonly string Root = Part001Package.Root;
        /// <summary>
        /// Install root, then the dock tools folder, then the Revit version. The tests expect each
        /// app under ToolsFolder/AppName/Version/Tool.
        /// </summary>
        private static string ToolsFolder => Path.Combine(AppInstallConstants.GetRooFolderForInstall(false), AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion);

        /// <summary>
        /// Installs two apps at 1.0.0, then merges the shop catalogue with them. It expects an app
        /// at the shop's version to show as installed, one with a newer shop version as updatable,
        /// and an app not present as not installed.
        /// </summary>
        [Fact]
        public void CatalogueMergesWithInstalledAppsIntoTheirStatuses()
        {
            // These GUIDs match entries in AppStore.xml, which the shop lookups below rely on.
            string cut = "0a1b2c3d-0000-4000-8000-00000000000a", browser = "0a1b2c3d-0000-4000-8000-00000000000b";
            Part001Package.Install(Path.Combine(Root, "installed", "cut"), Part001Package.Description(cut, "CutOpening", "Cut Opening", "1.0.0"));
            Part001Package.Install(Path.Combine(Root, "installed", "browser"), Part001Package.Description(browser, "SmartBrowser", "Smart Browser", "1.0.0"));
            SettingsModel.AppStoreUrl = new Uri(Path.Combine(Part001Package.Bin, "AppStore.xml")).AbsoluteUri;
            SettingsModel.UpdateActionSetting = UpdateAction.InformingOnly;
            try
            {
                // ReLoadMyApps's steps run here in its order: installed apps, shop source, then each
                // shop app.
                AppsController.ReloadInstalledApps();
                var model = new MyAppsModel { AppSource = AppStoreSource.CreateDefaultAndInit() };
                var shop = model.GetAvailableShopApps().Apps;
                foreach (var step in new[] { "SetOnlyCommerceIfSpecific", "FillAppInstallStatus" })
                {
                    // Each step is looked up as the private overload taking one AppDescription. If
                    // that signature changes, method is null and Invoke throws. Each step runs
                    // over the whole list before the next step starts.
                    var method = typeof(MyAppsModel).GetMethod(step, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null, new[] { typeof(AppDescription) }, null);
                    shop.ForEach(a => method.Invoke(model, new object[] { a }));
                }
                Assert.Equal(AppStoreStatus.Installed, shop.Single(a => a.AppGUID == cut).AppInstallStatus);
                // The shop offers a version newer than the installed 1.0.0 of Smart Browser.
                Assert.Equal(AppStoreStatus.UpdateAvailable, shop.Single(a => a.AppGUID == browser).AppInstallStatus);
                var notInstalled = shop.Single(a => a.AppShortName == "FABWindow");
                Assert.Equal(AppStoreStatus.NotInstalled, notInstalled.AppInstallStatus);
                // The commercial-only flag is set by the first reflected step.
                Assert.True(notInstalled.OnlyCommercial);
                Assert.IsType<SmartRevitAppModel>(InstalledAppsModel.FindApp(cut));
                // The catalogue's newest dock version is 1.5.0, the same version the update check
                // test treats as newer.
                Assert.Equal("1.5.0", model.GetLattestDockFromShop().Version);
            }
            finally
            {
                SettingsModel.AppStoreUrl = null;
                Part001Package.Unregister(cut, browser);
            }
        }

        /// <summary>
        /// Marks an installed app for later uninstall, reloads the queue to prove the mark was
        /// saved, and processes it. It expects the app's key, its folder and the queue entry to be
        /// gone.
        /// </summary>
        [Fact]
        public void DelayedUninstallQueueIsSavedReloadedAndProcessed()
        {
            string guid = Guid.NewGuid().ToString();
            var app = Part001Package.Description(guid, "Removable", "Removable Tool", "1.0.0");
            string appFolder = Path.Combine(ToolsFolder, app.AppName);
            // The app lives under ToolsFolder/AppName/1.0.0, so removing appFolder removes every
            // version folder with it.
            Part001Package.Install(Path.Combine(appFolder, "1.0.0"), app);
            try
            {
                // Each Load reads the saved queue afresh, so the mark must be written by
                // MarkAppForUninstall itself.
                Assert.True(DelayedUninstallController.Load().MarkAppForUninstall(guid));
                var queue = DelayedUninstallController.Load();
                Assert.True(queue.IsAppMarkedForUninstall(guid));
                queue.UninstallApps();
                Assert.Null(Part001Package.AppKey(guid));
                Assert.False(Directory.Exists(appFolder));
                Assert.Empty(DelayedUninstallController.Load().AppsToUninstall);
            }
            finally
            {
                Part001Package.Unregister(guid);
            }
        }

        [Fact]
        public void DockUpdateIsFoundOnlyForANewerVersion()
        {
            Assert.True(new UpdateCheckController(new Dock { Version = "1.5.0" }).IsDockUpdateAvailable);
            Assert.False(new UpdateCheckController(new Dock { Version = "0.0.0.0" }).IsDockUpdateAvailable);
            Assert.False(new UpdateCheckController(new Dock { Version = "not a version" }).IsDockUpdateAvailable);
        }

        /// <summary>
        /// Installs a packed app through one installer object and checks what its app key records.
        /// </summary>
        [Fact]
        public void DockInstallerRegistersTheAddinAssemblyOfAPackedApp()
        {
            string guid = Guid.NewGuid().ToString();
            var app = Part001Package.Description(guid, "Packed", "Packed Tool", "2.0.1");
            string msi = Part001Package.Pack(Path.Combine(Root, "download"), app);
            try
            {
                Assert.True(new DockMsiAppInstaller(msi).InstallApp(app, new ReadAppFromDtxController(), new RegisterAppToRegistryController()));
                using (var key = Part001Package.AppKey(guid))
                {
                    // The assembly name comes from the package's short name plus ".dll".
                    Assert.Equal("Packed.dll", key.GetValue("AssemblyName"));
                    // The stored path is normalised with GetFullPath first, so separators or dot
                    // segments in it do not break the comparison.
                    Assert.Equal(Path.Combine(ToolsFolder, "Packed Tool", "2.0.1", "Tool"), Path.GetFullPath((string)key.GetValue("AppConfiguration")));
                }
            }
            finally
            {
                Part001Package.Unregister(guid);
            }
        }

        /// <summary>
        /// Installs a package, then an update for it, through the static batch methods. Each
        /// AppDescription's name is cleared first, so the folder name must come from the package.
        /// </summary>
        [Fact]
        public void BatchInstallAndUpdateOfAnUnnamedAppUseItsPackagesName()
        {
            string guid = Guid.NewGuid().ToString();
            var app = Part001Package.Description(guid, "Unnamed", "Unnamed Tool", "3.0.2");
            var update = Part001Package.Description(guid, "Unnamed", "Unnamed Tool", "3.0.3");
            // Packing happens before the names are cleared, so each package still carries "Unnamed
            // Tool".
            app.InstallTempFilePath = Part001Package.Pack(Path.Combine(Root, "batch"), app);
            update.InstallTempFilePath = Part001Package.Pack(Path.Combine(Root, "batch"), update);
            // The list names no app; the folder takes the name from each app's own package.
            app.AppName = "";
            update.AppName = "";
            try
            {
                DockMsiAppInstaller.InstallApps(new List<AppDescription> { app });
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.Equal(Path.Combine(ToolsFolder, "Unnamed Tool", "3.0.2", "Tool"), Path.GetFullPath((string)key.GetValue("AppConfiguration")));
                }
                // The update installs into a new 3.0.3 folder, and the key is expected to point
                // there instead of at 3.0.2.
                DockMsiAppInstaller.InstallAppsForUpdate(new List<AppDescription> { update });
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.Equal(Path.Combine(ToolsFolder, "Unnamed Tool", "3.0.3", "Tool"), Path.GetFullPath((string)key.GetValue("AppConfiguration")));
                }
            }
            finally
            {
                Part001Package.Unregister(guid);
            }
        }

        /// <summary>
        /// A key with two groups cannot be submitted; five dash-separated groups of five can. The
        /// test's licence client refuses the key, so no activation event is raised, a message is
        /// shown, and no licences are listed.
        /// </summary>
        [Fact]
        public void ActivationTakesOnlyWellFormedKeysAndTheLicenceClientRefuses()
        {
            var aggregator = new Prism.Events.EventAggregator();
            bool activated = false;
            // Set only if LicenseActivatedEvent is published during Execute.
            aggregator.GetEvent<Dalsara.plus4revitDock18.Events.LicenseActivatedEvent>().Subscribe(() => activated = true);
            var model = new ActivationModel(aggregator) { ActivationKey = "ABCDE-12345" };
            Assert.False(model.ActivationCommand.CanExecute(null));
            model.ActivationKey = "ABCDE-12345-FGHIJ-67890-KLMNO";
            Assert.True(model.ActivationCommand.CanExecute(null));
            model.ActivationCommand.Execute(null);
            Assert.False(activated);
            Assert.NotEmpty(model.LastMessage);
            ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            // After reading licences, an app with no licence reports NotActivated.
            Assert.Equal(ActivationStatus.NotActivated, ActivatedAppsController.ValidLicencesSingleton.GetActivationStatus(new AppDescription { AppShortName = "CutOpening" }));
            Assert.Empty(new LicenseListModel(null).Licenses);
        }

        /// <summary>
        /// The server at an example address does not pass diagnostics. A malformed address saved
        /// after a good one must leave the good one in place.
        /// </summary>
        [Fact]
        public void NetworkLicenceServerIsRefusedAndAnInvalidAddressLeavesTheSetting()
        {
            var result = DistributorDiagnosticsHelper.GetDiagnosticsInformation(new Uri("http://licences.example/"));
            Assert.False(result.AllVerificationsPassed);
            DistributorConfigurationRepository.Save("http://licences.example/");
            // "ftp:/broken" is refused, so Load still returns the first address.
            DistributorConfigurationRepository.Save("ftp:/broken");
            Assert.Equal("http://licences.example/", DistributorConfigurationRepository.Load());
        }

        /// <summary>
        /// Points the store at the fixture catalogue and reads its apps; callers reset AppStoreUrl
        /// in their finally blocks.
        /// </summary>
        private static Dalsara.plus4revitDock18.Models.AppStore.AvailableApps Shop()
        {
            SettingsModel.AppStoreUrl = new Uri(Path.Combine(Part001Package.Bin, "AppStore.xml")).AbsoluteUri;
            return new MyAppsModel { AppSource = AppStoreSource.CreateDefaultAndInit() }.GetAvailableShopApps();
        }

        /// <summary>
        /// Under Mono the dock's message box, a WPF type, does not load: the first method that names it
        /// fails as a whole, later ones only where they call it.
        /// </summary>
        private static void MessageBoxFailsWhereItIsCalled()
        {
            // Whatever this throws is swallowed. The tests that download call this first, so a
            // failure of the whole method lands here and not in the code under test.
            Record.Exception(() => ModalContentMessageBoxUtils.ShowMessage(""));
        }

        /// <summary>
        /// Runs the callbacks posted to it on the test's thread, as the dock's window runs a download's.
        /// </summary>
        private class Posts : SynchronizationContext
        {
            /// <summary>
            /// Callbacks may be posted from download threads; the collection takes them
            /// thread-safely and hands them out first in, first out.
            /// </summary>
            private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

            /// <summary>
            /// Only Post is queued. Send keeps the base behaviour, which runs the callback at once
            /// on the caller's thread.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                queue.Add(() => d(state));
            }

            public void RunWhile(Func<bool> condition)
            {
                // The condition is checked before each take, so the loop stops right after the
                // callback that satisfies it. A wait of 10 seconds with no post also ends the
                // loop, so a download that never reports fails the assertions that follow instead
                // of hanging.
                while (condition() && queue.TryTake(out var post, 10000))
                {
                    // Where a callback shows the message box, it fails under Mono.
                    Record.Exception(post);
                }
            }
        }

        [Fact]
        public void UnreadableShopIsReportedAndReadableShopIsNot()
        {
            // LoadMyApps is private and found by name. ErrorMessageOnConnection is static, so the
            // second load must clear what the first one set.
            var load = typeof(MyAppsModel).GetMethod("LoadMyApps", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            try
            {
                SettingsModel.AppStoreUrl = new Uri(Path.Combine(Part001Package.Bin, "Missing.xml")).AbsoluteUri;
                load.Invoke(new MyAppsModel(), null);
                Assert.Equal("The store could not be reached. Please check your internet connection.", Dalsara.plus4revitDock18.ApplicationControllers.ErrorMessageOnConnection);
                SettingsModel.AppStoreUrl = new Uri(Path.Combine(Part001Package.Bin, "AppStore.xml")).AbsoluteUri;
                load.Invoke(new MyAppsModel(), null);
                Assert.Equal("", Dalsara.plus4revitDock18.ApplicationControllers.ErrorMessageOnConnection);
            }
            finally
            {
                SettingsModel.AppStoreUrl = null;
            }
        }

        /// <summary>
        /// ToolsInPack holds app ids that FindApp resolves, and the names are expected in the
        /// listed order.
        /// </summary>
        [Fact]
        public void PackFindsTheToolsItLists()
        {
            try
            {
                var shop = Shop();
                var pack = Assert.IsType<Pack>(shop.FindApp("0a1b2c3d-0000-4000-8000-00000000000e"));
                // As a pack's click finds its tools in ApplicationControllers.AppClicked.
                Assert.Equal(new[] { "Cut Opening", "Smart Browser" }, pack.ToolsInPack.Select(shop.FindApp).Select(a => a.AppName));
            }
            finally
            {
                SettingsModel.AppStoreUrl = null;
            }
        }

        /// <summary>
        /// Downloads a batch for update, with one app that has no package, and expects only the
        /// tool that has a package to be handed on. It then installs that list and expects the
        /// static AppsInstalled event to receive the same instance.
        /// </summary>
        [Fact]
        public void MixedDownloadBatchHandsOnAndInstallsOnlyTheDownloadedTool()
        {
            string cut = "0a1b2c3d-0000-4000-8000-00000000000a";
            List<AppDescription> handedOn = null, installed = null;
            Action<List<AppDescription>> onInstalled = apps => installed = apps;
            // The event is static, so the handler is removed in finally; otherwise later tests
            // would still call it.
            DockMsiAppInstaller.AppsInstalled += onInstalled;
            try
            {
                var shop = Shop();
                var downloader = new AppDownloader();
                downloader.AppsDownloadedForUpdate += apps => handedOn = apps;
                // The shop ships no FABWindow package.
                downloader.DownloadAppsForUpdate(new List<AppDescription> { shop.FindAppByFeatureName("CutOpening"), shop.FindAppByFeatureName("FABWindow") });
                // handedOn is read right after the call, so the update download is expected to
                // report before returning; no SynchronizationContext is set here.
                Assert.Equal("CutOpening", Assert.Single(handedOn).AppShortName);
                DockMsiAppInstaller.InstallApps(handedOn);
                Assert.Same(handedOn, installed);
                Assert.NotNull(Part001Package.AppKey(cut));
            }
            finally
            {
                DockMsiAppInstaller.AppsInstalled -= onInstalled;
                SettingsModel.AppStoreUrl = null;
                Part001Package.Unregister(cut);
            }
        }

        /// <summary>
        /// The catalogue's installer address points to SmartBrowser_1.2.0.msi beside it. The
        /// download stores the file's path in InstallTempFilePath, and installing from that path
        /// raises AppInstalled with the same AppDescription.
        /// </summary>
        [Fact]
        public async System.Threading.Tasks.Task ShopToolIsFetchedFromBesideTheCatalogueAndInstalled()
        {
            string browser = "0a1b2c3d-0000-4000-8000-00000000000b";
            AppDescription installed = null;
            Action<AppDescription> onInstalled = a => installed = a;
            DockMsiAppInstaller.AppInstalled += onInstalled;
            try
            {
                var app = Shop().FindAppByFeatureName("SmartBrowser");
                Assert.Equal(new Uri(Path.Combine(Part001Package.Bin, "SmartBrowser_1.2.0.msi")).AbsoluteUri, app.InstallerUrl);
                await AppDownloader.DownloadAppWitModalProgressStatic(app);
                DockMsiAppInstaller.InstallApp(app, app.InstallTempFilePath);
                Assert.Same(app, installed);
                using (var key = Part001Package.AppKey(browser))
                {
                    Assert.Equal("SmartBrowser.dll", key.GetValue("AssemblyName"));
                }
            }
            finally
            {
                DockMsiAppInstaller.AppInstalled -= onInstalled;
                SettingsModel.AppStoreUrl = null;
                Part001Package.Unregister(browser);
            }
        }

        /// <summary>
        /// The same mixed batch as the update test, but DownloadApps reports through the current
        /// SynchronizationContext. The test installs Posts before the call and drains it until the
        /// apps arrive.
        /// </summary>
        [Fact]
        public void ParallelDownloadOfAMixedBatchHandsOnTheDownloadedTool()
        {
            MessageBoxFailsWhereItIsCalled();
            List<AppDescription> handedOn = null;
            var previous = SynchronizationContext.Current;
            var posts = new Posts();
            try
            {
                var shop = Shop();
                var downloader = new AppDownloader();
                downloader.AppsDownloaded += apps => handedOn = apps;
                // Set before DownloadApps so the downloader sees this context when it starts.
                SynchronizationContext.SetSynchronizationContext(posts);
                // The shop ships no FABWindow package.
                downloader.DownloadApps(new List<AppDescription> { shop.FindAppByFeatureName("CutOpening"), shop.FindAppByFeatureName("FABWindow") });
                posts.RunWhile(() => handedOn == null);
                Assert.Equal("CutOpening", Assert.Single(handedOn).AppShortName);
            }
            finally
            {
                // The previous context is restored because the test runner may reuse this thread.
                SynchronizationContext.SetSynchronizationContext(previous);
                SettingsModel.AppStoreUrl = null;
            }
        }

        /// <summary>
        /// A download whose file does not exist must clear the app's in-progress flag and never
        /// raise AppDownloaded with a path.
        /// </summary>
        [Fact]
        public void FailedDownloadHandsOnNoInstaller()
        {
            MessageBoxFailsWhereItIsCalled();
            var app = new AppDescription { InstallerUrl = new Uri(Path.Combine(Part001Package.Bin, "Missing.msi")).AbsoluteUri };
            string handedOn = null;
            var downloader = new AppDownloader();
            downloader.AppDownloaded += (downloaded, path) => handedOn = path;
            var previous = SynchronizationContext.Current;
            var posts = new Posts();
            SynchronizationContext.SetSynchronizationContext(posts);
            try
            {
                downloader.DownloadApp(app);
                // Drains posts until the flag drops, or until 10 seconds pass with no post.
                posts.RunWhile(() => app.AppIsBeingInstalled);
                Assert.False(app.AppIsBeingInstalled);
                Assert.Null(handedOn);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        /// <summary>
        /// Text that is not an address makes both download methods throw. The assertions only need
        /// some exception and accept any type; either way the in-progress flag must be false
        /// afterwards.
        /// </summary>
        [Fact]
        public void DownloadThatCannotStartIsReportedAndLeavesTheAppNotBeingInstalled()
        {
            MessageBoxFailsWhereItIsCalled();
            var app = new AppDescription { InstallerUrl = "no address" };
            // The error goes to the message box, which fails under Mono.
            Assert.NotNull(Record.Exception(() => new AppDownloader().DownloadAppWitModalProgress(app)));
            Assert.False(app.AppIsBeingInstalled);
            Assert.NotNull(Record.Exception(() => new AppDownloader().DownloadApp(app)));
            Assert.False(app.AppIsBeingInstalled);
        }

        /// <summary>
        /// The tool is installed and the installed list reloaded, so the commands can find it by
        /// GUID. Hiding and unhiding are expected to write "False" and "True" as text to the tool's
        /// key.
        /// </summary>
        [Fact]
        public void ItemButtonsHideAndShowAToolByItsGuid()
        {
            string guid = Guid.NewGuid().ToString();
            Part001Package.Install(Path.Combine(Root, "installed", "hide"), Part001Package.Description(guid, "Hidable", "Hidable Tool", "1.0.0"));
            try
            {
                AppsController.ReloadInstalledApps();
                Dalsara.plus4revitDock18.Views.WPF.AppCommands.HideApp.Execute(guid);
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.Equal("False", key.GetValue("IsVisibleInAppWindow"));
                }
                Dalsara.plus4revitDock18.Views.WPF.AppCommands.UnhideApp.Execute(guid);
                using (var key = Part001Package.AppKey(guid))
                {
                    Assert.Equal("True", key.GetValue("IsVisibleInAppWindow"));
                }
            }
            finally
            {
                Part001Package.Unregister(guid);
            }
        }

        [Fact]
        public void ClientInfoWithoutEmailIsRejected()
        {
            // Every field except Email is set. The indexer gives a validation message for a
            // property name and null where that property is valid.
            var info = new ClientInfo { Firstname = "Ana", Surname = "Novak", Company = "Studio", JobTitle = "Engineer", Phone = "1", Country = "Slovenia", Newsletter = false, SupressErrors = false };
            foreach (var field in new[] { "Firstname", "Surname", "Company", "JobTitle", "Phone", "Country", "Newsletter" }) Assert.Null(info[field]);
            Assert.Equal("Enter valid email", info["Email"]);
            Assert.True(info.HasErrors());
            info.Email = "ana@studio.example";
            Assert.Null(info["Email"]);
            Assert.False(info.HasErrors());
        }

        /// <summary>
        /// The file holds one token per line, and a line starting with "/" names a key. A key
        /// followed by a plain line takes it as its value; a key followed by another key gets "".
        /// For the repeated /APPS the first value, "CutOpening", is expected to stay. A file that
        /// does not exist gives an empty dictionary, not an exception.
        /// </summary>
        [Fact]
        public void InstallArgumentsAreReadAsKeysWithTheirValues()
        {
            string file = Path.Combine(Root, InstallArgsParser.ArgsFileName);
            File.WriteAllLines(file, new[] { "/DISTRIBUTOR", "http://licences.example/", "/QUIET", "/APPS", "CutOpening", "/APPS", "Other" });
            var parameters = new InstallArgsParser(file).Parameters;
            Assert.Equal("http://licences.example/", parameters["DISTRIBUTOR"]);
            Assert.Equal("", parameters["QUIET"]);
            Assert.Equal("CutOpening", parameters["APPS"]);
            Assert.Empty(new InstallArgsParser(Path.Combine(Root, "missing.txt")).Parameters);
        }

        /// <summary>
        /// The check writes a file into the folder. A path below an existing plain file can never
        /// be a folder, so the check must fail and fill the ref error text.
        /// </summary>
        [Fact]
        public void FolderPermissionsAreCheckedByWritingAFile()
        {
            string error = "";
            Assert.True(PermissionsChecker.CheckPermissionsInFolder(Path.Combine(Root, "writable"), ref error));
            string file = Path.Combine(Root, "plain.txt");
            File.WriteAllText(file, "");
            Assert.False(PermissionsChecker.CheckPermissionsInFolder(Path.Combine(file, "below"), ref error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void OptionsAndLanguageGoWhereTheDockReadsThem()
        {
            // With the saved language cleared, "en" is expected even though "de" is passed.
            ConfigAppDomain.SetDesiredLanguage(null);
            Assert.Equal("en", ConfigAppDomain.GetDesiredLanguage("de"));
            var settings = new Dalsara.plus4revitDock18.Models.Filters.FilterSettings();
            var repository = Dalsara.plus4revitDock18.Models.Filters.FilterSettings.ConstructFilterSettingsRepository();
            var options = new Dalsara.plus4revitDock18.ViewModels.OptionViewModel(repository, new Prism.Events.EventAggregator());
            // Hides only the first filter and saves it; a new view model over the same repository
            // must read that back. The other filters are expected still visible.
            options.AppFilters.First().IsVisible = false;
            options.Save();
            var reloaded = new Dalsara.plus4revitDock18.ViewModels.OptionViewModel(repository, new Prism.Events.EventAggregator());
            Assert.False(reloaded.AppFilters.First().IsVisible);
            Assert.True(reloaded.AppFilters.Skip(1).All(f => f.IsVisible));
        }
    }
}
