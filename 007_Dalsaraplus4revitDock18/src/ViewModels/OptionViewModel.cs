/*
 * Backs an options view that lists app filters, lets the user reorder and hide them, and saves the
 * result. The constructor builds the filters from AppFilterFactory, then applies stored visibility
 * and order from the repository. The CollectionChanged handler is attached only after that, so the
 * reorder made while loading raises no order events. While the view is open, each pair of
 * collection change notifications becomes one FilterOrderChanged event. Save stores visibility and
 * order and refreshes a snapshot, and closing the view republishes that snapshot through
 * FiltersChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Ac.Mui;
using Selnotia.Common.DTOs;
using Selnotia.Common.Extensions;
using Selnotia.MsiAppInstaller.Controllers;
using Dalsara.plus4revitDock18.DataAccess.Interfaces;
using Dalsara.plus4revitDock18.Events;
using Dalsara.plus4revitDock18.Events.DTOs;
using Dalsara.plus4revitDock18.Models.Filters;
using Dalsara.plus4revitDock18.Utils;
using Dalsara.plus4revitDock18.ViewModels.Base;
using Dalsara.plus4revitDock18.Views.Activation;
using Dalsara.plus4revitDock18.Views.WPF.Base;
using Prism.Events;
using LicenseListPage = Dalsara.plus4revitDock18.Views.Activation.LicenseListPage;

namespace Dalsara.plus4revitDock18.ViewModels
{
    public class OptionViewModel : ViewModelBase
    {
        private readonly IRepository<FilterSettings> _settingsRepository;
        /// <summary>
        /// Collects indices from collection change notifications until two have arrived;
        /// OrderChanged then treats the two as one move and clears the list.
        /// </summary>
        private List<int> _orderChanges;
        /// <summary>
        /// Copies of the filters taken at load and after each Save; because they are new objects,
        /// later edits to the live AppFilter instances do not change this snapshot.
        /// </summary>
        private List<AppFilter> _initialOrder;
        private IEventAggregator _eventAggregator;

        public OptionViewModel(IRepository<FilterSettings> settingsRepository,
            IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            _settingsRepository = settingsRepository;

            Initialize();
        }

        /// <summary>
        /// Filters containing their name and preview (hide/show) in the UI.
        /// </summary>
        public ObservableCollection<AppFilter> AppFilters { get; private set; }

        /// <summary>
        /// Republishes the snapshot taken at load or last save, returning listeners to that order.
        /// </summary>
        public void Cancel()
        {
            _eventAggregator.GetEvent<FiltersChanged>().Publish(_initialOrder);
        }

        public void Save()
        {
            OptionsController.WriteOptionsToRegister();
            var settings = new FilterSettings();
            // Visibility is stored per filter ID and order as the ID sequence; LoadSettings reads
            // both back in the same shape.
            settings.VisibilityMap = AppFilters.Select(f => new Pair<int, bool>(f.ID, f.IsVisible)).ToList();
            settings.OrderMap = AppFilters.Select(f => f.ID).ToList();

            _settingsRepository.Save(settings);
            // The snapshot is refreshed so that a later Cancel or close publishes the saved state
            // rather than the state at load.
            _initialOrder = AppFilters.Select(f => MakeFilterCopy(f)).ToList();
        }

        #region OpenLicensesCommand:ICommand

        public ICommand OpenLicensesCommand { get; private set; }

        private void ExecuteOpenLicensesCommand(object obj)
        {
            // Opens the license list as a modal dialog with a fresh model on the bootstrapper's
            // shared event aggregator; ShowDialog blocks until that window closes.
            LicenseListPage licenseList = new LicenseListPage(new Models.Activation.LicenseListModel(BootStrapper.EventAggregator));
            licenseList.ShowDialog();
        }
        #endregion

        private void OrderChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add and Remove notifications leave their unused index at -1, so Max yields the index
            // that was actually set; for a Move it takes the larger of the two positions.
            _orderChanges.Add(Math.Max(e.NewStartingIndex, e.OldStartingIndex));

            if (_orderChanges.Count >= 2)
            {
                // delta is 1 when the second index is the last slot, otherwise -1, and the mirror
                // is the filter at index minus delta. Example: with 5 filters and index 4, delta
                // is 1 and the mirror is at 3; with index 2, delta is -1 and the mirror is at 3.
                var delta = _orderChanges[1] + 1 >= AppFilters.Count ? 1 : -1;
                var mirrorFilterId = AppFilters[_orderChanges[1] - delta].ID;
                var movedFilterId = AppFilters[_orderChanges[1]].ID;

                _eventAggregator.GetEvent<FilterOrderChanged>().Publish(new FilterOrderChange(movedFilterId, mirrorFilterId, delta));

                _orderChanges.Clear();
            }
        }

        /// <summary>
        /// Property-by-property copy into a new AppFilter; any property not listed here keeps its
        /// default value in the copy.
        /// </summary>
        private AppFilter MakeFilterCopy(AppFilter source)
        {
            return new AppFilter()
            {
                Group = source.Group,
                ID = source.ID,
                HasNotifications = source.HasNotifications,
                NotificationsCount = source.NotificationsCount,
                IsVisible = source.IsVisible,
                Name = source.Name,
                NotSelectedImage = source.NotSelectedImage,
                SelectedImage = source.SelectedImage,
                Logo = source.Logo
            };
        }

        /// <summary>
        /// Every close publishes the snapshot order, which after Save is the saved order.
        /// </summary>
        private void ViewClosed()
        {
            Cancel();
        }

        #region Initialization methods

        /// <summary>
        /// Order matters. LoadSettings needs the collection from InitializeCollections, and
        /// handlers attach last so they bind to the collection LoadSettings may replace and do not
        /// see its reordering.
        /// </summary>
        private void Initialize()
        {
            InitializeCollections();
            InitializeCommands();
            LoadSettings();
            InitializeHandlers();
        }

        private void InitializeCollections()
        {
            AppFilters = new ObservableCollection<AppFilter>(AppFilterFactory.GetFilters());
            _orderChanges = new List<int>(2);
        }

        private void InitializeCommands()
        {
            OpenLicensesCommand = new RelayCommand(ExecuteOpenLicensesCommand);
        }

        private void InitializeHandlers()
        {
            Close += s => ViewClosed();
            AppFilters.CollectionChanged += OrderChanged;
        }

        private void LoadSettings()
        {
            // Any exception during loading is swallowed, leaving whatever state was reached before
            // the throw.
            try
            {
                // When Load returns null, the factory order from InitializeCollections stays.
                // Stored visibility is matched by ID, and entries whose ID matches no filter
                // change nothing.
                _settingsRepository?.Load(null)
                    ?.Do(s =>
                    {
                        s.VisibilityMap.ForEach(v =>
                        {
                            AppFilters.Where(f => f.ID == v.Item1).ForEach(f => f.IsVisible = v.Item2);
                        });

                        if (AppFilters != null)
                        {
                            // Sorts by each ID's position in OrderMap. IDs missing from OrderMap
                            // get -1 and sort first, keeping their relative order because OrderBy
                            // is stable. Example: OrderMap [3,1] with filters 1,2,3 gives 2,3,1.
                            AppFilters = new ObservableCollection<AppFilter>(AppFilters.OrderBy(f => s.OrderMap.IndexOf(f.ID)));
                        }
                    });

                // If loading leaves no filters, the list falls back to the factory filters.
                if (AppFilters == null || AppFilters.Count == 0)
                {
                    AppFilters = new ObservableCollection<AppFilter>(AppFilterFactory.GetFilters());
                }

                _initialOrder = AppFilters?.Select(f => MakeFilterCopy(f)).ToList();
            }
            catch { }
        }
        #endregion
    }
}
