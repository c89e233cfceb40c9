/*
 * Editable wrapper over BrowseSettings for the settings UI. Each property reads and writes through
 * ModelWrapper's GetValue and SetValue, and each Is...Changed flag asks GetIsChanged with that
 * property's name.
 */
using System.IO;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings;

namespace RalveDex.Revit.SmartBrowserDock.UI.Wrappers
{
    public class BrowseSettingsWrapper : ModelWrapper<BrowseSettings>
    {

        public BrowseSettingsWrapper(BrowseSettings model) : base(model)
        {
        }


        public string StorageLocation
        {
            get { return GetValue<string>();  }
            set { SetValue(value);}
        }

        public string StorageName
        {
            get { return GetValue<string>(); }
            set { SetValue(value);}
        }

        /// <summary>
        /// Joined without an extension, unlike the .xml path FamilyReaderFactory builds, e.g.
        /// D:\Lib and Families give D:\Lib\Families.
        /// </summary>
        public string FullNameWithoutExtension => Path.Combine(StorageLocation, StorageName);

        public string FamiliesLocation
        {
            get { return GetValue<string>(); }
            set { SetValue(value);}
        }

        public string ExtraFilesLocation
        {
            get { return GetValue<string>();  }
            set { SetValue(value);}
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


        /// <summary>
        /// Each flag passes nameof its property, so the key follows any rename of that property.
        /// </summary>
        public bool IsStorageLocationChanged => GetIsChanged(nameof(StorageLocation));
        public bool IsStorageNameChanged => GetIsChanged(nameof(StorageName));
        public bool IsFamiliesLocationChanged => GetIsChanged(nameof(FamiliesLocation));
        public bool IsExtraFilesLocationChanged => GetIsChanged(nameof(ExtraFilesLocation));
        public bool IsCreate3DDwfChanged => GetIsChanged(nameof(Create3DDwf));
        /// <summary>
        /// These two lack the Changed suffix but are change flags like the rest.
        /// </summary>
        public bool IsCreate3DDwfOnSynchronization => GetIsChanged(nameof(Create3DDwfOnSynchronization));
        public bool IsDeleteBackupsOnSynchronization => GetIsChanged(nameof(DeleteBackupsOnSynchronization));

    }
}
