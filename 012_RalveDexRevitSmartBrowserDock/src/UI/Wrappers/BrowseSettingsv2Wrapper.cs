/*
 * Exposes BrowseSettingsv2 values as properties for binding and keeps each value through the base
 * ModelWrapper's GetValue and SetValue. The Is...Changed properties ask the base class for a
 * change flag by name, passed as string literals that do not follow a property rename.
 */
namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;
    using RalveDex.Revit.SmartBrowserDock.UI.Base;

    public class BrowseSettingsV2Wrapper : ModelWrapper<BrowseSettingsv2>
    {
        public BrowseSettingsV2Wrapper(BrowseSettingsv2 model) : base(model) { }

        public string StorageLocation
        {
            get { return GetValue<string>(); }
            set { SetValue(value); }
        }

        public string StorageName 
        {
            get { return GetValue<string>(); }
            set { SetValue(value); } 
        }

        public string FullNameWithoutExtension
        {
            // Path.Combine joins folder and name: C:\Data and Browser give C:\Data\Browser. A null
            // part throws, and a rooted StorageName replaces StorageLocation.
            get { return System.IO.Path.Combine(StorageLocation, StorageName); }
        }

        public string FamiliesLocation 
        {
            get { return GetValue<string>(); }
            set { SetValue(value); } 
        }

        public string ExtraFilesLocation 
        {
            get { return GetValue<string>(); }
            set { SetValue(value); } 
        }

        public bool Create3DDwf 
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); } 
        }

        public bool Create3DDwfOnSynchronization 
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); } 
        }

        public bool DeleteBackupsOnSynchronization 
        {
            get { return GetValue<bool>(); }
            set { SetValue(value); } 
        }

        public bool IsStorageLocationChanged { get { return GetIsChanged("StorageLocation"); } }
        public bool IsStorageNameChanged { get { return GetIsChanged("StorageName"); } }
        public bool IsFamiliesLocationChanged { get { return GetIsChanged("FamiliesLocation"); } }
        public bool IsExtraFilesLocationChanged { get { return GetIsChanged("ExtraFilesLocation"); } }
        public bool IsCreate3DDwfChanged { get { return GetIsChanged("Create3DDwf"); } }
        /// <summary>
        /// Despite the name, this gives the change flag for Create3DDwfOnSynchronization, not its
        /// value; the next line works the same way for DeleteBackupsOnSynchronization.
        /// </summary>
        public bool IsCreate3DDwfOnSynchronization { get { return GetIsChanged("Create3DDwfOnSynchronization"); } }
        public bool IsDeleteBackupsOnSynchronization { get { return GetIsChanged("DeleteBackupsOnSynchronization"); } }
    }
}
