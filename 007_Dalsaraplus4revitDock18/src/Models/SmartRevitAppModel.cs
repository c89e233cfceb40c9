/*
 * Extends the serializable app description with runtime-only state for a loaded tool, and keeps a
 * session-wide list of such tools. The list can be searched by GUID or by short name. The runtime
 * members are marked XmlIgnore, so serializing the description leaves them out. Both lookups
 * return the first match, or null when there is none.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Ac.AppApi.Controllers.Interfaces;
using Ac.AppApi.Models.Menu;
using Dalsara.plus4revitDock18.Models.Revit;
using Selnotia.Dock.Api.Model.Apps;

namespace Dalsara.plus4revitDock18.Models
{
    /// <summary>
    /// An installed tool as the dock loads it: its assembly, menu and ribbon toolbar.
    /// </summary>
    public class SmartRevitAppModel : AppDescription, IDockableMenuOwner
    {
        /// <summary>
        /// The backing field lets IconLocation raise change notification through the base class's
        /// Set.
        /// </summary>
        private string _iconLocation;

        [XmlIgnore]
        public Assembly Assembly { get; set; }

        [XmlIgnore]
        public DocableMenu Menu { get; set; }

        [XmlIgnore]
        public string IconLocation { get => _iconLocation; set => Set(ref _iconLocation, value); }

        [XmlIgnore]
        public bool IsCreateRevitToolbar { get; set; }

        [XmlIgnore]
        public AppRevitToolbarManager ToolbarManager { get; set; }
    }

    /// <summary>
    /// The tools loaded in this session.
    /// </summary>
    public static class InstalledAppsModel
    {
        /// <summary>
        /// A static list with no setter, so callers change its contents, never the reference.
        /// </summary>
        public static List<SmartRevitAppModel> LoadedApps { get; } = new List<SmartRevitAppModel>();

        public static SmartRevitAppModel FindApp(string appGuid) => LoadedApps.FirstOrDefault(a => a.AppGUID == appGuid);

        /// <summary>
        /// Short names are compared exactly and case-sensitively.
        /// </summary>
        public static SmartRevitAppModel FindAppByShortName(string shortName) => LoadedApps.FirstOrDefault(a => a.AppShortName == shortName);
    }
}
