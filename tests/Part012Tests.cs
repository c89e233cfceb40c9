/*
 * Exercises the browser dock's view models against library catalogue files written to a private
 * temp folder, with one EventAggregator as the only link between the pieces under test. Libraries
 * are written with the 006 catalogue model and, where files are read back directly, reread with
 * the dock's own Families model. SelectLibrary captures the repository a library selection
 * publishes, and other view models pick up the families when that repository's contents go out as
 * a FamilyCollectionChangedEvent. View models that listen for events are built before anything is
 * published, because they only see publications made after they subscribe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Prism.Events;
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.Factory;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.Common.Construction;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures.Filtering.Trees;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories;
using RalveDex.Revit.SmartBrowserDock.UI.Events;
using RalveDex.Revit.SmartBrowserDock.UI.Factories;
using RalveDex.Revit.SmartBrowserDock.UI.Mapping.DisplayMapping;
using RalveDex.Revit.SmartBrowserDock.UI.ViewModels;
using RalveDex.Revit.SmartBrowserDock.UI.Wrappers;
using RalveDex.Utilities.AppDomainUtils;
using Xunit;
using Families006 = RalveDex.Revit.SmartBrowser.XMLDataClases.Families;
using Families = RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data.Families;

namespace Tests
{
    /// <summary>012's jobs through the objects MainViewModelProvider builds, over library files in 006's layout.</summary>
    public class Part012Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder, and
        /// settings or library files never leak between tests.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "p012-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Shared by every view model in a test; publishing on it is how one view model's change
        /// reaches the others.
        /// </summary>
        readonly EventAggregator _events = new EventAggregator();

        public Part012Tests() { Directory.CreateDirectory(_dir); }
        /// <summary>
        /// The recursive delete removes the lib tree of .rfa files and every XML file the test
        /// wrote.
        /// </summary>
        public void Dispose() { Directory.Delete(_dir, true); }

        /// <summary>
        /// Records every text in the order it is shown, so tests can compare the exact sequence;
        /// ShowYesNoMessage answers with Answer, which stays false unless a test sets it.
        /// </summary>
        class Messenger : IMessenger
        {
            public List<string> Shown = new List<string>();
            public bool Answer;
            public void ShowMessage(string text) => Shown.Add(text);
            public void ShowError(string text) => Shown.Add(text);
            public bool ShowYesNoMessage(string question) { Shown.Add(question); return Answer; }
        }

        // One family: "type:Param=value;Param=value|type:...", written by 006's catalogue classes.
        oFamily Family(string name, string path, int category, string version, string types) => new oFamily
        {
            oRootFolder = Path.Combine(_dir, "lib"), oUnitType = "Metric", oFamilyName = name, oVersion = version, oCategoryID = category, oPath = path,
            Types = types.Split('|').Select(t => t.Split(':')).Select(t => new oType { TypeName = t[0],
                Parameters = t[1].Split(';').Select(p => p.Split('=')).Select(p => new ParameterData(p[0], p[1], false, false)).ToList() }).ToList(),
        };

        /// <summary>
        /// Writes the catalogue as name.xml in the test folder and points a location at it; the
        /// XmlInformation values here are the ones the file-information tests expect to read back,
        /// such as company name and the "First" modification description. Reusing a name overwrites
        /// the earlier file.
        /// </summary>
        FamiliesLibraryLocation Library(string name, params oFamily[] families)
        {
            var path = Path.Combine(_dir, name + ".xml");
            ApplicationData.SerializeXmlWithPath(new Families006 { OFamily = families.ToList(), XmlInformation = new XMLInformation { Version = "4.0", CompanyName = "RalveDex",
                PersonCreated = "Ana", PersonModified = "Ana", DateCreated = "2020-01-01", DateModified = "2020-01-01", ModificationDescription = "First", ShortDescription = "Doors" } }, path);
            return new FamiliesLibraryLocation(path);
        }

        /// <summary>
        /// Creates an empty .rfa under the lib folder, making any missing subfolders, and returns
        /// its full path; "Doors/Double/Door Double.rfa" creates lib/Doors/Double, which gives the
        /// nested "Double" folder node in the grouping test.
        /// </summary>
        string Rfa(string relative)
        {
            var path = Path.Combine(_dir, "lib", relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // The tests only need the file to exist; the toolbar test deletes one to make it
            // missing.
            File.WriteAllText(path, "");
            return path;
        }

        /// <summary>
        /// Four families: two in the door category, two generic models; per-type prices 120 and 150
        /// (Door Single), 260, 80, 300; folders Doors, Doors/Double, Windows and Furniture. The
        /// search theory's expected lists are worked out from these values.
        /// </summary>
        FamiliesLibraryLocation StandardLibrary() => Library("Standard",
            Family("Door Single", Rfa("Doors/Door Single.rfa"), (int)BuiltInCategory.OST_Doors, "2019", "900x2100:Width=900;price=120|1000x2100:Width=1000;price=150"),
            Family("Door Double", Rfa("Doors/Double/Door Double.rfa"), (int)BuiltInCategory.OST_Doors, "2019", "1800x2100:Width=1800;price=260"),
            Family("Window Fixed", Rfa("Windows/Window Fixed.rfa"), (int)BuiltInCategory.OST_GenericModel, "2020", "600x600:Width=600;price=80;Glazing=Double"),
            Family("Table Round", Rfa("Furniture/Table Round.rfa"), (int)BuiltInCategory.OST_GenericModel, "2021", "Round 1200:Diameter=1200;price=300"));

        /// <summary>
        /// Saves BrowserSettings.xml listing the given libraries and returns a repository on it;
        /// every call writes the same file, so within a test the last call's content is what later
        /// loads see.
        /// </summary>
        IRepository<BrowseSettingsv2> Settings(params FamiliesLibraryLocation[] libraries)
        {
            var path = Path.Combine(_dir, "BrowserSettings.xml");
            var repository = new XmlFileRepository<BrowseSettingsv2>(path, new XmlFullReader<BrowseSettingsv2>(path), new DefaultSettingsFactoryv2());
            var settings = new BrowseSettingsv2();
            settings.AvailableLibraries.AddRange(libraries);
            repository.Save(settings);
            return repository;
        }

        /// <summary>
        /// Returns the repository the view model publishes once ViewLoaded selects the library; if
        /// nothing is published, the result is null.
        /// </summary>
        IRepositoryWithMaybe<FamilyModel> SelectLibrary(FamiliesLibraryLocation library)
        {
            IRepositoryWithMaybe<FamilyModel> published = null;
            // Prism subscriptions default to running on the publisher's thread, so the handler has
            // already run when ViewLoaded returns; subscribing afterwards would miss the
            // publication.
            _events.GetEvent<FamilyRepositoryChangedEvent>().Subscribe(r => published = r);
            var libraries = new FamilyRepositoriesMultiViewModel(_events, Settings(library), new List<FamiliesLibraryLocation> { library });
            libraries.ViewLoaded();
            return published;
        }

        [Fact]
        public void SelectingALibrarySavesItAsActiveAndAnnouncesItsFamilies()
        {
            var first = StandardLibrary();
            var second = Library("Windows", Family("Window Tilt", Rfa("Windows/Window Tilt.rfa"), 0, "2022", "800x1200:Width=800"));
            var settings = Settings(first, second);
            IRepositoryWithMaybe<FamilyModel> published = null;
            _events.GetEvent<FamilyRepositoryChangedEvent>().Subscribe(r => published = r);
            var viewModel = new FamilyRepositoriesMultiViewModel(_events, settings, new List<FamiliesLibraryLocation> { first, second });

            // The setter alone triggers both saving the active library and publishing; ViewLoaded
            // is never called in this test.
            viewModel.SelectedFamilyRepository = viewModel.FamilyRepositories[1];

            Assert.Equal(2, viewModel.FamilyRepositories.Count);
            // The ID comes from the second location, proving the selection was written to the
            // settings file and not only held in memory.
            Assert.Equal(second.ID, settings.Load().ActiveLibraryID);
            var family = Assert.Single(published.Get());
            Assert.Equal("Window Tilt", family.FamilyName);
            // Window Tilt has one type with only Width=800, so each Single call here also checks
            // that no extra parameters were added while loading.
            Assert.Equal("800", family.Types.Single().Parameters.Single().ParameterValue);
        }

        [Fact]
        public void CachedRepositoryDeletesFromStorageBeforeTheFirstGet()
        {
            var path = Path.Combine(_dir, "Settings.xml");
            // The cache is keyed by each settings object's ID; the test deletes without ever
            // calling Get, so the cache was never filled from storage.
            var repository = new CachedRepository<BrowseSettings>(new XmlFileRepositoryWithMaybe<BrowseSettings>(path, new XmlFullReaderWithMaybe<BrowseSettings>(path)), s => s.ID.ToString());
            var settings = new BrowseSettings();
            repository.Save(settings);
            Assert.True(File.Exists(path));

            repository.Delete(settings);

            Assert.False(File.Exists(path));
        }

        /// <summary>
        /// No fixed factories are passed; the callback asks the factory list for its currently
        /// selected factories each time it runs, which is how toggling Use followed by ApplyCommand
        /// changes the tree.
        /// </summary>
        FamilyFiltersViewModel Filters(FilterFactoryListViewModel factories) =>
            new FamilyFiltersViewModel(factories, _events, new IFilterFactory<FamilyModel>[0], new FilterTreeSearcherFactory<FamilyModel>(), () => factories.GetSelectedFactories());

        // The tree is built on a worker thread; waits for the families of its first node.
        IEnumerable<FamilyModel> Await(Action start)
        {
            IEnumerable<FamilyModel> shown = null;
            using (var done = new ManualResetEventSlim())
            {
                Action<IEnumerable<FamilyModel>> handler = f => { shown = f; done.Set(); };
                // Subscribing before start catches a publication even if start raises it on this
                // thread before returning.
                _events.GetEvent<FamilyCollectionChangedEvent>().Subscribe(handler);
                start();
                // The ten-second limit turns a tree that never finishes into a test failure
                // instead of a hang.
                Assert.True(done.Wait(10000));
                // The handler captures done, which is disposed when the using block ends, so it is
                // removed first to keep later publications from calling Set on a disposed event.
                _events.GetEvent<FamilyCollectionChangedEvent>().Unsubscribe(handler);
            }
            return shown;
        }

        /// <summary>
        /// Searches every root and its descendants depth first and takes the first node whose text
        /// matches; First throws if none does. "Doors" exists both as a category and as a folder,
        /// but only one grouping is switched on when this is called.
        /// </summary>
        static FilterTree<FamilyModel> Node(IEnumerable<FilterTree<FamilyModel>> trees, string text) =>
            trees.SelectMany(t => new[] { t }.Concat(Flatten(t.InnerFilters))).First(t => t.Filter.TextValue == text);

        /// <summary>
        /// Pre-order flattening: each node comes before its children, at every depth.
        /// </summary>
        static IEnumerable<FilterTree<FamilyModel>> Flatten(IEnumerable<FilterTree<FamilyModel>> trees) =>
            trees.SelectMany(t => new[] { t }.Concat(Flatten(t.InnerFilters)));

        [Fact]
        public void GroupingTreeGroupsByCategoryAndByNestedFolder()
        {
            // The document holds one door symbol whose category is named "Doors", which supplies
            // the door group's name.
            var document = new Document();
            document.Add(new FamilySymbol { Category = new Category(BuiltInCategory.OST_Doors, "Doors") });
            var factories = new FilterFactoryListViewModel(new FilterFactoryDisplayModelRepository(document), _events);
            var repository = SelectLibrary(StandardLibrary());
            var filters = Filters(factories);

            // Before any grouping is applied, all four families are shown under a single "All"
            // root.
            Assert.Equal(4, Await(() => _events.GetEvent<FamilyRepositoryChangedEvent>().Publish(repository)).Count());
            Assert.Equal("All", Assert.Single(filters.Filters).Filter.TextValue);

            factories.FilterFactories.Single(f => f.Name == "Category").Use = true;
            Await(() => factories.ApplyCommand.Execute(null));
            // The document names the door category; the other falls back to its spaced enum name.
            Assert.Equal(new[] { "Doors", "Generic Model" }, filters.Filters.Single().InnerFilters.Select(t => t.Filter.TextValue).OrderBy(t => t));
            // Executing the command with a node publishes that node's families, which Await
            // returns.
            var doors = Await(() => filters.ChangeFilterCommand.Execute(Node(filters.Filters, "Doors")));
            Assert.Equal(new[] { "Door Double", "Door Single" }, doors.Select(f => f.FamilyName).OrderBy(n => n));

            factories.FilterFactories.Single(f => f.Name == "Category").Use = false;
            factories.FilterFactories.Single(f => f.Name == "Folder").Use = true;
            Await(() => factories.ApplyCommand.Execute(null));
            // With folder grouping, the one library forms a single node under All, and the
            // top-level folders sit below it.
            var lib = Assert.Single(filters.Filters.Single().InnerFilters);
            Assert.Equal(new[] { "Doors", "Furniture", "Windows" }, lib.InnerFilters.Select(t => t.Filter.TextValue).OrderBy(t => t));
            Assert.Equal("Double", Assert.Single(Node(filters.Filters, "Doors").InnerFilters).Filter.TextValue);
            var inDoors = Await(() => filters.ChangeFilterCommand.Execute(Node(filters.Filters, "Doors")));
            // Both doors are counted for the Doors node, including Door Double from the Double
            // subfolder.
            Assert.Equal(2, inDoors.Count());

            // The search text filters the tree's nodes; "doub" still finds "Double", so the match
            // ignores case.
            filters.SearchCriteria = "doub";
            Assert.Contains(Flatten(filters.Filters), t => t.Filter.TextValue == "Double");
            filters.SearchCriteria = "sofa";
            Assert.Empty(filters.Filters);
            Assert.True(filters.FiltersFound);
        }

        /// <summary>
        /// A family matches when any of its types does: "Is greater than 140" keeps Door Single
        /// through its 150 type even though its 900x2100 type costs 120, and drops Window Fixed at
        /// 80. Text operators ignore case ("window fixed" equals "Window Fixed"). A numeric
        /// operator applied to a name, or a criteria value that is not a number, finds nothing.
        /// </summary>
        [Theory]
        [InlineData("Family Name", "Contains", "door", "Door Double,Door Single")]
        [InlineData("Family Name", "Does not contain", "door", "Table Round,Window Fixed")]
        [InlineData("Family Name", "Equals", "window fixed", "Window Fixed")]
        [InlineData("Family Name", "Is not equal", "Window Fixed", "Door Double,Door Single,Table Round")]
        [InlineData("Family Name", "Begins with", "Tab", "Table Round")]
        [InlineData("Family Name", "Does not begin with", "D", "Table Round,Window Fixed")]
        [InlineData("Family Type", "Ends with", "x600", "Window Fixed")]
        [InlineData("Family Type", "Does not end with", "x2100", "Table Round,Window Fixed")]
        [InlineData("Price", "Is greater than", "140", "Door Double,Door Single,Table Round")]
        [InlineData("Price", "Is greater than or equal to", "260", "Door Double,Table Round")]
        [InlineData("Price", "Is less than", "100", "Window Fixed")]
        [InlineData("Price", "Is less than or equal to", "120", "Door Single,Window Fixed")]
        [InlineData("Version", "Equals", "2020", "Window Fixed")]
        [InlineData("Parameter Name", "Equals", "diameter", "Table Round")]
        [InlineData("Family Name", "Is greater than", "5", "")]
        [InlineData("Price", "Is greater than", "abc", "")]
        public void SearchFindsTheFamiliesMatchingTheOperator(string field, string op, string criteria, string expected)
        {
            // The list view model subscribes in its constructor, so it is built before the
            // families are published; the search is built afterwards.
            var repository = SelectLibrary(StandardLibrary());
            var list = new FamilyListMultiViewModel(_events, new FamilyModelDisplayMapper());
            _events.GetEvent<FamilyCollectionChangedEvent>().Publish(repository.Get());
            var search = NewSearch();

            Run(search, field, op, criteria);

            // When nothing matches, Join gives "", which is how the last two inline cases state an
            // empty result.
            Assert.Equal(expected, string.Join(",", list.FilteredFamilies.Select(f => f.FamilyName).OrderBy(n => n)));
        }

        FamilySearchMainViewModel NewSearch() => new FamilySearchMainViewModel(_events, new FamilyValueGetterModelRepository(), new SearchModelRepository(),
            new FamilyModelSearcherFactory(), new FamilyTypeModelSearcherFactory(), new SearchSettings());

        /// <summary>
        /// Picks the value getter and operator by display name; Single throws if a name is missing
        /// or appears twice. SearchCommand then runs the search.
        /// </summary>
        static void Run(FamilySearchMainViewModel search, string field, string op, string criteria)
        {
            search.Search.FamilyValueGetterFactory = search.ValueGetterFactories.Single(g => g.Name == field);
            search.Search.SearchFilterFactory = search.SearchFilterFactories.Single(f => f.Name == op);
            search.Search.SearchCriteria = criteria;
            search.SearchCommand.Execute(null);
        }

        [Fact]
        public void ParameterSearchMatchesTheValueOfTheNamedParameterAndNarrowsTheTypes()
        {
            var repository = SelectLibrary(StandardLibrary());
            var list = new FamilyListMultiViewModel(_events, new FamilyModelDisplayMapper());
            var types = new FamilyTypesViewModel(_events);
            _events.GetEvent<FamilyCollectionChangedEvent>().Publish(repository.Get());
            // Door Single is chosen before the search, so its types view shows both types until
            // the search narrows it.
            _events.GetEvent<FamilyChangedEvent>().Publish(repository.Get().Single(f => f.FamilyName == "Door Single"));
            var search = NewSearch();
            // The inner search is the second condition on the chosen parameter's value: the outer
            // Equals picks the parameter named Width, and the inner one requires that value to be
            // over 950.
            var inner = search.ValueGetterFactories.Single(g => g.Name == "Parameter Name").InnerSearch;
            inner.SearchFilterFactory = search.SearchFilterFactories.Single(f => f.Name == "Is greater than");
            inner.SearchCriteria = "950";

            Run(search, "Parameter Name", "Equals", "Width");

            // Width values: Door Single 900 and 1000, Door Double 1800, Window Fixed 600, Table
            // Round none; only the two doors have a value over 950.
            Assert.Equal("Door Double,Door Single", string.Join(",", list.FilteredFamilies.Select(f => f.FamilyName).OrderBy(n => n)));
            // Door Single's 900x2100 type fails the 950 test, so only 1000x2100 remains in the
            // already open types view.
            Assert.Equal("1000x2100", Assert.Single(types.Types).Name);
        }

        [Fact]
        public void FamilyChosenFromTheResultsShowsOnlyTheTypesOfTheLastTypeSearch()
        {
            var list = new FamilyListMultiViewModel(_events, new FamilyModelDisplayMapper());
            var types = new FamilyTypesViewModel(_events);
            var repository = SelectLibrary(StandardLibrary());
            _events.GetEvent<FamilyCollectionChangedEvent>().Publish(repository.Get());

            // Only Door Single has a type ending in "1000x2100", so exactly one family is listed.
            Run(NewSearch(), "Family Type", "Ends with", "1000x2100");
            list.Selected = Assert.Single(list.FilteredFamilies);

            // Choosing the family after the search shows only the matched type, not both of its
            // types.
            Assert.Equal("1000x2100", Assert.Single(types.Types).Name);
        }

        [Fact]
        public void FamilyFolderViewModelsStartWithDefaultSettingsOnAFirstRun()
        {
            // Both repositories point at files that do not exist yet, as on a first run.
            Func<string, IRepositoryWithMaybe<BrowseSettings>> none = name => new XmlFileRepositoryWithMaybe<BrowseSettings>(Path.Combine(_dir, name), new XmlFullReaderWithMaybe<BrowseSettings>(Path.Combine(_dir, name)));
            // The null arguments are dependencies this test never reaches; only the loaded
            // settings and the command's state are checked.
            var creation = new FamilyCreationViewModel(_events, none("Creation.xml"), null, null, null, new Messenger());
            Assert.Equal("", creation.Settings.FamiliesLocation);
            Assert.False(creation.ReadFamiliesCommand.CanExecute(null));

            var files = none("Files.xml");
            Assert.Equal("", new FamilyFilesLocationViewModel(files).Settings.ExtraFilesLocation);
            // Exactly one settings item is in storage after the view model is constructed over an
            // absent file.
            Assert.Single(files.Get());
        }

        /// <summary>
        /// Each library path gets its own repository, whose partial reader reads and writes only
        /// the element named XmlInformation inside the catalogue.
        /// </summary>
        FileInformationMultiViewModel FileInformation(IRepository<BrowseSettingsv2> settings, Messenger messenger) =>
            new FileInformationMultiViewModel(
                new QuickFactory<IRepositoryWithMaybe<XmlInformation>, string>(p => new XmlFileRepositoryWithMaybe<XmlInformation>(p, new XmlPartialReader<XmlInformation>(nameof(XmlInformation)))),
                settings, messenger);

        [Fact]
        public void FileInformationIsSavedInPlaceAndRefusedWithARequiredFieldEmpty()
        {
            var library = StandardLibrary();
            var messenger = new Messenger();
            var viewModel = FileInformation(Settings(library), messenger);
            Assert.Equal("RalveDex", viewModel.FileInformation.CompanyName);

            // A company name of only whitespace counts as empty, which disables OK and blocks
            // closing.
            viewModel.FileInformation.CompanyName = " ";
            Assert.False(viewModel.OkCommand.CanExecute(null));
            Assert.False(viewModel.CanClose(null));
            viewModel.FileInformation.CompanyName = "RalveDex AG";
            Assert.True(viewModel.OkCommand.CanExecute(null));
            viewModel.OkCommand.Execute(null);

            // Reads back the whole file with the dock's Families model to check what the partial
            // save left untouched.
            var saved = new XmlFullReaderWithMaybe<Families>(library.StorageLocation).DeserializeItem(library.StorageLocation).Value;
            Assert.Equal("RalveDex AG", saved.XmlInformation.CompanyName);
            // Fields not edited keep their values, and DateModified is set to the save date, as
            // the next line checks by its first ten characters.
            Assert.Equal("First", saved.XmlInformation.ModificationDescription);
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), saved.XmlInformation.DateModified.Substring(0, 10));
            // All four families survive, so saving the information did not rewrite the family
            // list.
            Assert.Equal(4, saved.Family.Count);
        }

        [Fact]
        public void FileInformationOpensForTheLibraryActiveAtEachOpening()
        {
            // As on a first run: the default library's file does not exist yet.
            var missing = new FamiliesLibraryLocation(Path.Combine(_dir, "LibraryNameExample.xml"));
            var library = StandardLibrary();
            var settings = Settings(missing, library);
            var viewModel = FileInformation(settings, new Messenger());
            // The active library's file does not exist, so no company name is loaded.
            Assert.Null(viewModel.FileInformation.CompanyName);
            viewModel.CancelCommand.Execute(null);

            // A second view model on the same settings file makes the existing library active;
            // after the earlier cancel, the file-information view model shows that library's data.
            var libraries = new FamilyRepositoriesMultiViewModel(_events, settings, new List<FamiliesLibraryLocation> { missing, library });
            libraries.SelectedFamilyRepository = libraries.FamilyRepositories[1];
            Assert.Equal("RalveDex", viewModel.FileInformation.CompanyName);
            viewModel.FileInformation.CompanyName = "RalveDex AG";
            viewModel.OkCommand.Execute(null);

            Assert.Equal("RalveDex AG", new XmlFullReaderWithMaybe<Families>(library.StorageLocation).DeserializeItem(library.StorageLocation).Value.XmlInformation.CompanyName);
        }

        /// <summary>
        /// Records each call in order; type loads record only the type's name.
        /// </summary>
        class Manager : IFamilyManager
        {
            public List<string> Calls = new List<string>();
            public void Open(FamilyModel family) => Calls.Add("open " + family.FamilyName);
            public void Load(FamilyModel family) => Calls.Add("load " + family.FamilyName);
            public void LoadType(FamilyModel family, TypeModelWrapper type) => Calls.Add("type " + type.Name);
        }

        [Fact]
        public void ToolbarActsOnTheSelectedFamilyAndTypeOnlyWhileItsFileExists()
        {
            var manager = new Manager();
            var messenger = new Messenger();
            // The toolbar and the list subscribe before the families are published; with nothing
            // selected, Load is disabled.
            var toolbar = new FamilyControlViewModel(_events, NewSearch(), manager, messenger);
            var list = new FamilyListMultiViewModel(_events, new FamilyModelDisplayMapper());
            var types = new FamilyTypesViewModel(_events);
            var repository = SelectLibrary(StandardLibrary());
            _events.GetEvent<FamilyCollectionChangedEvent>().Publish(repository.Get());
            Assert.False(toolbar.LoadCommand.CanExecute(null));

            list.Selected = list.FilteredFamilies.Single(f => f.FamilyName == "Door Single");
            // Types keep their file order, so the last one is 1000x2100.
            types.SelectedType = types.Types.Last();
            toolbar.LoadCommand.Execute(null);
            toolbar.LoadTypeCommand.Execute(null);
            // toolbar.Family follows the list's selection through the events; deleting its file
            // makes the following Open show a message and never reach the manager.
            File.Delete(toolbar.Family.Path);
            toolbar.OpenCommand.Execute(null);

            Assert.Equal(new[] { "load Door Single", "type 1000x2100" }, manager.Calls);
            Assert.Equal(new[] { "Family file doesn't exist anymore." }, messenger.Shown);
        }

        [Fact]
        public void OpeningAShownFamilyAfterTheLibraryChangedShowsTheMessage()
        {
            var manager = new Manager();
            var messenger = new Messenger();
            var toolbar = new FamilyControlViewModel(_events, NewSearch(), manager, messenger);
            var list = new FamilyListMultiViewModel(_events, new FamilyModelDisplayMapper());
            _events.GetEvent<FamilyCollectionChangedEvent>().Publish(SelectLibrary(StandardLibrary()).Get());
            // The family is taken while the first library is shown; its .rfa stays on disk.
            var shown = list.FilteredFamilies.First();

            // Selecting another library publishes a new repository, after which opening the family
            // shown earlier is refused with the same message even though its file still exists.
            SelectLibrary(Library("Windows", Family("Window Tilt", Rfa("Windows/Window Tilt.rfa"), 0, "2022", "800x1200:Width=800")));
            list.OpenFamilyCommand.Execute(shown);

            Assert.Empty(manager.Calls);
            Assert.Equal(new[] { "Family file doesn't exist anymore." }, messenger.Shown);
        }

        [Fact]
        public void ExecutorRunsOneQueuedActionPerIdlingTick()
        {
            var host = new UIApplication();
            var executor = new AsyncExecutor(new UIControlledApplication(host));
            var ran = new List<string>();
            // Queued first; if its exception reached the test, RaiseIdling would fail it, so the
            // first tick completes without it and adds nothing.
            executor.Execute(app => throw new InvalidOperationException());
            executor.Execute(app => ran.Add("second"));

            host.RaiseIdling();
            Assert.Empty(ran);
            // The second tick runs the second action; the third finds the queue empty and adds
            // nothing more.
            host.RaiseIdling();
            host.RaiseIdling();

            Assert.Equal(new[] { "second" }, ran);
            // The executor exposes the UIApplication it was given when the idling events were
            // raised.
            Assert.Same(host, executor.UIApp);
        }
    }
}
