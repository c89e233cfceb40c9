/*
 * Hosts the Revit dockable pane that shows an ordered list of app filters and keeps one of them
 * selected. The constructor loads saved visibility and order for the filters and hands this pane's
 * frame and modal presenters to shared static utilities. It then hooks install, uninstall and
 * event-aggregator messages. Each change of SelectedFilter is published as a FilterChanged event.
 * FilterOrderChanged and FiltersChanged messages reorder or replace the list. Each filter's
 * notification count is recomputed from the shop or installed app list when apps are installed or
 * uninstalled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Selnotia.Common;
using Selnotia.Common.DTOs;
using Selnotia.Common.Extensions;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.ModalContentPresenter;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.DataAccess;
using Dalsara.plus4revitDock18.DataAccess.Interfaces;
using Dalsara.plus4revitDock18.Events;
using Dalsara.plus4revitDock18.Events.DTOs;
using Dalsara.plus4revitDock18.Models.AppStore;
using Dalsara.plus4revitDock18.Models.Filters;
using Dalsara.plus4revitDock18.Utils;
using Prism.Events;
using UserControl = System.Windows.Controls.UserControl;
using System;
using System.Windows;
using System.Windows.Input;
using Dalsara.plus4revitDock18.Models.Activation;
using static Dalsara.plus4revitDock18.Models.ClientInfo;
using Dalsara.plus4revitDock18.Views.Activation;
using Dalsara.plus4revitDock18.Views.Themes;
using Selnotia.Dock.Api;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// Interaction logic for SmartRevitDock.xaml
    /// </summary>
    public partial class SmartRevitDock : UserControl, IDockablePaneProvider, INotifyPropertyChanged
    {
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string name = "")
        {

            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        public event PropertyChangedEventHandler PropertyChanged;

        readonly IRepository<FilterSettings> _filterSettingsRepository;
        LinkedList<AppFilter> _filters;
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Set on the first mouse entry and cleared on leave, so the Revit selection is read once
        /// per entry rather than on every MouseEnter.
        /// </summary>
        bool _entered = false;
        /// <summary>
        /// Snapshot of the Revit selection taken when the pointer enters the pane; it is not
        /// refreshed while AllowSelectionRetrieve is false.
        /// </summary>
        public ICollection<ElementId> _selectedIds; //store current selection
        /// <summary>
        /// Null until Page_Loaded or VisibilityChanged picks the first visible filter.
        /// </summary>
        LinkedListNode<AppFilter> _selectedFilter;

        public SmartRevitDock()
        {
            this.InitializeComponent();
            // Must be created before Initialize, because InitializeFilters loads the saved
            // settings through it.
            _filterSettingsRepository = FilterSettings.ConstructFilterSettingsRepository();
            this.DataContext = this;
            _eventAggregator = BootStrapper.EventAggregator;
            // These static assignments let other code navigate and show message boxes inside this
            // pane; a second instance would overwrite them.
            ApplicationControllers.MainFrame = AppsWindowFrame;

            ModalContentMessageBoxUtils.modalPresenter = modalPresenter;
            ModalContentMessageBoxUtils.modalContentPresenter = modalContentPresenter;

            Initialize();
        }

        /// <summary>
        /// The order matters: InitializeHandlers subscribes to each filter's PropertyChanged, so
        /// _filters must already be built by InitializeFilters.
        /// </summary>
        void Initialize()
        {
            InitializeFilters();
            InitializeHandlers();
            SubscribeEvents();
        }

        void InitializeFilters()
        {
            var filters = AppFilterFactory.GetFilters();
            try
            {
                var settings = _filterSettingsRepository?.Load("FilterSettings");
                settings?.Do(s =>
                {
                    s.VisibilityMap.ForEach(p =>
                    {
                        // For each saved (ID, visible) pair, sets visibility on the filter with
                        // that ID; a saved ID with no matching filter is skipped through the empty
                        // Maybe.
                        Maybe<AppFilter>.Some(filters.FirstOrDefault(f => f.ID == p.Item1)).Do(f => f.IsVisible = p.Item2);
                    });
                    // Sorts by each ID's position in the saved order, so factory order A, B with
                    // OrderMap [B, A] gives B, A; OrderBy is stable, so filters with equal keys
                    // keep factory order.
                    _filters = filters.OrderBy(f => s.OrderMap.IndexOf(f.ID)).ToLinkedList();
                });
                // Covers a load that returned no value, which leaves the factory order and
                // visibility.
                if (!settings.HasValue)
                    _filters = filters.ToLinkedList();
            }
            catch
            {
                //no filter settings exist
                _filters = filters.ToLinkedList();
            }

            // Seeds notification flags and counts for every filter before the pane is shown.
            Filters?.ForEach(f => RefreshNotification(f.Value));
        }

        void InitializeHandlers()
        {
            // Turns each local SelectedFilter change into a FilterChanged aggregator event
            // carrying the filter, or null; TitleBarWindow uses it as its DataContext.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(SelectedFilter))
                    _eventAggregator.GetEvent<FilterChanged>().Publish(SelectedFilter == null ? null : SelectedFilter.Value);
            };
            DockMsiAppInstaller.AppInstalled += InstalledAppsChanged;
            ApplicationControllers.AfterUninstall += s => InstalledAppsChanged(null);
            _filters.ForEach(f => f.PropertyChanged += VisibilityChanged);
        }

        void SubscribeEvents()
        {
            _eventAggregator.GetEvent<FilterOrderChanged>().Subscribe(FilterOrderChanged);
            _eventAggregator.GetEvent<FiltersChanged>().Subscribe(ChangeFilters);
        }

        void VisibilityChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(AppFilter.IsVisible))
                return;

            // Reselects only when nothing is selected or the selected filter itself was just
            // hidden; hiding another filter keeps the selection. If no filter is visible, the
            // selection becomes null.
            if (SelectedFilter == null || (SelectedFilter.Value == sender && !SelectedFilter.Value.IsVisible))
                SelectedFilter = Filters.FirstOrDefault(f => f.Value.IsVisible);
        }

        /// <summary>
        /// Revit calls this when registering the pane: it docks on the right, tabbed behind the
        /// Properties palette, 900 units wide.
        /// </summary>
        void IDockablePaneProvider.SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();

            data.InitialState.DockPosition = DockPosition.Right;
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.PropertiesPalette;
            data.FrameworkElement.Width = 900;
        }

        /// <summary>
        /// Defaults kept until SetInitialDockingParameters overwrites them.
        /// </summary>
        DockPosition m_position = DockPosition.Bottom;
        int m_left = 1;
        int m_right = 1;
        int m_top = 1;
        int m_bottom = 1;
        System.Guid m_targetGuid;

        internal void SetInitialDockingParameters(int left, int right, int top, int bottom, DockPosition position, Guid targetGuid)
        {

            m_position = position;
            m_left = left;
            m_right = right;
            m_top = top;
            m_bottom = bottom;
            m_targetGuid = targetGuid;
        }

        private void Page_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Read in Page_MouseEnter; while false, entering the pane leaves _selectedIds as it was.
        /// </summary>
        public bool AllowSelectionRetrieve = true;

        private void Page_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            SelectedFilter = Filters.FirstOrDefault(f => f.Value.IsVisible);
        }

        private void ButtonGetTrialCodeClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ActivationModel.SendTrialRequest();
        }


        private void buttonSendClientInfo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Turns error reporting on, then raises a change with an empty name so bindings
            // re-read every property and show validation; the modal closes and activation runs
            // only when no errors remain.
            ClientInfoSingleton.SupressErrors = false;
            ClientInfoSingleton.OnPropertyChanged(string.Empty);
            if (!ClientInfoSingleton.HasErrors())
            {
                ModalContentMessageBoxUtils.CloseWindow();
                ActivationTextBox.ActivateApplication();
            }

        }

        private void ButtonCloseTrialmessageClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ModalContentMessageBoxUtils.CloseWindow();
        }

        private void Page_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // An exception while reading the selection is swallowed before _entered is set, so the
            // next MouseEnter tries again.
            try
            {
                if(!_entered)
                {
                    if (AllowSelectionRetrieve)
                        _selectedIds = Models.UIApplicationModel.UIApplication.ActiveUIDocument.Selection.GetElementIds();
                    _entered = true;
                }
                  
            }
            catch
            { }

        }

        private void Page_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

            _entered = false;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }

        /// <summary>
        /// The setter always raises PropertyChanged, so assigning the same node publishes
        /// FilterChanged again.
        /// </summary>
        public LinkedListNode<AppFilter> SelectedFilter
        {
            get => _selectedFilter;
            set
            {
                _selectedFilter = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Exposes the nodes rather than the values so navigation can follow Previous and Next.
        /// </summary>
        public IEnumerable<LinkedListNode<AppFilter>> Filters => _filters.Nodes();

        private void PreviousFilter(object sender, System.Windows.RoutedEventArgs e)
        {
            // Needs a selected filter. Walks backward past hidden filters to the nearest visible
            // one: with A visible, B hidden and C selected, it selects A. If none is found, the
            // selection stays.
            for (var n = SelectedFilter; n.Previous != null; n = n.Previous)
                if (n.Previous.Value.IsVisible)
                {
                    SelectedFilter = n.Previous;
                    break;
                }

        }

        private void NextFilter(object sender, System.Windows.RoutedEventArgs e)
        {
            // Mirror of PreviousFilter: walks forward past hidden filters and leaves the selection
            // unchanged when no later filter is visible.
            for (var n = SelectedFilter; n.Next != null; n = n.Next)
                if (n.Next.Value.IsVisible)
                {
                    SelectedFilter = n.Next;
                    break;
                }
        }

        static List<AppDescription> Apps { get; set; }
       
        /// <summary>
        /// Uses the shop list when it and its Apps are non-null, otherwise the installed apps.
        /// HasFlag keeps apps whose AppGroups contain every bit of groupFilter, so a zero filter
        /// keeps all apps.
        /// </summary>
        public static IEnumerable<AppDescription> GetFilteredApps(AppGroup groupFilter)
        {
            var shopApps = ApplicationControllers.MyApps.GetAvailableShopApps();
            return (shopApps?.Apps ?? (IEnumerable<AppDescription>)ApplicationControllers.MyApps.MyApps).Where(a=>a.AppGroups.HasFlag(groupFilter));
        }

        public void FilterOrderChanged(FilterOrderChange orderChange)
        {
            // Maps AddDirection -1 to insert before the neighbour and 1 to insert after it; any
            // other value makes the dictionary lookup throw KeyNotFoundException.
            var queue = new Dictionary<int, Action<LinkedListNode <AppFilter>, LinkedListNode<AppFilter>>>
                {{-1, _filters.AddBefore},{1, _filters.AddAfter}};               
            // First throws if either ID is not in the list.
            var moved = Filters.First(f => f.Value.ID == orderChange.MovedID);
            var neighbour = Filters.First(f => f.Value.ID == orderChange.NeighbourID);
            // The node must be removed first, because LinkedList refuses to add a node that still
            // belongs to a list.
            _filters.Remove(moved);
            queue[orderChange.AddDirection](neighbour, moved);
            OnPropertyChanged(nameof(Filters));
        }

        public void ChangeFilters(IEnumerable<AppFilter> newFilters)
        {
            // The ID is kept because the new list has new nodes; the selection is restored by ID
            // and becomes null if that ID is gone.
            var selectedFilterId = SelectedFilter?.Value.ID;
            // Detaches the old filters so replaced instances no longer trigger VisibilityChanged.
            _filters?.ForEach(f => f.PropertyChanged -= VisibilityChanged);
            _filters = newFilters.ToLinkedList();
            _filters.ForEach(f => f.PropertyChanged += VisibilityChanged);
            SelectedFilter = _filters.Iterate().FirstOrDefault(n => n.Value.ID == selectedFilterId);
            OnPropertyChanged(nameof(Filters));
        }

        void InstalledAppsChanged(AppDescription app)
        {
            // Shared by install and uninstall; the app argument is ignored and every filter is
            // recounted.
            Filters.ForEach(f => RefreshNotification(f.Value));
        }

        private void RefreshNotification(AppFilter filter)
        {
            // Each call to GetFilteredApps rebuilds the app query, so the flag and the count are
            // computed in two separate passes.
            filter.HasNotifications = GetFilteredApps(filter.Group).Any(a => a.HasNotifications);
            filter.NotificationsCount = GetFilteredApps(filter.Group).Count(a => a.HasNotifications);
        }

        private void FilterChanged(object sender, SelectionChangedEventArgs e)
        {
            // Scrolls the list box so the newly selected filter stays in view.
            if (e.AddedItems.Count > 0)
               ((System.Windows.Controls.ListBox)sender).ScrollIntoView(e.AddedItems[0]);
        }
    }
}
