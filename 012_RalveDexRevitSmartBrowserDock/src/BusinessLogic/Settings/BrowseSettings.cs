/*
 * Plain settings record for one library: its storage, families and extra-file folders, plus DWF
 * and backup flags; each new instance gets a fresh GUID, which assigning ID later replaces.
 */
using System;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings
{
    public class BrowseSettings
    {
        public BrowseSettings()
        {
            ID = Guid.NewGuid();
        }

        public Guid ID { get; set; }

        public string StorageLocation { get; set; }

        public string StorageName { get; set; }

        public string FamiliesLocation { get; set; }

        public string ExtraFilesLocation { get; set; }

        public bool Create3DDwf { get; set; }

        public bool Create3DDwfOnSynchronization { get; set; }

        public bool DeleteBackupsOnSynchronization { get; set; }
    }
}
