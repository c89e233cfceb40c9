/*
 * Describes the dock's filter tabs and the settings that store their visibility and order.
 * AppFilter raises PropertyChanged for its visibility and notification properties; its other
 * properties do not notify. FilterSettings refers to filters only by ID: visibility is kept as
 * ID/flag pairs and order as a list of IDs. FilterSettings is stored as one XML file through
 * XmlFileRepository, at a path that depends on the install-root setting and the current Revit
 * version.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using Dalsara.plus4revitDock18.DataAccess;
using Dalsara.plus4revitDock18.DataAccess.Interfaces;
using Selnotia.Common.DTOs;
using Selnotia.Dock.Api.Model.Apps;
using Selnotia.MsiAppInstaller;
using Selnotia.MsiAppInstaller.Models;

namespace Dalsara.plus4revitDock18.Models.Filters
{
    /// <summary>
    /// A tool group tab of the dock.
    /// </summary>
    public class AppFilter : INotifyPropertyChanged
    {
        /// <summary>
        /// Filters start visible until settings say otherwise.
        /// </summary>
        private bool _isVisible = true;
        private bool _hasNotifications;
        private int _notificationsCount;

        public int ID { get; set; }
        public string Name { get; set; }
        public AppGroup Group { get; set; }
        public string SelectedImage { get; set; }
        public string NotSelectedImage { get; set; }
        public string Logo { get; set; }
        public bool IsVisible { get => _isVisible; set => Set(ref _isVisible, value); }
        public bool HasNotifications { get => _hasNotifications; set => Set(ref _hasNotifications, value); }
        public int NotificationsCount { get => _notificationsCount; set => Set(ref _notificationsCount, value); }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // The event is raised even when the value is unchanged, so assigning the same value
            // still notifies bindings.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Which filters show and in what order, by filter ID.
    /// </summary>
    public class FilterSettings
    {
        /// <summary>
        /// Uses a list of pairs rather than a dictionary, because XmlSerializer cannot handle a
        /// dictionary. Nothing here stops an ID appearing twice.
        /// </summary>
        public List<Pair<int, bool>> VisibilityMap { get; set; } = new List<Pair<int, bool>>();
        public List<int> OrderMap { get; set; } = new List<int>();

        /// <summary>
        /// Kept as FilterSettings.xml in the dock's tools folder of the Revit version.
        /// </summary>
        public static IRepository<FilterSettings> ConstructFilterSettingsRepository()
        {
            // The root folder follows InstallAppsInProgramData, so changing that setting reads and
            // writes a different file.
            return new XmlFileRepository<FilterSettings>(Path.Combine(AppInstallConstants.GetRooFolderForInstall(SettingsModel.InstallAppsInProgramData), AppInstallConstants.FolderDockTools, AppInstallConstants.CurrentRevitVersion, "FilterSettings.xml"));
        }
    }
}
