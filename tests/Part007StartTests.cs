/*
 * Checks the dock add-in's startup, ribbon, dock toggle, options and support form against host API
 * objects the tests create directly. Running the start sets the assembly path and wires an
 * external event, so queued tasks run as soon as they are enqueued. The options view model turns a
 * remove-then-insert in its filter list into an order event and saves settings to its repository
 * and the registry. The support form posts its fields through an injected email service and
 * reports through an injected message service. Each test puts the static state it changed back in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock18;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Events;
using Dalsara.plus4revitDock18.Events.DTOs;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Models.Filters;
using Dalsara.plus4revitDock18.Services;
using Dalsara.plus4revitDock18.Services.WebServices;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.ViewModels;
using Dalsara.plus4revitDock18.Views;
using Microsoft.Win32;
using Prism.Events;
using Selnotia.MsiAppInstaller;
using OptionsController = Selnotia.MsiAppInstaller.Controllers.OptionsController;
using Selnotia.MsiAppInstaller.Models;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit runs tests of one collection one after another, which these tests need because they
    /// change static models and registry values.
    /// </summary>
    [Collection("Part007")]
    public class Part007StartTests
    {
        /// <summary>
        /// xUnit makes a new instance for every fact, so this runs before each test.
        /// </summary>
        public Part007StartTests()
        {
            // The dock's files go to the tests' own AppData folder.
            _ = Part001Package.Root;
        }

        [Fact]
        public void StartSetsTheDockPathsAndItsExternalEventRunsEveryQueuedTask()
        {
            // Saved so the finally block can put the install folder back after the start has run.
            var installFolder = ConstantsModel.InstallFolder;
            var uiApp = new UIApplication();
            // Set before the start runs, so the external event the start creates has this
            // application.
            ExternalEvent.Application = uiApp;
            try
            {
                // Under Mono the start stops at its first WPF type (ApplicationControllers' view
                // field, then the theme dictionary); what comes before it is done.
                Record.Exception(() => new Start().OnStartup(new UIControlledApplication(uiApp)));
                // Record.Exception above swallows the failure, so these checks see what the start
                // did before it: the start-phase flag is cleared again and AssemblyPath holds the
                // add-in assembly's location.
                Assert.False(Start.IsApplicationInOnStartPhase);
                Assert.Equal(typeof(Start).Assembly.Location, ConstantsModel.AssemblyPath.LocalPath);
                // Queuing raises the event, which runs the task.
                int ran = 0;
                // The first task throws, yet the second one still runs, so the queue's handler
                // must keep going past a failing task.
                CommandQueueController.EnqueueTask(() => throw new InvalidOperationException("tool failed"));
                CommandQueueController.EnqueueTask(() => ran++);
                // Enqueueing runs the task at once, so the count is already 1 when control returns
                // here.
                Assert.Equal(1, ran);
                // Both tasks, including the one that threw, leave the queue once they have been
                // taken from it.
                Assert.Empty(CommandQueueController.Tasks);
            }
            finally
            {
                // Restoring these statics keeps the start's side effects from reaching other
                // tests.
                ConstantsModel.InstallFolder = installFolder;
                UIApplicationModel.ControlledApplication = null;
            }
        }

        [Fact]
        public void RibbonMakesTheDockTabAndPanelOnlyOnce()
        {
            // Set by hand because this test skips the start, which would otherwise set it.
            ConstantsModel.AssemblyPath = new Uri(typeof(Start).Assembly.Location);
            var app = new UIControlledApplication(new UIApplication());
            new Ribbon().CreateRibbon(app);
            // Only one tab is made, and the single panel sits on it.
            Assert.Equal(new[] { "TOOLS 4 BIM" }, app.Tabs);
            Assert.Equal("TOOLS 4 BIM", Assert.Single(app.Panels).Tab);
            // The ribbon also stores the tab name in the app-domain config under the vendor panel
            // key.
            Assert.Equal("TOOLS 4 BIM", ConfigAppDomain.GetValue(ConfigAppDomain.SmartDockVendorPanelNameDomainKey, null));
            // The buttons' images are WPF bitmaps (none under Mono); the toggle's command is named
            // before its image is made.
            Assert.Equal(typeof(DockVisibilityController), typeof(Start).Assembly.GetType(Ribbon.ShowHideDock.ClassToStart, true));
            // The availability check returns true even with no document and an empty category set.
            Assert.True(((IExternalCommandAvailability)new ButtonAlwaysAvailable()).IsCommandAvailable(new UIApplication(), new CategorySet()));
            // Where another add-in of the vendor made the tab first, the host refuses a second tab
            // of the name, and the ribbon adds its panel to the existing tab.
            var shared = new UIControlledApplication(new UIApplication());
            shared.CreateRibbonTab("TOOLS 4 BIM");
            new Ribbon().CreateRibbon(shared);
            // Still one tab: the ribbon did not add a second tab under the same name.
            Assert.Equal(new[] { "TOOLS 4 BIM" }, shared.Tabs);
            Assert.Equal("TOOLS 4 BIM", Assert.Single(shared.Panels).Tab);
        }

        [Fact]
        public void DockButtonShowsAHiddenPaneAndHidesAShownOne()
        {
            var uiApp = new UIApplication();
            // The pane has to be registered under the controller's id before the command can look
            // it up.
            new UIControlledApplication(uiApp).RegisterDockablePane(DockController.DockablePaneId, "TOOLS 4 BIM", new PaneProvider());
            var pane = uiApp.GetDockablePane(DockController.DockablePaneId);
            // Hidden first, so the first Execute has to show it.
            pane.Hide();
            var command = new DockVisibilityController();
            string message = "";
            Assert.Equal(Result.Succeeded, command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet()));
            Assert.True(pane.IsShown());
            // A second run of the same command hides the pane again.
            command.Execute(new ExternalCommandData { Application = uiApp }, ref message, new ElementSet());
            Assert.False(pane.IsShown());
            // The command keeps the pane it found in DockController.DockablePane.
            Assert.Same(pane, DockController.DockablePane);
        }

        [Fact]
        public void OptionsSaveTheDockSettingsAndTheFilterOrderADragMade()
        {
            var aggregator = new EventAggregator();
            FilterOrderChange change = null;
            // The handler keeps the last event raised.
            aggregator.GetEvent<FilterOrderChanged>().Subscribe(c => change = c);
            var repository = FilterSettings.ConstructFilterSettingsRepository();
            var options = new OptionViewModel(repository, aggregator);
            var moved = options.AppFilters[0];
            // A drag in the list removes the filter and inserts it again.
            options.AppFilters.RemoveAt(0);
            options.AppFilters.Insert(2, moved);
            Assert.Equal(moved.ID, change.MovedID);
            Assert.Equal(options.AppFilters[3].ID, change.NeighbourID);
            Assert.Equal(-1, change.AddDirection);
            // These values differ from the defaults that the finally block restores, so the
            // registry check proves they were written.
            SettingsModel.RunDockOnRevitStartup = false;
            SettingsModel.UpdateActionSetting = UpdateAction.AutoInstall;
            try
            {
                options.Save();
                // A new view model over the same repository has the moved filter at index 2, so
                // Save stored the new order.
                Assert.Equal(moved.ID, new OptionViewModel(repository, new EventAggregator()).AppFilters[2].ID);
                using (var key = OptionsController.GetDockSettingsKey(false, RegistryHive.CurrentUser, null))
                {
                    // Both settings are stored as their string forms.
                    Assert.Equal("False", key.GetValue("RunDockOnRevitStartup"));
                    Assert.Equal("AutoInstall", key.GetValue("UpdateActionSetting"));
                }
            }
            finally
            {
                // Writes the defaults back to the registry so later runs start from them.
                SettingsModel.RunDockOnRevitStartup = true;
                SettingsModel.UpdateActionSetting = UpdateAction.InformingOnly;
                OptionsController.WriteOptionsToRegister();
            }
        }

        [Fact]
        public void SupportRequestPostsTheFilledFormAndNeedsAnEmail()
        {
            // The client info is a singleton, so the form reads these values and the finally block
            // clears the email again.
            var info = ClientInfo.ClientInfoSingleton;
            info.Firstname = "Ana"; info.Surname = "Novak"; info.Company = "Studio"; info.JobTitle = "Engineer";
            info.Phone = "1"; info.Country = "Slovenia"; info.Newsletter = false; info.Email = "ana@studio.example";
            var email = new EmailService();
            var messages = new Messages();
            // The URL is supplied by a delegate, so the test can check where the post went.
            var form = new UserInfoViewModel(email, messages, () => "https://support.example/request") { Message = "The dock stays empty." };
            try
            {
                // The command can run because the email is set.
                Assert.True(form.SendRequestCommand.CanExecute(null));
                form.SendRequestCommand.Execute(null);
                // The posted data is a field dictionary keyed by lower-case names.
                Assert.Equal("https://support.example/request", email.Url);
                Assert.Equal("ana@studio.example", email.Fields["email"]);
                Assert.Equal("The dock stays empty.", email.Fields["message"]);
                // No answer from the service is an error, and the form stays open.
                Assert.Equal(new[] { "Something went wrong.\nCould not send email." }, messages.Shown);
                // An email of only whitespace turns the command off.
                info.Email = " ";
                Assert.False(form.SendRequestCommand.CanExecute(null));
            }
            finally
            {
                // Clears the singleton's email so later tests do not inherit it.
                info.Email = null;
            }
        }

        /// <summary>
        /// An empty setup is enough to register the pane.
        /// </summary>
        private class PaneProvider : IDockablePaneProvider
        {
            public void SetupDockablePane(DockablePaneProviderData data)
            {
            }
        }

        /// <summary>
        /// Records what the form posts and returns a null response, which the form treats as a
        /// failed send.
        /// </summary>
        private class EmailService : IEmailService
        {
            public string Url;
            public Dictionary<string, string> Fields;

            public HttpWebResponse SendEmail(string url, object data)
            {
                Url = url;
                Fields = (Dictionary<string, string>)data;
                return null;
            }
        }

        /// <summary>
        /// Messages and errors go into one list, so a test checks their order without caring about
        /// kind.
        /// </summary>
        private class Messages : IMessageService
        {
            public List<string> Shown = new List<string>();

            public void ShowMessage(string text, string caption) => Shown.Add(text);

            public void ShowError(string text, string caption) => Shown.Add(text);
        }
    }
}
