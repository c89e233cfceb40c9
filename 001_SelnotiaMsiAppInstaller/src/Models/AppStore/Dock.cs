/*
 * Describes one dock entry for XmlSerializer. RevitVersion and AppGUID become XML attributes,
 * while Version, Status, InstallerUrl and Description become child elements named after the
 * properties. The setters only store values, and although the class declares PropertyChanged,
 * nothing here raises it.
 */
using System.ComponentModel;
using System.Xml.Serialization;

namespace Dalsara.plus4revitDock18.Models.AppStore
{
    public class Dock : INotifyPropertyChanged
    {
        #region Properties

        private string revitVersion;
        private string appGUID;
        private string icVersion;
        private string icStatus;
        private string installerUrl;
        private string description;

        public Dock()
        {
        }

        [XmlAttribute()]
        public string RevitVersion
        {
            get { return revitVersion; }
            set { this.revitVersion = value; }
        }

        [XmlAttribute()]
        public string AppGUID
        {
            get { return appGUID; }
            set { this.appGUID = value; }
        }

        /// <summary>
        /// The element is named after the property, so the private field name icVersion never
        /// appears in the XML.
        /// </summary>
        public string Version
        {
            get { return icVersion; }
            set { this.icVersion = value; }
        }

        public string Status
        {
            get { return icStatus; }
            set { this.icStatus = value; }
        }

        public string InstallerUrl
        {
            get { return installerUrl; }
            set { this.installerUrl = value; }
        }

        public string Description
        {
            get { return description; }
            set { this.description = value; }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
