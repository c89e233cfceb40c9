/*
 * Shows the apps of one app group as a list, remembers a user-chosen order of that list for each
 * group in an XML file, and builds a command menu for the selected app whose items run commands
 * inside Revit. A FilterChanged event sets the current filter and calls RefreshBindings, which
 * runs BindData. The first BindData loads the saved order. Later calls first save the order of the
 * list being replaced under the previous group. BindData then builds a fresh filtered collection,
 * applies the saved order and binds it. Selecting a trial or activated app leads through
 * LoadAppCommands to BindCommands, and clicking a menu item loads the command class by reflection
 * and queues it for execution. The static controller events are subscribed in the constructor,
 * subscribed again in Loaded and removed in Unloaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO;
using Selnotia.Common.Extensions;
using Selnotia.Dock.Api.Model.Apps;
using Dalsara.plus4revitDock18.Models;
using Dalsara.plus4revitDock18.Helpers;
using System.Windows.Input;
using Prism.Events;
using Dalsara.plus4revitDock18.Models.Filters;
using System.ComponentModel;
using Selnotia.Utilities;
using System.Windows.Controls.Primitives;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Models.AppStore;
using System.Windows;
using Ac.AppApi.Models.Menu;
using Dalsara.plus4revitDock18.Views.Controls;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Selnotia.XPlorerBar.Library.Implementation;
using Selnotia.MsiAppInstaller;
using Dalsara.plus4revitDock18.Utils;
using System.Diagnostics.CodeAnalysis;
using Ac.AppApi.Controllers.Interfaces;
using System.Reflection;
using Dalsara.plus4revitDock18.Views.WPF;
using Autodesk.Revit.UI;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Microsoft.Win32;
using System.Windows.Markup;
using Dalsara.plus4revitDock18.Events;
using static Dalsara.plus4revitDock18.Models.ClientInfo;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// Interaction logic for AppStoremainWindow.xaml
    /// </summary>
    public partial class AppStoremainWindow : UserControl
    {
        /// <summary>
        /// Taken from BootStrapper in the constructor and used only to subscribe to the filter and
        /// license events.
        /// </summary>
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Backing fields for the two commands. They are created on first read, and the public
        /// setters can replace them.
        /// </summary>
        private ICommand _installAll;
        private ICommand _uninstallAll;
        /// <summary>
        /// Group currently shown. When it is null, BindData binds an empty list and skips ordering.
        /// </summary>
        private AppFilter _currentFilter;
        /// <summary>
        /// Group of the list that was bound last. BindData saves that list's order under this group
        /// before it overwrites the field with the current filter.
        /// </summary>
        private AppFilter _previousFilter;
        /// <summary>
        /// Each use of these view and binding fields checks for null first. They are refreshed when
        /// an app's ActivationStatus changes, and availabelApps is also refreshed when the filter
        /// text changes.
        /// </summary>
        private CollectionViewSource availabelApps;
        private AutoRefreshableCollectionViewSource purchuasedApps;
        private BindingExpressionBase bindingPurchuasedExpression;
        /// <summary>
        /// Maps each group to app ID → saved position. It is filled on the first BindData, updated
        /// by SaveOrder and written back whole to the settings file.
        /// </summary>
        private SerializableDictionary<AppGroup, SerializableDictionary<Guid, int>> _groupedOrderedApps;
        /// <summary>
        /// Becomes true after the first BindData has ordered its list. AppsOrderChanged only writes
        /// the order to disk once this is true.
        /// </summary>
        private bool _DataLoaded;

        /// <summary>
        /// Created on first read. It forwards the command parameter to InstallAllAppsForToolGroup.
        /// </summary>
        public ICommand InstallAll
        {
            get
            {
                if (_installAll == null)
                {
                    _installAll = new RelayCommand((param) =>
                    {
                        InstallAllAppsForToolGroup(param);
                    });
                }
                return _installAll;
            }
            set
            {
                _installAll = value;
            }
        }

         /// <summary>
         /// Created on first read. It forwards the command parameter to
         /// UnnstallAllAppsForToolGroup.
         /// </summary>
         public ICommand UninstallAll
        {
            get
            {
                if (_uninstallAll == null)
                {
                    _uninstallAll = new RelayCommand((param) =>
                    {
                        UnnstallAllAppsForToolGroup(param);
                    });
                }
                return _uninstallAll;
            }
            set
            {
                _uninstallAll = value;
            }
        }

        /// <summary>
        /// Setting this property does not rebind the list. Only ChangeFilter, driven by the
        /// FilterChanged event, sets the filter and refreshes.
        /// </summary>
        public AppFilter CurrentFilter
        {
            get
            {
                return _currentFilter;
            }
            set { _currentFilter = value; }
        }

        public AppFilter PreviousFilter
        {
            get { return _previousFilter; }
            set { _previousFilter = value; }
        }

        /// <summary>
        /// This file name is combined with the install root, the dock tools folder and the current
        /// Revit version folder. InitializeOrderOfApps reads the file and SaveOrder writes it.
        /// </summary>
        private string _appOrderSettingsFileName = "AppOrderSettingsV1.xml";

        /// <summary>
        /// The static event subscriptions made here are repeated in Page_Loaded_1 after removing
        /// them first, so a control that is loaded right after construction keeps only one handler
        /// per event.
        /// </summary>
        public AppStoremainWindow()
        {
            this.InitializeComponent();
            _eventAggregator = BootStrapper.EventAggregator;

            // subscribe to ApplicationControllers events..
            ApplicationControllers.AppsReloaded += RefreshBindings;

            // NB: The install/reinstall/uninstall and the new upgrade 
            // events have been moved to the XAML bindings
            // to avoid the Events approach has been used..
            // Commands approach has bee used instead

            ApplicationControllers.ActivateAppClick += ActivateAppClick;

            // A filter change stores the new group and rebuilds the list through ChangeFilter.
            _eventAggregator.GetEvent<FilterChanged>().Subscribe(ChangeFilter);

            // Removing and activating a license both trigger a full reload of the apps followed by
            // a rebind.
            _eventAggregator.GetEvent<LicenseRemovedEvent>().Subscribe(ActivationChanged);
            _eventAggregator.GetEvent<LicenseActivatedEvent>().Subscribe(ActivationChanged);
        }

        /// <summary>
        /// Public entry point for rebuilding the list. Any exception from BindData is swallowed,
        /// including cast or lookup failures inside it.
        /// </summary>
        public void RefreshBindings()
        {
            try
            {

                this.BindData();
            }
            catch
            {
                // in case the window has been closed..
            }
        }

        /// <summary>
        /// This method is called when the panel is created or
        /// when the number of installed apps changes. The method on executes
        /// when the panel is visible..
        /// </summary>
        private void BindData()
        {
            // On the first call there is no order map yet and no earlier list to save, so the map
            // is loaded instead.
            if (_groupedOrderedApps == null)
            {
                this.InitializeOrderOfApps();
            }
            else
            {
                // AppsPanel.DataContext holds the collection bound by the previous SetDataContext
                // call. If it holds anything else, the cast throws and RefreshBindings swallows
                // the exception.
                var appListViewItems = (ObservableCollection<AppDescription>)this.AppsPanel.DataContext;
                if (appListViewItems != null && appListViewItems.Count > 0)
                {
                    if (_previousFilter != null)
                    {
                        // The old list is saved under the group it was shown for. This has to
                        // happen before _previousFilter is overwritten further down.
                        this.SaveOrder(_previousFilter.Group, appListViewItems);
                    }
                    // The listener is detached so that the replaced list, which is no longer
                    // shown, cannot save its order into the newly selected group later.
                    appListViewItems.CollectionChanged -= this.AppsOrderChanged;
                }
            }

            // GetFilteredApps attaches AppsOrderChanged to the new collection before OrderApps
            // rearranges it.
            var filterAppList = this._currentFilter == null ?
                    new ObservableCollection<AppDescription>() :
                    this.GetFilteredApps(this._currentFilter.Group);
            

            var apps = filterAppList;
            if (this._currentFilter != null)
            {
                // Rearranges the fresh list in place to match the positions saved for this group.
                this.OrderApps(apps, this._currentFilter.Group);
            }

            _DataLoaded = true;
            _previousFilter = _currentFilter;

            if (apps != null)
            {
                // A stored connection error is shown once and then cleared, so later rebinds do
                // not show it again.
                if (!string.IsNullOrWhiteSpace(ApplicationControllers.ErrorMessageOnConnection))
                {
                    try
                    {
                        MessageBoxUtils.ShowErrorMessage(ApplicationControllers.ErrorMessageOnConnection);
                        ApplicationControllers.ErrorMessageOnConnection = "";
                    }
                    catch
                    {
                    }
                }

                // track changes in the status for each row..
                foreach (var app in apps)
                {
                    // Removing the handler before adding it keeps the count at one when the same
                    // AppDescription objects come back in later binds.
                    app.PropertyChanged -= AppStoremainWindow_PropertyChanged;
                    app.PropertyChanged += AppStoremainWindow_PropertyChanged;
                }

                SetDataContext(apps);
                this.appStoreScrollViewer.Visibility = System.Windows.Visibility.Visible;
                this.stackPanelOffline.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.appStoreScrollViewer.Visibility = System.Windows.Visibility.Collapsed;
                this.stackPanelOffline.Visibility = System.Windows.Visibility.Visible;
                this.textBlockErrorMessage.Text = ApplicationControllers.ErrorMessageOnConnection;
            }
        }

        /// <summary>
        /// The control becomes its own DataContext so that bindings to InstallAll and UninstallAll
        /// resolve. The list itself goes only to AppsPanel.
        /// </summary>
        private void SetDataContext(IEnumerable<AppDescription> apps)
        {
            this.DataContext = this;
            this.AppsPanel.DataContext = apps;
        }

        /// <summary>
        /// Collects the shown apps with status NotInstalled or UpgradeReady and hands them to
        /// ApplicationControllers.InstallAppsClicked. An empty selection sends nothing, and every
        /// exception is swallowed.
        /// </summary>
        public void InstallAllAppsForToolGroup(object param)
        {
            try
            {
                var appsForCurrentView = AppsPanel.DataContext as IEnumerable<AppDescription>;
                if (appsForCurrentView != null)
                {
                    if (appsForCurrentView.Any(app => (app.AppInstallStatus == AppStoreStatus.NotInstalled || app.AppInstallStatus == AppStoreStatus.UpgradeReady)))
                    {
                        var notInstalledAppsList =
                            appsForCurrentView.ToList().FindAll(
                                x =>
                                    x.AppInstallStatus == AppStoreStatus.NotInstalled ||
                                    x.AppInstallStatus == AppStoreStatus.UpgradeReady);

                        if (!CollectionUtils.IsNullOrEmptyIList(notInstalledAppsList))
                        {
                            try
                            {
                                ApplicationControllers.InstallAppsClicked(notInstalledAppsList);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collects the shown apps whose status is Installed or UpgradeReady. Exceptions are
        /// swallowed.
        /// </summary>
        public void UnnstallAllAppsForToolGroup(object param)
        {
            try
            {
                var appsForCurrentView = AppsPanel.DataContext as IEnumerable<AppDescription>;

                if (appsForCurrentView != null)
                {
                    if (appsForCurrentView.Any(app => (app.AppInstallStatus == AppStoreStatus.Installed || app.AppInstallStatus == AppStoreStatus.UpgradeReady)))
                    {
                        var someAppIsUnstallable =
                            appsForCurrentView.ToList().FindAll(
                                x =>
                                    x.AppInstallStatus == AppStoreStatus.Installed ||
                                    x.AppInstallStatus == AppStoreStatus.UpgradeReady);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When an app's ActivationStatus changes, the view filters run again and the purchased
        /// binding is pushed to its target, so the app can move between the filtered views.
        /// </summary>
        private void AppStoremainWindow_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e != null)
                {
                    if (e.PropertyName == "ActivationStatus")
                    {
                        availabelApps?.View?.Refresh();
                        bindingPurchuasedExpression?.UpdateTarget();
                    }
                }
            }
            catch
            {
            }
        }

        private void Apps_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Refreshing the view makes its filter run again against the new text.
        /// </summary>
        private void txtFilter_TextChanged_1(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                if ((object)availabelApps != null)
                {
                    availabelApps.View.Refresh();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The app ID comes from the Tag of the clicked button's parent Grid. If the parent is not
        /// a Grid, or the ID is not among the available shop apps, nothing happens.
        /// </summary>
        private void AppButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                var gridContainingButton = (System.Windows.Controls.Grid)((System.Windows.Controls.Button)sender).Parent;
                var apdId = gridContainingButton.Tag.ToString();

                if (!string.IsNullOrWhiteSpace(apdId))
                {
                    AvailableApps availableApp = ApplicationControllers.MyApps.GetAvailableShopApps();
                    if (availableApp != null)
                    {
                        AppDescription app = availableApp.FindApp(apdId);

                        if (app != null)
                        {
                            ApplicationControllers.AppClicked(app);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true when the object is an AppDescription that is trial or activated, or
        /// installed. Any other object, or an exception, gives false.
        /// </summary>
        public bool IsActivatedApp(object obj)
        {
            try
            {
                var app = obj as AppDescription;
                if (app != null)
                {
                    var isActivated = IsActivatedApp(app);
                    var isInstalled = app.IsAppInstalled();

                    if (isActivated || isInstalled)
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Filter callback for a CollectionViewSource. It uses the same test as the object overload
        /// and writes the answer to e.Accepted, which is false on any failure.
        /// </summary>
        public void IsActivatedApp(object sender, FilterEventArgs e)
        {
            try
            {
                var app = e.Item as AppDescription;
                if (app != null)
                {
                    var isActivated = IsActivatedApp(app);
                    var isInstalled = app.IsAppInstalled();

                    if (isActivated || isInstalled)
                    {
                        e.Accepted = true;
                        return;
                    }
                }
            }
            catch
            {
            }

            e.Accepted = false;
        }

        /// <summary>
        /// Trial apps count as activated here.
        /// </summary>
        private static bool IsActivatedApp(AppDescription app)
        {
            return app.IsAppTrialOrActivated();
        }

        /// <summary>
        /// Accepts only items that are AppDescription and report IsAppTrial. Everything else is
        /// rejected.
        /// </summary>
        public void IsTrialApp(object sender, FilterEventArgs e)
        {
            try
            {
                var app = e.Item as AppDescription;
                if (app != null && app.IsAppTrial())
                {
                    e.Accepted = true;
                    return;
                }
            }
            catch
            {
            }

            e.Accepted = false;
        }


        /// <summary>
        /// Criterias for including an app into the ToBuyApps
        /// view are:
        /// 1. The app has not yet been activated.
        /// 2. The app has not already been installed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void IsNotActivatedApp(object sender, FilterEventArgs e)
        {
            // First lets IsActivatedApp fill e.Accepted, then inverts it below and also rejects
            // apps whose status says Installed or UpgradeReady.
            this.IsActivatedApp(sender, e);
            var isInstalled = false;
            var app = e.Item as AppDescription;

            // For example, an app that is neither trial, activated nor installed gets Accepted
            // false from the first filter. With status NotInstalled, the result is !false &
            // !false, which is true. With status Installed, the result is false.
            if (app != null)
            {
                if (app.AppInstallStatus == AppStoreStatus.UpgradeReady ||
                    app.AppInstallStatus == AppStoreStatus.Installed)
                {
                    isInstalled = true;
                }
            }
            
            // Note the logical and negation of the
            // previous filter (where IsActivatedApp was used)
            e.Accepted = !e.Accepted & !isInstalled;
        }

        /// <summary>
        /// Finds the Grid that contains the expander and the row it sits in. An expanded row takes
        /// the remaining space, and a collapsed row shrinks to its content. The bounds check skips
        /// row numbers outside the grid's definitions.
        /// </summary>
        private void ExpanderExpandedChanged(object sender, RoutedEventArgs e)
        {
            try
            {
                var exapnderToolTipContainer = sender as Expander;
                var currentGrid = VisualTreeUtils.FindAncestor<Grid>(exapnderToolTipContainer);
                var rowNumber = Grid.GetRow(exapnderToolTipContainer);

                if (currentGrid.RowDefinitions.Count > rowNumber && rowNumber >= 0)
                {
                    currentGrid.RowDefinitions[rowNumber].Height = exapnderToolTipContainer.IsExpanded
                        ? new GridLength(1, GridUnitType.Star) // When expanded take remaining space
                        : GridLength.Auto; // Else collapse to content height
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Save for later..
        /// When using vertical alignment of the
        /// content of a Grid with a Stretch strategy
        /// the wpf engine complains that all
        /// available height is taken..
        /// The method returns the height of the
        /// content and updates the content of
        /// the control..so that
        /// .VerticalAlignment prop is set to
        /// .Stretch..
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        private double GetControlsHeightWithoutStetch(Control control)
        {
            // Stays -1 if measuring fails. Otherwise the control is measured with Top alignment,
            // and Stretch is set again afterwards.
            double actualHeight = -1;
            try
            {
                control.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                control.UpdateLayout();
                actualHeight = control.ActualHeight;
                control.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
                control.UpdateLayout();
            }
            catch
            {
            }
            return actualHeight;
        }


        /// <summary>
        /// When the selection is cleared with nothing new selected, the removed item is selected
        /// again, so the list keeps its selection once there is one. That assignment raises
        /// SelectionChanged again with the item among AddedItems.
        /// </summary>
        public void appStoreListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var apps = e.Source as ListView;

            if (e.AddedItems.Count == 0 && e.RemovedItems.Count > 0)
            {
                ((Selector)sender).SelectedItem = e.RemovedItems[0];
                return;
            }

            // Only trial or activated apps get their command menu loaded.
            foreach (AppDescription app in e.AddedItems)
            {
                if (app.IsAppTrialOrActivated())
                {
                    LoadAppCommands(app);
                }
            }
        }

        public void myToolsListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var apps = e.Source as ListView;
        }


        /// <summary>
        /// Without a selection, the description panel is hidden. With a selection, a new
        /// ActivationModel is created on each call and the panel is bound to the selected app.
        /// </summary>
        private void SetAppDescriptionVisibility()
        {
            if (AppsPanel.SelectedItem == null)
            {
                appDescriptionPanel.Visibility = Visibility.Collapsed;
            }
            else
            {
                activateToolTextBox.DataContext = new Models.Activation.ActivationModel(Dalsara.plus4revitDock18.Utils.BootStrapper.EventAggregator);
                activateToolTextBox.Visibility = Visibility.Visible;

                // General area
                appDescriptionPanel.Visibility = Visibility.Visible;
                appDescriptionPanel.DataContext = AppsPanel.SelectedItem;
            }
        }

        /// <summary>
        /// Each wheel notch scrolls two lines up or down, whatever the size of Delta. Marking the
        /// event handled stops the default scroll amount.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scv = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scv.LineUp();
                scv.LineUp();
            }
            else
            {
                scv.LineDown();
                scv.LineDown();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Selects the app, scrolls it into view, expands the description, highlights the
        /// activation box with a one-pixel blue border and moves keyboard focus to its text box.
        /// Focusable is set before the focus calls so that they can take effect.
        /// </summary>
        public void ActivateAppClick(AppDescription app)
        {
            if (app != null)
            {
                AppsPanel.SelectedItem = app;
                // Ensure visible
                AppsPanel.ScrollIntoView(AppsPanel.SelectedItem);
                appDescriptionExpanderHeader.IsExpanded = true;
                activateToolTextBox.Visibility = Visibility.Visible;

                // Adds a border
                activateToolTextBox.BorderBrush = new SolidColorBrush(Color.FromRgb(0, 0, 255));
                activateToolTextBox.BorderThickness = new Thickness(1);
                activateToolTextBox.activationTextBox.Focusable = true;
                FocusManager.SetFocusedElement(activateToolTextBox, activateToolTextBox.activationTextBox);
                Keyboard.Focus(activateToolTextBox.activationTextBox);
            }
        }

        /// <summary>
        /// Unloaded removes the static subscriptions, so they are added again here. Removing each
        /// one first prevents doubles when the constructor has already added them. SelectedIndex -1
        /// starts with no app selected.
        /// </summary>
        private void Page_Loaded_1(object sender, RoutedEventArgs e)
        {
            DockMsiAppInstaller.AppInstalled += AppInstalled;
            ApplicationControllers.AfterUninstall += AppUninstalled;
            ApplicationControllers.AppsReloaded -= RefreshBindings;
            ApplicationControllers.AppsReloaded += RefreshBindings;
            ApplicationControllers.ActivateAppClick -= ActivateAppClick;
            ApplicationControllers.ActivateAppClick += ActivateAppClick;
            Dalsara.plus4revitDock18.Views.Themes.ThemeManager.ApplyCurrentTheme(this);
            AppsPanel.SelectedIndex = -1;
        }

        /// <summary>
        /// Detaches every static controller event so they no longer call into this control while it
        /// is unloaded, and drops its DataContext.
        /// </summary>
        private void Page_Unloaded(object sender, RoutedEventArgs e)
        {
            DockMsiAppInstaller.AppInstalled -= AppInstalled;
            ApplicationControllers.AfterUninstall -= AppUninstalled;
            ApplicationControllers.AppsReloaded -= RefreshBindings;

            ApplicationControllers.ActivateAppClick -= ActivateAppClick;
            this.DataContext = null;
        }

        /// <summary>
        /// Clearing the selection first makes the next assignment a real selection change even when
        /// the installed app was already selected, so the selection handlers run for it again. The
        /// app is matched by AppGUID, and no match leaves no selection.
        /// </summary>
        private void AppInstalled(AppDescription app)
        {
            AppsPanel.SelectedItem = null;
            AppsPanel.SelectedItem =
                ((IEnumerable<AppDescription>) AppsPanel.ItemsSource).FirstOrDefault(
                    a => a.AppGUID == app.AppGUID);
        }

        /// <summary>
        /// Selects the shown app with the given GUID, or nothing if it is not in the current list.
        /// </summary>
        private void AppUninstalled(string id)
        {
            AppsPanel.SelectedItem =
                ((IEnumerable<AppDescription>) AppsPanel.ItemsSource).FirstOrDefault(a => a.AppGUID == id);
        }

        /// <summary>
        /// If the dock holds a stored element selection, a task to restore it is queued before the
        /// menu for the app is rebuilt.
        /// </summary>
        private void LoadAppCommands(AppDescription app)
        {
            if (!CollectionUtils.IsNullOrEmpty(DockController.SmartRevitDock._selectedIds))
            {
                CommandQueueController.EnqueueTask(() =>
                {
                    DockController.SetSelection(DockController.SmartRevitDock._selectedIds);
                });
            }

            this.CreateSubMenuFromAppGuid(app.AppGUID);
        }

        /// <summary>
        /// Records the app as the active one and builds its menu. An app that is not found among
        /// installed apps clears the menu panel. Any exception leaves the panel as it is.
        /// </summary>
        private void CreateSubMenuFromAppGuid(string appGuid)
        {
            try
            {
                var appModel = InstalledAppsModel.FindApp(appGuid);
                
                if (appModel != null)
                {
                    UiStateModel.ActiveAppGuid = appGuid;

                    this.BindCommands(appModel);
                }
                else
                {
                    // No app found
                    MenuPanel.Children.Clear();
                }
            }
            catch
            {
                // Menus not valid..
            }
        }

        /// <summary>
        /// Skips the rebuild when the panel already shows a menu for this app GUID. The Tag is only
        /// set at the end of a complete build, and a failed build can leave the panel empty, which
        /// forces a rebuild next time.
        /// </summary>
        private void BindCommands(SmartRevitAppModel RevitApp)
        {
            try
            {
                if (MenuPanel.Tag != null && MenuPanel.Tag.ToString() == RevitApp.AppGUID && MenuPanel.Children.Count > 0)
                {
                    return;
                }

                MenuPanel.Children.Clear();
                MenuPanel.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;

                // Extra border
                var mySection = new Border();
                mySection.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                // Uses the first merged resource dictionary that defines MainBackground. The
                // background stays null if no dictionary defines it or the value is not a
                // SolidColorBrush.
                mySection.Background = (this.Resources.MergedDictionaries.Select(r => r["MainBackground"]).FirstOrDefault(o => o != null)) as SolidColorBrush;
                mySection.Padding = new Thickness(0, 3, 0, 0);

                MenuHeader header = new MenuHeader();
                header.DataContext = RevitApp;
                header.HorizontalAlignment = HorizontalAlignment.Stretch;
                header.HorizontalContentAlignment = HorizontalAlignment.Stretch;
                header.toolNameLabel.Text = RevitApp.AppName;

                // Both the help and the about button open HelpUrl with Process.Start. They are
                // wired only when the URL is not blank.
                if (!string.IsNullOrWhiteSpace(RevitApp.HelpUrl))
                {
                    header.helpButton.Click += (e, x) => { Process.Start(RevitApp.HelpUrl); };
                    header.aboutButton.Click += (e, x) => { Process.Start(RevitApp.HelpUrl); };
                }

                var explorerBar = new XPlorerBar();
                explorerBar.Name = "ExplorerBar";
                explorerBar.VerticalAlignment = VerticalAlignment.Stretch;
                explorerBar.HorizontalAlignment = HorizontalAlignment.Stretch;
                explorerBar.HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch;
                // A width of NaN lets the bar size itself to its container.
                explorerBar.Width = double.NaN;

                Selnotia.XPlorerBar.Library.Implementation.ThemeManager.SetTheme(explorerBar, "ZaltezaLunaBased");
                // Only one menu group can be open at a time.
                explorerBar.AllowMultipleExpands = false;

                explorerBar.Items.Add(header);

                // Add menu lines.. if app is activated..
                if (RevitApp.IsAppTrialOrActivated())
                {
                    // When no menu is attached, LoadMenus is called and any failure is ignored.
                    // The check below reads RevitApp.Menu again.
                    if (RevitApp.Menu == null)
                    {
                        try
                        {
                            DocableMenu menu = DocableMenuLoader.LoadMenus(RevitApp);
                        }
                        catch
                        {
                        }
                    }

                    if (RevitApp.Menu != null)
                    {
                        // Counts the groups so that only the first one starts expanded.
                        int xx = 0;
                        foreach (DocableMenuGroup group in RevitApp.Menu.MenuGroups)
                        {
                            var section = new XPlorerSection();
                            // Expanding a group stores its header as the active menu group.
                            section.Expanded += MenuGroup_Expanded;
                            section.Header = group.Definition.Text;
                            var myGrid = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Vertical };
                            xx++;
                            if (xx == 1)
                            {
                                section.IsExpanded = true;
                            }

                            foreach (var menuItem in group.MenuItems)
                            {
                                var item = new XPlorerItem();
                                item.DataContext = menuItem;
                                item.AppName = RevitApp.AppName;
                                // Line breaks in the command text are replaced with spaces so each
                                // item stays on one line.
                                item.ItemText = menuItem.Text.Replace(Environment.NewLine, " ");

                                // Free apps go through FreeXPlorerItem_Click, which checks client
                                // info before running the command. Other apps run the command
                                // directly.
                                if (RevitApp.AppCommerceType == AppCommercialType.Free)
                                {
                                    // Check if dlls are OK and has internet connection..
                                    item.Click += FreeXPlorerItem_Click;
                                }
                                else
                                {
                                    item.Click += XPlorerItem_Click;
                                }

                                var myImage = menuItem.LargeImage;
                                myGrid.Children.Add(item);
                            }

                            section.Content = myGrid;
                            explorerBar.Items.Add(section);
                        }
                    }
                }
                else
                {
                    // Apps that are neither trial nor activated get only the header, with the help
                    // button hidden and no menu sections.
                    header.toolNameLabel.Text = header.toolNameLabel.Text.ToString();
                    header.helpButton.Visibility = System.Windows.Visibility.Collapsed;
                }

                mySection.Child = explorerBar;
                MenuPanel.Children.Add(mySection);

                // Records which app the panel now shows. This is the value the early return at the
                // top compares against.
                MenuPanel.Tag = RevitApp.AppGUID;
            }
            catch
            {
                // Group Test has no menu..
            }
        }

        /// <summary>
        /// Stores the header text of the expanded group in UiStateModel. Any failure is ignored.
        /// </summary>
        private void MenuGroup_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                var menuGroup = ((XPlorerSection) sender);
                if (menuGroup != null)
                {
                    UiStateModel.ActiveMenuGroupHeader = menuGroup.Header.ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// When client info has errors, the user is asked in a modal box whether to continue, and
        /// the command runs only after confirmation. Without errors, it runs at once.
        /// </summary>
        private async void FreeXPlorerItem_Click(object sender, RoutedEventArgs e)
        {
            if (ClientInfoSingleton.HasErrors())
            {
                var userConfirm = await ModalContentMessageBoxUtils.ShowFreeToolClientInfo((sender as XPlorerItem)?.AppName);

                if (userConfirm)
                {
                    XPlorerItem_Click(sender, e);
                }
            }
            else
            {
                XPlorerItem_Click(sender, e);
            }
        }

        /// <summary>
        /// Selection retrieval is turned off first and is not turned back on in this method. The
        /// command class is loaded from the menu item's assembly path and created through its
        /// parameterless constructor. It is used either as an ISmartRevitAppWithResult or as a
        /// Revit IExternalCommand. Any failure ends the click silently.
        /// </summary>
        private void XPlorerItem_Click(object sender, RoutedEventArgs e)
        {
            DockController.SmartRevitDock.AllowSelectionRetrieve = false;
            try
            {
                XPlorerItem button = (XPlorerItem) e.OriginalSource;
                var menu = button.DataContext as DockableMenuItem;

                if (menu != null)
                {
                    string assemblyPath = menu.AssemblyPath;
                    Assembly assembly = Assembly.LoadFrom(assemblyPath);
                    string className = menu.ClassName;
                    Type type = assembly.GetType(className);

                    object instance = System.Activator.CreateInstance(type);
                    ISmartRevitAppWithResult startInstanceDockApi = null;
                    IExternalCommand startInstanceRevitAPI = null;

                    if (instance is ISmartRevitAppWithResult)
                    {
                        startInstanceDockApi = (ISmartRevitAppWithResult) instance;
                    }
                    else if (instance is IExternalCommand)
                    {
                        startInstanceRevitAPI = (IExternalCommand) instance;
                    }

                    // Moving focus to the Revit ribbon is attempted, and a failure is ignored.
                    try
                    {
                        Autodesk.Windows.ComponentManager.Ribbon.Focus();
                    }
                    catch
                    {
                    }

                    // The selection restore is queued ahead of the command, so it sits in front of
                    // it in the queue.
                    CommandQueueController.Tasks.Enqueue(() =>
                    {
                        DockController.SetSelection(DockController.SmartRevitDock._selectedIds);
                    });

                    if (startInstanceDockApi != null)
                    {
                        CommandQueueController.Tasks.Enqueue(() =>
                        {
                            startInstanceDockApi.Start(UIApplicationModel.UIApplication);
                        });
                    }
                    else if (startInstanceRevitAPI != null)
                    {
                        string tmpMessage = "";
                        // ExternalCommandData has no public constructor, so its non-public
                        // parameterless constructor is found and invoked through reflection. Only
                        // Application is then set, to the current UIApplication. The message
                        // string is captured by the queued lambda and passed by ref to Execute.
                        ConstructorInfo commandDataConstructor = typeof(ExternalCommandData).GetConstructor(
                            BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[0], null);
                        ExternalCommandData commandData = (ExternalCommandData) commandDataConstructor.Invoke(null);
                        commandData.Application = UIApplicationModel.UIApplication;

                        CommandQueueController.Tasks.Enqueue(() =>
                        {
                            startInstanceRevitAPI.Execute(commandData, ref tmpMessage, new Autodesk.Revit.DB.ElementSet());
                        });
                    }

                    // Both calls come after all the tasks for this click have been queued.
                    ExternalEventsController.RaiseSimplyEvent();
                    ExternalEventsController.GiveFocusToRevitWindow();
                }
            }

            catch
            {
            }
        }

        /// <summary>
        /// Only _currentFilter changes here. _previousFilter still names the old group, so BindData
        /// can save the old list under it.
        /// </summary>
        private void ChangeFilter(AppFilter filter)
        {
            _currentFilter = filter;
            this.RefreshBindings();
        }

        /// <summary>
        /// An app is kept when its groups contain every flag of groupFilter and ShowInList is true.
        /// For example, an app in groups A|B passes a filter of A. The new collection reports later
        /// reorders to AppsOrderChanged.
        /// </summary>
        public IList<AppDescription> GetFilteredApps(AppGroup groupFilter)
        {
            var availableApps = this.GetApps();
            var filteredApps =
                new ObservableCollection<AppDescription>(availableApps.Where(a => a.AppGroups.HasFlag(groupFilter) && a.ShowInList));

            filteredApps.CollectionChanged += AppsOrderChanged;

            return filteredApps;
        }

        /// <summary>
        /// NewStartingIndex is -1 for Remove and Reset. For other changes, the item at the new
        /// position is selected. After the first bind, the whole list is saved under the current
        /// group. Such lists only come from GetFilteredApps, which runs only when a filter is set.
        /// </summary>
        private void AppsOrderChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewStartingIndex >= 0)
            {
                AppsPanel.SelectedIndex = e.NewStartingIndex;

                if (_DataLoaded)
                {
                    SaveOrder(_currentFilter.Group, sender as ObservableCollection<AppDescription>);
                }
            }
        }

        /// <summary>
        /// Reloads all apps through ApplicationControllers and then rebuilds the shown list.
        /// </summary>
        private void ActivationChanged()
        {
            ApplicationControllers.ReloadMyAppsFull();
            RefreshBindings();
        }

        /// <summary>
        /// Reads the order map from the settings file. If reading fails or yields null, a new map
        /// is built with an empty entry for each AppGroup value. Any app not yet recorded is then
        /// appended to each group it belongs to. Only groups present as keys receive apps.
        /// </summary>
        private void InitializeOrderOfApps()
        {
            try
            {
                var pathName = Path.Combine(
                                Path.Combine(AppInstallConstants.GetRooFolderForInstall(Selnotia.MsiAppInstaller.Models.SettingsModel.InstallAppsInProgramData, Environment.SpecialFolderOption.Create),
                                                AppInstallConstants.FolderDockTools,
                                                AppInstallConstants.CurrentRevitVersion),
                                _appOrderSettingsFileName);

                _groupedOrderedApps = XmlSerializerUtils.DeserializeXmlFromPath(
                                                typeof(SerializableDictionary<AppGroup, SerializableDictionary<Guid, int>>),
                                                pathName)
                                                as SerializableDictionary<AppGroup, SerializableDictionary<Guid, int>>;
            }
            catch { }


            if (_groupedOrderedApps == null)
            {
                _groupedOrderedApps = new SerializableDictionary<AppGroup, SerializableDictionary<Guid, int>>();
                foreach (AppGroup group in Enum.GetValues(typeof(AppGroup)))
                {
                    _groupedOrderedApps.Add(group, new SerializableDictionary<Guid, int>());
                }
            }

            var availableApps = this.GetApps();
            foreach (AppDescription app in availableApps)
            {
                AddAppToCorrectGroup(app, _groupedOrderedApps);
            }
        }

        private void AddAppToCorrectGroup(AppDescription app, IDictionary<AppGroup,
            SerializableDictionary<Guid, int>> groupedApps)
        {
            // The app goes into every group key whose flags it contains. A new app gets the next
            // free position, which is the group's current count. For example, a group with three
            // entries gives it position 3. Existing entries keep their positions.
            foreach (AppGroup appGategory in groupedApps.Keys.Where(g => app.AppGroups.HasFlag(g)))
            {
                SerializableDictionary<Guid, int> dictApps = groupedApps[appGategory];
                if (!dictApps.ContainsKey(app.ID))
                {
                    dictApps[app.ID] = dictApps.Count;
                }
            }
        }

        /// <summary>
        /// Writes the list's positions 0..n-1 into the group's map and then serializes the whole
        /// map to the settings file. Apps not in the list keep their old positions. For example,
        /// {A:0, B:1, C:2} saved with [B, A] becomes {B:0, A:1, C:2}. A null or empty list saves
        /// nothing, and a failed write is ignored.
        /// </summary>
        private void SaveOrder(AppGroup group, IList<AppDescription> apps)
        {
            if (apps != null && apps.Count > 0)
            {
                var groupedApps = _groupedOrderedApps[group];
                if (groupedApps != null)
                {
                    for (int i = 0; i < apps.Count; i++)
                    {
                        groupedApps[apps[i].ID] = i;
                    }
                }

                try 
                {
                    var appsOrderPath = Path.Combine(
                                Path.Combine(AppInstallConstants.GetRooFolderForInstall(Selnotia.MsiAppInstaller.Models.SettingsModel.InstallAppsInProgramData, Environment.SpecialFolderOption.Create),
                                                AppInstallConstants.FolderDockTools,
                                                AppInstallConstants.CurrentRevitVersion),
                                _appOrderSettingsFileName);

                    XmlSerializerUtils.SerializeXml(_groupedOrderedApps, appsOrderPath);
                }
                catch { }
            }
        }

        /// <summary>
        /// Moves each shown app to the next position from the front by swapping, visiting saved
        /// entries in ascending index order. With saved {A:0, B:1, C:2} and list [C, A, B], A moves
        /// to 0 giving [A, C, B], then B moves to 1 giving [A, B, C], and C is already at 2. Any
        /// exception leaves the list in its current order.
        /// </summary>
        private void OrderApps(IList<AppDescription> filteredApps, AppGroup group)
        {
            try
            {
                if (filteredApps.Count <= 1)
                {
                    return;
                }

                // The saved entries are copied and sorted by position. OrderBy is stable, so
                // entries with equal positions, which SaveOrder can produce, keep their relative
                // order from the copy.
                var groupedApps = _groupedOrderedApps[group];
                var sortFilteredApps = groupedApps.ToDictionary(k => k.Key, v => v.Value);

                sortFilteredApps = sortFilteredApps.OrderBy(x => x.Value).ToDictionary(k => k.Key, v => v.Value);
                // Counts the shown apps that have a saved position. Shown apps without one end up
                // after all of them.
                int target = 0;
                foreach (var index in sortFilteredApps)
                {
                    // The position is looked up again on every pass because earlier swaps have
                    // moved items. Saved apps that are not shown return -1 and take no position.
                    int currentIndex = filteredApps.ToList().FindIndex(x => x.ID == index.Key);
                    if (currentIndex != -1)
                    {
                        if (currentIndex != target)
                        {
                            filteredApps.Swap<AppDescription>(currentIndex, target);
                        }
                        target++;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Uses the shop's available apps when they can be fetched, and otherwise falls back to the
        /// apps held by MyApps.
        /// </summary>
        private IEnumerable<AppDescription> GetApps()
        {
            AvailableApps available = ApplicationControllers.MyApps.GetAvailableShopApps();
            if(available != null)
            {
                return available.Apps;
            }
            return ApplicationControllers.MyApps.MyApps;
        }
    }
}
