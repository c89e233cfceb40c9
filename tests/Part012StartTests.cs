/*
 * Runs the browser dock's library options and family loading against host objects built in memory.
 * Each test gets its own temp folder, app-domain config, project document and an AsyncExecutor
 * bound to the host. Commands only queue their work, and raising the host's Idling event runs it,
 * so checks made before that raise see that nothing has happened yet. A WinForms timer fills the
 * library information dialog and closes any other modal dialog the work opens. Rfa registers
 * family documents on the application, and Read deserialises a library file to check what was
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Prism.Events;
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.Common.Construction;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories;
using RalveDex.Revit.SmartBrowserDock.UI;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Factories;
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;
using Forms = System.Windows.Forms;

namespace Tests
{
    /// <summary>012's host jobs: libraries made and synchronised by 006's reader, families loaded and types placed.</summary>
    [Collection("WinForms")]
    public class Part012StartTests : IDisposable
    {
        /// <summary>
        /// A GUID in the folder name keeps each test's files apart.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "p012s-" + Guid.NewGuid().ToString("N"));
        readonly EventAggregator _events = new EventAggregator();
        readonly Messenger _messenger = new Messenger();
        /// <summary>
        /// Taken from the project, so the family files registered later are found through the same
        /// application.
        /// </summary>
        readonly Autodesk.Revit.ApplicationServices.Application _app;
        readonly UIApplication _host;
        /// <summary>
        /// Built over the host, so calling _host.RaiseIdling runs what the executor queued.
        /// </summary>
        readonly AsyncExecutor _executor;
        // Fills the library information the reader asks for and closes its other dialogs.
        readonly Forms.Timer _dialogs = new Forms.Timer { Interval = 200 };

        public Part012StartTests()
        {
            Directory.CreateDirectory(_dir);
            // Points the app-domain config at this test's folder.
            ConfigAppDomain.InitAppDomain("en", _dir, "data");
            var project = new Document { Title = "Project1" };
            _app = project.Application;
            _host = new UIApplication(_app) { ActiveUIDocument = new UIDocument(project) };
            // Wraps a controlled application over _host, so the host's Idling event reaches this
            // executor.
            _executor = new AsyncExecutor(new UIControlledApplication(_host));
            // A modal dialog pumps messages, so the timer still ticks while the dialog is open.
            // ToList copies the forms first, because closing a form changes OpenForms while it is
            // being iterated.
            _dialogs.Tick += (s, e) =>
            {
                foreach (var form in Forms.Application.OpenForms.Cast<Forms.Form>().Where(f => f.Modal).ToList())
                    if (form is FormXMLInformation info) { info.TextBoxCompanyName.Text = "RalveDex"; info.ButtonOK.PerformClick(); }
                    else form.Close();
            };
            // Started here so it is already running when the first command opens a dialog.
            _dialogs.Start();
        }

        public void Dispose()
        {
            // The timer goes first so it cannot tick while the folder is deleted. Delete errors
            // are swallowed so a locked file does not fail the test.
            _dialogs.Dispose();
            try { Directory.Delete(_dir, true); } catch { }
        }

        /// <summary>
        /// Records every message in order. ShowYesNoMessage returns true, so every confirmation
        /// goes ahead.
        /// </summary>
        class Messenger : IMessenger
        {
            public List<string> Shown = new List<string>();
            public void ShowMessage(string text) => Shown.Add(text);
            public void ShowError(string text) => Shown.Add(text);
            public bool ShowYesNoMessage(string question) => true;
        }

        // A family file on disk whose document the host holds, with one Width per type.
        string Rfa(string relative, params string[] types)
        {
            // Lives under _dir/lib, which the library tests use as the families folder.
            var path = Path.Combine(_dir, "lib", relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The file is empty. Its types come from the document HeldFamily registers for this
            // path, each with a width of 0.9.
            File.WriteAllText(path, "");
            // Calling this again with the same path replaces the held document and rewrites the
            // file.
            RevitDocuments.HeldFamily(_app, path, BuiltInCategory.OST_Doors, types.Select(t => (t, 0.9)).ToArray());
            return path;
        }

        /// <summary>
        /// Saves default settings first, so the file exists before the view model loads it.
        /// </summary>
        IRepository<BrowseSettingsv2> Settings()
        {
            var path = Path.Combine(_dir, "BrowserSettings.xml");
            // Falls back to default settings from the factory.
            var repository = new XmlFileRepository<BrowseSettingsv2>(path, new XmlFullReader<BrowseSettingsv2>(path), new DefaultSettingsFactoryv2());
            repository.Save(new BrowseSettingsv2());
            return repository;
        }

        // As MainViewModelProvider.CreateOptionsMainViewModel builds it.
        OptionsMainViewMultiModel Options(IRepository<BrowseSettingsv2> settings) => new OptionsMainViewMultiModel(
            new FileInformationMultiViewModel(new QuickFactory<IRepositoryWithMaybe<XmlInformation>, string>(p => new XmlFileRepositoryWithMaybe<XmlInformation>(p, new XmlPartialReader<XmlInformation>(nameof(XmlInformation)))), settings, _messenger),
            _messenger, settings, new FilesRepositoryFactory(), _events, _executor, new FamilyReaderFactoryv2(), new FamilyReaderForSyncFactoryv2());

        /// <summary>
        /// Returns the Family list of the library file at the given path.
        /// </summary>
        List<FamilyModel> Read(string library) => new XmlFullReaderWithMaybe<Families>(library).DeserializeItem(library).Value.Family;

        [Fact]
        public void LibraryIsCreatedFromAFolderOfFamiliesOnTheNextIdleTickAndSynchronised()
        {
            var door = Rfa("Doors/Door.rfa", "D900", "D1200");
            var window = Rfa("Windows/Window.rfa", "W600");
            var settings = Settings();
            var options = Options(settings);
            FamiliesLibraryLocation created = null, changed = null;
            _events.GetEvent<FamiliesLibraryLocationCreatedEvent>().Subscribe(l => created = l);
            _events.GetEvent<FamiliesLibraryLocationChangedEvent>().Subscribe(l => changed = l);
            // The storage file is inside _dir and the families folder is the lib folder that Rfa
            // fills.
            options.NewStorageLocation = Path.Combine(_dir, "Doors.xml");
            options.NewFamiliesLocation = Path.Combine(_dir, "lib");

            options.CreateCommand.Execute(null);
            // Create only queues the work, so no file exists before the idle tick.
            Assert.False(File.Exists(options.NewStorageLocation));
            // One Idling raise runs the queued work.
            _host.RaiseIdling();

            Assert.Equal(options.NewStorageLocation, created.StorageLocation);
            // The new library becomes the active one both in the saved settings and in the view
            // model.
            Assert.Equal(created.ID, settings.Load().ActiveLibraryID);
            Assert.Equal(created.ID, options.SelectedLibrary.ID);
            var families = Read(created.StorageLocation);
            // Sorted, so the check does not depend on the order in which the reader walks the
            // folders.
            Assert.Equal(new[] { "Door", "Window" }, families.Select(f => f.FamilyName).OrderBy(n => n));
            // Types keep the order in which the family document holds them.
            Assert.Equal(new[] { "D900", "D1200" }, families.Single(f => f.FamilyName == "Door").Types.Select(t => t.Name));

            // the window is deleted and the door file changed with a new type
            File.Delete(window);
            // Rewrites the door with a third type.
            Rfa("Doors/Door.rfa", "D900", "D1200", "D1500");
            // The file time is moved two days back, and the synchronised library below still picks
            // up the new type.
            File.SetLastWriteTime(door, DateTime.Now.AddDays(-2));
            options.SynchronizeCommand.Execute(null);
            _host.RaiseIdling();

            // The change event carries the same library ID that creation gave.
            Assert.Equal(created.ID, changed.ID);
            // The deleted window is gone, leaving only the door.
            var synchronised = Assert.Single(Read(created.StorageLocation));
            Assert.Equal(new[] { "D900", "D1200", "D1500" }, synchronised.Types.Select(t => t.Name));
        }

        [Fact]
        public void CreatingALibraryIsRefusedForAnExistingNameOrAFolderWithoutFamilies()
        {
            var settings = Settings();
            var options = Options(settings);
            Directory.CreateDirectory(Path.Combine(_dir, "empty"));
            // An existing file under the storage name makes the first attempt fail on the name.
            File.WriteAllText(Path.Combine(_dir, "Taken.xml"), "");

            options.NewStorageLocation = Path.Combine(_dir, "Taken.xml");
            options.NewFamiliesLocation = Path.Combine(_dir, "empty");
            // Refused for the existing name; this is the first message.
            options.CreateCommand.Execute(null);
            options.NewStorageLocation = Path.Combine(_dir, "New.xml");
            // A free name with a folder holding no family files is refused with the second
            // message.
            options.CreateCommand.Execute(null);
            _host.RaiseIdling();

            Assert.Equal(new[] { "A library with this name already exists.", "Families were not found in selected folder and in it's subfolders." }, _messenger.Shown);
            // Neither attempt added a library or wrote a storage file.
            Assert.Empty(settings.Load().AvailableLibraries);
            Assert.False(File.Exists(options.NewStorageLocation));
        }

        /// <summary>
        /// Each loading job gets a FamilyModelManager for the host application. The prompt service
        /// is given a fixed value.
        /// </summary>
        AsyncFamilyModelManager Manager() =>
            new AsyncFamilyModelManager(uiApp => new FamilyModelManager(uiApp, _messenger, new FamilyPlacePromptService(() => "D1200").PropmtFamilyPlacement), _executor, _messenger);

        /// <summary>
        /// Builds a family model from a file path and type names, with the file name as the family
        /// name.
        /// </summary>
        static FamilyModel Model(string path, params string[] types) =>
            new FamilyModel { FamilyName = Path.GetFileNameWithoutExtension(path), Path = path, Types = types.Select(t => new FamilyTypeModel { Name = t }).ToList() };

        [Fact]
        public void FamilyIsLoadedAndTheChosenTypeOrAFallbackIsPlacedOnTheActiveDocument()
        {
            var door = Model(Rfa("Doors/Door.rfa", "D900", "D1200"), "D900", "D1200");
            var manager = Manager();
            var document = _host.ActiveUIDocument.Document;
            // Reads the element the manager posted for placement on the active UI document.
            FamilySymbol Placed() => (FamilySymbol)_host.ActiveUIDocument.PostedPlacement;

            manager.Load(door);
            // Load only queues; the document has no family until the idle tick.
            Assert.Empty(new FilteredElementCollector(document).OfClass(typeof(Family)));
            _host.RaiseIdling();
            // After the tick the document holds the family with both of its types.
            Assert.Equal("Door", new FilteredElementCollector(document).OfClass(typeof(Family)).Single().Name);
            Assert.Equal(new[] { "D900", "D1200" }, new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Select(s => s.Name));

            // the types one by one, into another project
            _app.Files["/project2.rvt"] = new Document();
            // The second project is opened through the application's file map.
            document = _app.OpenDocumentFile("/project2.rvt");
            // The manager works on whichever document is active when the idle tick comes.
            _host.ActiveUIDocument = new UIDocument(document);
            manager.LoadType(door, new TypeModelWrapper(door.Types[1]));
            _host.RaiseIdling();
            var chosen = Placed();
            // Only the chosen type is loaded and posted for placement.
            Assert.Equal("D1200", chosen.Name);

            // a type the file no longer holds: the first type that loads is placed
            manager.LoadType(door, new TypeModelWrapper(new FamilyTypeModel { Name = "D2000" }));
            _host.RaiseIdling();
            // No type by that name exists, so the first type that loads, D900, is placed.
            Assert.Equal("D900", Placed().Name);

            // a type already in the document is found and placed again
            manager.LoadType(door, new TypeModelWrapper(door.Types[1]));
            _host.RaiseIdling();
            // The same symbol is placed again, with no new one loaded.
            Assert.Same(chosen, Placed());
            // The document holds the two types in the order they were loaded, with no duplicate of
            // D1200.
            Assert.Equal(new[] { "D1200", "D900" }, new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Select(s => s.Name));
            // None of these loads showed a message.
            Assert.Empty(_messenger.Shown);
        }

        [Fact]
        public void LoadingIsRefusedWithoutAnOpenProject()
        {
            var door = Model(Rfa("Doors/Door.rfa", "D900"), "D900");
            // With no active UI document there is no project to load into.
            _host.ActiveUIDocument = null;

            Manager().LoadType(door, new TypeModelWrapper(door.Types[0]));
            _host.RaiseIdling();

            // The refusal shows one message and loads nothing.
            Assert.Equal(new[] { "Open a project to load families into." }, _messenger.Shown);
        }
    }
}
