/*
 * Persisted browser settings holding several family libraries and the one that is active. The list
 * and ID getters replace a stored null or blank value with an empty one, so callers never see null
 * there, and ActiveLibrary makes the first library active when no ID is set. RemoveAllEmptyPaths
 * loads the settings through a repository, drops libraries and folders that no longer exist on
 * disk, and saves the result. FamiliesLibraryLocation describes one library as a storage file path
 * plus the folders that hold its families and extra files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using RalveDex.Repository.Repositories.Interfaces;
using RalveDex.Revit.SmartBrowserDock.UI.Base;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Settings
{
    public class BrowseSettingsv2 : DataErrorBase
    {
        public BrowseSettingsv2()
        {
            ID = Guid.NewGuid();
        }

        public Guid ID { get; set; }

        public bool Create3DDwf { get; set; }

        public bool Create3DDwfOnSynchronization { get; set; }

        public bool DeleteBackupsOnSynchronization { get; set; }

        string _activeLibraryID;
        public string ActiveLibraryID
        {
            get
            {
                // A null or whitespace ID is replaced with an empty string and stored, so reading
                // the property never returns null.
                if (string.IsNullOrWhiteSpace(_activeLibraryID))
                {
                    _activeLibraryID = "";
                }

                return _activeLibraryID;
            }
            set { _activeLibraryID = value; }
        }

        List<FamiliesLibraryLocation> _availableLibraries = new List<FamiliesLibraryLocation>();
        public List<FamiliesLibraryLocation> AvailableLibraries
        {
            get
            {
                if(_availableLibraries == null)
                {
                    _availableLibraries = new List<FamiliesLibraryLocation>();
                }
                return _availableLibraries;
            }
            set { _availableLibraries = value; }
        }

        public FamiliesLibraryLocation ActiveLibrary()
        {
            // With no active ID, the first library becomes active; for example, libraries [L1, L2]
            // make L1 active. With no libraries the ID stays empty and the lookup below finds
            // nothing.
            if(string.IsNullOrWhiteSpace(ActiveLibraryID))
            {
                ActiveLibraryID = AvailableLibraries?.FirstOrDefault()?.ID;
            }

            // Returns null when the active ID matches none of the libraries.
            return AvailableLibraries?.Find(x => x.ID == ActiveLibraryID);
        }

        public static void RemoveAllEmptyPaths(IRepository<BrowseSettingsv2> browserSettingsProvider)
        {
            // Any exception is caught and ignored; if it occurs before Save, this method writes
            // nothing.
            try
            {
                var settings = browserSettingsProvider.Load();
                // Libraries are removed only when there are at least two, so a single library
                // survives even if its storage file is missing; its folders are still pruned
                // below.
                if (settings.AvailableLibraries.Count > 1)
                {
                    // All on an empty list is true, so a library with no family folders also
                    // enters this branch; only libraries whose storage file is missing are
                    // removed, though.
                    if (settings.AvailableLibraries.Any(x => !InputOutputUtilities.FileExists(x.StorageLocation))
                    || settings.AvailableLibraries.Any(x => x.FamiliesLocations.All(loc => !InputOutputUtilities.DirectoryExists(loc))))
                    {
                        settings.AvailableLibraries.RemoveAll(x => !InputOutputUtilities.FileExists(x.StorageLocation));
                        // If the active library was removed, the first remaining library becomes
                        // active; if none remain, the ID reads back as empty.
                        if (!settings.AvailableLibraries.Any(x => x.ID == settings.ActiveLibraryID))
                            settings.ActiveLibraryID = settings.AvailableLibraries?.FirstOrDefault()?.ID;
                    }
                }

                // Folder entries that no longer exist are removed from every remaining library.
                foreach (var library in settings.AvailableLibraries)
                {
                    if (library.FamiliesLocations != null)
                    {
                        library.FamiliesLocations.RemoveAll(x => !InputOutputUtilities.DirectoryExists(x));
                    }

                    if (library.ExtraFilesLocation != null)
                    {
                        library.ExtraFilesLocation.RemoveAll(x => !InputOutputUtilities.DirectoryExists(x));
                    }
                }

                browserSettingsProvider.Save(settings);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// One library. The parameterless constructor gives each instance a new GUID string ID, and the
    /// storage-path constructor reuses it.
    /// </summary>
    public class FamiliesLibraryLocation : DataErrorBase
    {
        List<string> _familiesLocations = new List<string>();
        List<string> _extraFilesLocation = new List<string>();

        public string ID { get; set; }

        public string StorageLocation { get; set; }

        [XmlIgnore]
        public string StorageName
        {
            // For example, StorageLocation C:\Lib\Main.db gives StorageName Main and
            // StorageDirectory C:\Lib; neither value is serialized.
            get { return Path.GetFileNameWithoutExtension(StorageLocation); }
        }

        [XmlIgnore]
        public string StorageDirectory
        {
            get { return Path.GetDirectoryName(StorageLocation); }
        }

        public List<string> FamiliesLocations
        {
            get 
            {
                // A null assigned through the setter is replaced by a new empty list on the next
                // read; ExtraFilesLocation behaves the same way.
                if(_familiesLocations == null)
                {
                    _familiesLocations = new List<string>();
                }
                return _familiesLocations; 
            }
            set { _familiesLocations = value; }
        }

        public List<string> ExtraFilesLocation
        {
            get
            {
                if (_extraFilesLocation == null)
                {
                    _extraFilesLocation = new List<string>();
                }
                return _extraFilesLocation;
            }
            set { _extraFilesLocation = value; }
        }

        public FamiliesLibraryLocation()
        {
            ID = System.Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Chains to the parameterless constructor so that the new library also gets a fresh ID.
        /// </summary>
        public FamiliesLibraryLocation(string storageLocation) : this()
        {
            StorageLocation = storageLocation;
        }
    }
}
