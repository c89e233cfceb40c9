/*
 * Base model of an installed tool. The GUID and the Revit version are written as XML attributes
 * and the rest as elements, while the install folder and the assembly file name live only for this
 * session. The name, version, description and help link notify bindings when set, through Set and
 * OnPropertyChanged.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;

namespace Selnotia.Dock.Api.Model.Apps
{
    /// <summary>
    /// What the dock knows of an installed tool: who it is and where its assembly lies.
    /// </summary>
    public class SmartRevitAppBase : INotifyPropertyChanged
    {
        private string _appName;
        private string _version;
        private string _description;
        private string _helpUrl;

        [XmlAttribute]
        public string AppGUID { get; set; }
        [XmlAttribute]
        public string RevitVersion { get; set; }
        public string AppShortName { get; set; }
        public string AppName { get => _appName; set => Set(ref _appName, value); }
        public string Version { get => _version; set => Set(ref _version, value); }
        public string Description { get => _description; set => Set(ref _description, value); }
        public string HelpUrl { get => _helpUrl; set => Set(ref _helpUrl, value); }
        public AppGroup AppGroups { get; set; }
        public ToolGroup ToolGroup { get; set; }
        public AppCommercialType AppCommerceType { get; set; }
        public bool IsVisibleInAppWindow { get; set; } = true;
        public bool IsVisibleInRevitRibbon { get; set; }

        /// <summary>
        /// The folder the tool's files were installed to.
        /// </summary>
        [XmlIgnore]
        public string AppConfigLocation { get; set; }

        [XmlIgnore]
        public string AssemblyName { get; set; }

        /// <summary>
        /// Null unless both the folder and the file name are set. Otherwise Path.Combine joins
        /// them, so folder "Tools\A" and "A.dll" give "Tools\A\A.dll".
        /// </summary>
        [XmlIgnore]
        public string AssemblyLocation => AppConfigLocation == null || AssemblyName == null ? null : Path.Combine(AppConfigLocation, AssemblyName);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Assigns the value and raises PropertyChanged even when it has not changed.
        /// CallerMemberName supplies the name of the calling property.
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            field = value;
            OnPropertyChanged(name);
        }

        public void OnPropertyChanged(string name)
        {
            // The null-conditional call raises nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
