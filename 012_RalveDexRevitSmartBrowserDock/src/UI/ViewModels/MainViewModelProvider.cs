/*
 * Builds the whole main view model graph in a single Provide call. One event aggregator, one
 * messenger and one settings repository are created there and handed to every child that needs
 * them, so the panels exchange events and read settings through the same objects. The helper
 * methods assemble each child from its concrete repositories, factories, mappers and managers.
 * Settings repository creation temporarily replaces two app-domain configuration values while it
 * resolves the settings file and removes empty paths, then puts the earlier values back.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Prism.Events;

using RalveDex.Revit.SmartBrowserDock.DataAccess.Repositories;
using RalveDex.Common.ValueProviders.Interfaces;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Repository.Repositories.Implementations;
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Data.Xml.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data;
using RalveDex.Revit.SmartBrowserDock.Common.Executer;
using RalveDex.Revit.SmartBrowserDock.Common.Messaging;
using RalveDex.Revit.SmartBrowserDock.Common.Construction;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Managers;
using RalveDex.Revit.SmartBrowserDock.UI.Factories;
using RalveDex.Revit.SmartBrowserDock.UI.Models.DisplayModels;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Services;
using RalveDex.Revit.SmartBrowserDock.UI.Mapping.DisplayMapping;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Searching.Factory;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Filtering.Factories;
using RalveDex.Revit.SmartBrowserDock.Common.DataStructures;
using RalveDex.Revit.SmartBrowser.ParameterUtils;
using RalveDex.Utilities;
using AppDomainUtils = RalveDex.Utilities.AppDomainUtils;

#endregion Using Directives

namespace RalveDex.Revit.SmartBrowserDock.UI.ViewModels
{
    public class MainViewModelProvider : IProvider<MainMultiViewModel>
    {
        /// <summary>
        /// Passed on to the family manager and the options view model; its UIApp also supplies the
        /// active document for the filters.
        /// </summary>
        IAsyncExecutor _asyncExecutor;

        public MainViewModelProvider(IAsyncExecutor asyncExecutor)
        {
            this._asyncExecutor = asyncExecutor;
        }

        public MainMultiViewModel Provide()
        {
            // A new aggregator for each call, so view models from separate Provide calls do not
            // receive each other's events.
            var eventAggregator = new EventAggregator();
            var defaultMessageService = new DefaultMessenger(Ac.Mui.Localization.GetString("labelSmartBrowserFree", "Smart Browser Free"));
            var configProvider = CreateSettingsProvider();
            var familyRepositoriesViewModel = CreateFamilyRepositoriesMultiViewModel(configProvider, eventAggregator, _asyncExecutor, defaultMessageService);
            var familyTypesViewModel = new FamilyTypesViewModel(eventAggregator);
            var familyListViewModel = CreateFamilyListViewModel(eventAggregator);
            // The types view model is passed in so the placement prompt can read its currently
            // selected type.
            var familyControlViewModel = CreateFamilyControlViewModel(
                eventAggregator,
                _asyncExecutor,
                defaultMessageService,
                familyTypesViewModel);
            // Either null-conditional step yields null when there is no UI application or no
            // active document, and that null is handed to the filter repository.
            var familyFiltersViewModel = CreateFamilyFiltersViewModel(eventAggregator, _asyncExecutor.UIApp?.ActiveUIDocument?.Document);
            var optionsMainViewModel = CreateOptionsMainViewModel(configProvider, eventAggregator, defaultMessageService, _asyncExecutor);

            // TypeParametersViewModel is created inline but shares the same aggregator as the
            // others.
            return new MainMultiViewModel(familyListViewModel,
                familyControlViewModel,
                familyRepositoriesViewModel,
                familyTypesViewModel,
                new TypeParametersViewModel(eventAggregator),
                familyFiltersViewModel,
                optionsMainViewModel);
        }

        #region Helper methods

        internal static FamilyRepositoriesMultiViewModel CreateFamilyRepositoriesMultiViewModel(
            IRepository<BrowseSettingsv2> configProvider,
            IEventAggregator eventAggregator,
            IAsyncExecutor asyncExecutor,
            IMessenger defaultMessageService)
        {
            // Settings are read once here, so the library list is fixed when this view model is
            // built.
            var settings = configProvider.Load();

            List<FamiliesLibraryLocation> locationsList = new List<FamiliesLibraryLocation>();
            // The active library goes first, then the available ones whose ID is not already
            // present. For example, with active A (ID 1) and available [B (2), A (1), C (3)], the
            // list becomes [A, B, C].
            if (settings.ActiveLibrary() != null)
                locationsList.Add(settings.ActiveLibrary());

            if (!CollectionUtils.IsNullOrEmptyIList(settings?.AvailableLibraries))
            {
                foreach (var familiesLocation in settings.AvailableLibraries)
                {
                    if (!locationsList.Any(x => x.ID == familiesLocation?.ID))
                    {
                        locationsList.Add(familiesLocation);
                    }
                }
            }

            return new FamilyRepositoriesMultiViewModel(
                eventAggregator,
                configProvider,
                locationsList);
        }

        internal static IRepository<BrowseSettingsv2> CreateSettingsProvider()
        {
            // The current values are kept so they can be restored; an absent key yields the empty
            // string.
            var productLi = AppDomainUtils.ConfigAppDomain.GetValue("ApplicationData_ProductLI", "");
            var subProductLi = AppDomainUtils.ConfigAppDomain.GetValue("ApplicationData_SubProductLI", "");
            var currentProductLi = Properties.Resources.ApplicationData_ProductLI;
            var currentSubProductLi = Properties.Resources.ApplicationData_SubProductLI;

            // This assembly's resource values stay in place while the settings file name is
            // resolved and the repository is built and cleaned below.
            AppDomainUtils.ConfigAppDomain.SetValue("ApplicationData_ProductLI", currentProductLi);
            AppDomainUtils.ConfigAppDomain.SetValue("ApplicationData_SubProductLI", currentSubProductLi);

            var settingsLocation = AppDomainUtils.ApplicationData.GetFileName("BrowserSettings.xml", false);
            IXmlReader<BrowseSettingsv2> reader = new XmlFullReader<BrowseSettingsv2>(settingsLocation);
            IFactory<BrowseSettingsv2> factory = new DefaultSettingsFactoryv2();
            XmlFileRepository<BrowseSettingsv2> configProvider = new XmlFileRepository<BrowseSettingsv2>(settingsLocation, reader, factory);

            // Runs before the values are restored, so the cleanup works on the repository built
            // under this assembly's values.
            BrowseSettingsv2.RemoveAllEmptyPaths(configProvider);

            // Restores the earlier values so other code reading these app-domain keys sees what it
            // had before.
            AppDomainUtils.ConfigAppDomain.SetValue("ApplicationData_ProductLI", productLi);
            AppDomainUtils.ConfigAppDomain.SetValue("ApplicationData_SubProductLI", subProductLi);
            return configProvider;
        }

        internal static FamilyListMultiViewModel CreateFamilyListViewModel(IEventAggregator eventAggregator)
        {
            IModelDisplayMapper<FamilyModel, FamilyDisplayModel> mapper = new FamilyModelDisplayMapper();

            return new FamilyListMultiViewModel(eventAggregator, mapper);
        }

        internal static FamilyControlViewModel CreateFamilyControlViewModel(
            IEventAggregator eventAggregator,
            IAsyncExecutor asyncExecutor,
            IMessenger defaultMessageService,
            FamilyTypesViewModel familyTypesViewModel)
        {
            // The lambda reads the selected type's name when placement is prompted, not now, so it
            // uses whatever type is selected at that time.
            var familyPlacePromptService = new FamilyPlacePromptService(() => familyTypesViewModel.SelectedType.Name);
            // The async manager receives a function that builds a FamilyModelManager from a
            // UIApplication, rather than a ready manager, and both managers share the one
            // messenger.
            return new FamilyControlViewModel(eventAggregator,
                new FamilySearchMainViewModel(
                    eventAggregator,
                    new FamilyValueGetterModelRepository(),
                new SearchModelRepository(),
                new FamilyModelSearcherFactory(),
                new FamilyTypeModelSearcherFactory(),
                new SearchSettings()),
                new AsyncFamilyModelManager(uiApplication => new FamilyModelManager(uiApplication, defaultMessageService, familyPlacePromptService.PropmtFamilyPlacement),
                asyncExecutor,
                defaultMessageService),
                defaultMessageService);
        }

        internal static FamilyFiltersViewModel CreateFamilyFiltersViewModel(IEventAggregator eventAggregator, Document doc)
        {
            // The fixed filter list holds only an EmptyFilterFactory; user-chosen factories come
            // from the lambda below.
            var filters = new IFilterFactory<FamilyModel>[]
            {
                new EmptyFilterFactory(),
            };

            var familyFilterFactories = new FilterFactoryListViewModel(
                new FilterFactoryDisplayModelRepository(doc),
                eventAggregator);

            // The last argument is a lambda that reads the selection each time it is invoked, so
            // later changes in the factory list take effect.
            return new FamilyFiltersViewModel(
                familyFilterFactories,
                eventAggregator,
                filters,
                new FilterTreeSearcherFactory<FamilyModel>(),
                () => familyFilterFactories.GetSelectedFactories());
        }

        internal static OptionsMainViewMultiModel CreateOptionsMainViewModel(
            IRepository<BrowseSettingsv2> configProvider,
            IEventAggregator eventAggregator,
            IMessenger defaultMessageService,
            IAsyncExecutor asyncExecutor)
        {
            IFactory<IRepositoryWithMaybe<string>, string> repositoryFactory = new FilesRepositoryFactory();
            // Both reader factories take the same settings, library location and UIApplication
            // tuple and differ only in the concrete factory.
            IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>> _paramFromFamiliesFactory = new FamilyReaderFactoryv2();
            IFactory<FamilyReader, Tuple<BrowseSettingsv2, FamiliesLibraryLocation, UIApplication>> _paramFromFamiliesUpdateFactory = new FamilyReaderForSyncFactoryv2();

            // Maps a storage-location path to an XML repository that reads the XmlInformation
            // element. FileInformationMultiViewModel calls it with the active library's location
            // each time it loads.
            var fileInfoRepoFactory = new QuickFactory<IRepositoryWithMaybe<XmlInformation>, string>(
                p => new XmlFileRepositoryWithMaybe<XmlInformation>(
                    p,
                    new XmlPartialReader<XmlInformation>(nameof(XmlInformation))));

            var fileInfo = new FileInformationMultiViewModel(
                fileInfoRepoFactory,
                configProvider,
                defaultMessageService);

            // The options view model receives the same settings repository, messenger, aggregator
            // and executor as the rest of the graph.
            return new OptionsMainViewMultiModel(
                fileInfo,
                defaultMessageService,
                configProvider,
                repositoryFactory,
                eventAggregator,
                asyncExecutor,
                _paramFromFamiliesFactory,
                _paramFromFamiliesUpdateFactory);
        }

        #endregion Helpers
    }
}
