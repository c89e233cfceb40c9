/*
 * Describes a shop tool for a bound list. The URLs, the commercial flag and the install status are
 * written by XmlSerializer, while the [XmlIgnore] members hold this session's activation, download
 * progress and paths. Setters that go through the base Set raise PropertyChanged, so bound views
 * update; the plain auto-properties do not. Pack adds the names of the tools it stands for, and
 * XmlInclude lets a serialized AppDescription be read back as a Pack.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Selnotia.Dock.Api.Model.Apps
{
    /// <summary>
    /// A tool as the shop offers it, with its install and licence state in this session.
    /// </summary>
    [XmlInclude(typeof(Pack))]
    public class AppDescription : SmartRevitAppBase
    {
        /// <summary>
        /// Backing fields for the properties whose setters raise PropertyChanged through the base
        /// Set.
        /// </summary>
        private AppStoreStatus _appInstallStatus;
        private ActivationStatus _activationStatus;
        private int _instalProgress;
        private bool _appIsBeingInstalled;
        private object _state;
        private bool _needsRestart;

        public string InstallerUrl { get; set; }
        public string IconUrl { get; set; }
        public string WhatsNewUrl { get; set; }
        public string BuyAppUrl { get; set; }
        public string AboutProductUrl { get; set; }
        public bool OnlyCommercial { get; set; }
        public AppStoreStatus AppInstallStatus { get => _appInstallStatus; set => Set(ref _appInstallStatus, value); }

        [XmlIgnore]
        public ActivationStatus ActivationStatus { get => _activationStatus; set => Set(ref _activationStatus, value); }

        /// <summary>
        /// A missing or malformed AppGUID gives Guid.Empty rather than an exception.
        /// </summary>
        [XmlIgnore]
        public Guid ID => Guid.TryParse(AppGUID, out Guid id) ? id : Guid.Empty;

        [XmlIgnore]
        public string InstallTempFilePath { get; set; }

        [XmlIgnore]
        public string InstallPathFinal { get; set; }

        [XmlIgnore]
        public int InstalProgress { get => _instalProgress; set => Set(ref _instalProgress, value); }

        [XmlIgnore]
        public bool AppIsBeingInstalled { get => _appIsBeingInstalled; set => Set(ref _appIsBeingInstalled, value); }

        [XmlIgnore]
        public object State { get => _state; set => Set(ref _state, value); }

        [XmlIgnore]
        public bool NeedsRestart { get => _needsRestart; set => Set(ref _needsRestart, value); }

        [XmlIgnore]
        public bool ShowInList { get; set; } = true;

        /// <summary>
        /// Only UpdateAvailable counts, which also covers UpdatePending and DOWNLOADABLE_UPDATE,
        /// since they share its value.
        /// </summary>
        [XmlIgnore]
        public bool HasNotifications => AppInstallStatus == AppStoreStatus.UpdateAvailable;

        /// <summary>
        /// Every status but NotInstalled and its alias AppInstallable counts as installed,
        /// UpgradeReady and CorruptedComponents included.
        /// </summary>
        public bool IsAppInstalled() => AppInstallStatus != AppStoreStatus.NotInstalled;

        /// <summary>
        /// Not installed or outdated, and the shop gives an installer.
        /// </summary>
        public bool CanBeInstalled() => (AppInstallStatus == AppStoreStatus.NotInstalled || AppInstallStatus == AppStoreStatus.UpdateAvailable) && !string.IsNullOrWhiteSpace(InstallerUrl);

        public bool IsAppTrial() => ActivationStatus == ActivationStatus.Trial;

        /// <summary>
        /// Trial and Activated both count.
        /// </summary>
        public bool IsAppTrialOrActivated() => ActivationStatus != ActivationStatus.NotActivated;

        /// <summary>
        /// The whole version, or its first two parts.
        /// </summary>
        public string GetDisplayVersion(bool full = false)
        {
            if (full || !System.Version.TryParse(Version, out Version v)) return Version;
            return v.ToString(2);
        }
    }

    /// <summary>
    /// A shop entry that stands for several tools, named by their short names.
    /// </summary>
    public class Pack : AppDescription
    {
        public List<string> ToolsInPack { get; set; } = new List<string>();
    }
}
