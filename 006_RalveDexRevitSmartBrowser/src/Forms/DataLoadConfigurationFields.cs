using System.Collections.Generic;

namespace RalveDex.Revit.SmartBrowser.Forms
{
    /// <summary>The library XML files the browser knows, the current one, and where previews are kept.</summary>
    public partial class DataLoadConfigurationFields
    {
        public string Path;
        public List<string> Paths = new List<string>();
        public List<DataLoadPNGDWFXLocations> PngDwfxStorageLocations;
        public bool exportDWFX;
    }

    /// <summary>Where the previews of one library are stored.</summary>
    public partial class DataLoadPNGDWFXLocations
    {
    }
}
