/*
 * Holds the list of app descriptions for one Revit version in a shape XmlSerializer can read and
 * write, with the version stored as an XML attribute. Lookups walk the list in order: FindApp
 * tries the GUID first and falls back to FindAppByFeatureName, which matches the short name.
 */
using Selnotia.Dock.Api.Model.Apps;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Dalsara.plus4revitDock18.Models.AppStore
{
    public class AvailableApps : INotifyPropertyChanged
    {
        private string revitVersion;
        /// <summary>
        /// Starts as an empty list rather than null, so lookups on a fresh instance return null
        /// instead of throwing.
        /// </summary>
        private List<AppDescription> apps = new List<AppDescription>();

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create instances.
        /// </summary>
        public AvailableApps()
        {

        }


        [XmlAttribute()]
        public string RevitVersion
        {
            get { return revitVersion; }
            set { this.revitVersion = value; }
        }

        public List<AppDescription> Apps
        {
            get { return apps; }
            set
            {
                apps = value;
                // Only replacing the whole list raises a notification; adding to or removing from
                // the existing list raises nothing.
                OnPropertyChanged("Apps");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Exact, case-sensitive match. Returns the first hit in list order; else the app of that
        /// short name, as a pack lists its tools; or null if there is none.
        /// </summary>
        public AppDescription FindApp(string appGuid)
        {
            foreach (AppDescription a in this.Apps)
            {
                if (a.AppGUID == appGuid) return a;
            }

            return FindAppByFeatureName(appGuid);
        }

        /// <summary>
        /// Uses the same ordinal == test as FindApp, so the first app in list order whose short
        /// name matches wins.
        /// </summary>
        public AppDescription FindAppByFeatureName(string featureName)
        {
            foreach (AppDescription a in this.Apps)
            {
                if (a.AppShortName == featureName) return a;
            }

            return null;
        }
    }
}
