/*
 * Holds a library of family entries read from XML, together with its header information, and
 * provides helpers to load such libraries, look entries up, and decide whether the library is out
 * of step with files on disk. Loading first tries the XML serializer and falls back to a
 * LINQ-to-XML parser when the serializer throws or yields nothing for an existing file. The
 * synchronization check runs in a set order: root folders are gathered from the entries, those
 * folders are scanned for .rfa files not yet listed, and then each listed file's write date is
 * compared with its stored date, with results passed back through ref flags. Further helpers build
 * per-file, per-type parameter maps for editing, collect preview folders, and recover entries from
 * a saved library file. Most methods swallow exceptions and return null, false or an empty list
 * instead.
 */
using RalveDex.Revit.SmartBrowser.CommonFunctions;
using RalveDex.Revit.SmartBrowser.ModifyManager;
using RalveDex.Revit.SmartBrowser.Repositiries;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using Ac.Gui.Forms;
using Ac.Mui;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    /// <summary>
    /// Root serialized object; the XmlElement attributes make each family a repeated Family element
    /// directly under the root, with no wrapping list element, next to one XmlInformation element.
    /// </summary>
    public class Families
    {
        private List<oFamily> ofamily;
        private XMLInformation xmlInformation;
        [XmlElement(ElementName = "XmlInformation", Type = typeof(XMLInformation))]
        public XMLInformation XmlInformation
        {
            get { return xmlInformation; }
            set { xmlInformation = value; }
        }

        [XmlElement(ElementName = "Family", Type = typeof(oFamily))]
        public List<oFamily> OFamily
        {
            get { return ofamily; }
            set { ofamily = value; }
        }
        /// <summary>
        /// Parameterless constructor needed by XmlSerializer to create the root object.
        /// </summary>
        public Families() { }

        /// <summary>
        /// OrderBy is a stable sort, so entries with the same parent folder name keep their
        /// relative order; the property is replaced by a new list, and a null or empty list is left
        /// as is.
        /// </summary>
        public void OrderFamiliesByFolderParentName()
        {
            if (OFamily != null && OFamily.Count > 0)
            {
                OFamily = OFamily.OrderBy(kv => kv.oFolderParentName).ToList();
            }
        }
        #region SelectedFamily

        /// <summary>
        /// Returns the first entry whose name equals text exactly (case-sensitive) and whose
        /// oPathPng occurs inside path; for example text "Door" with path "C:\lib\png\Door.png"
        /// matches an entry whose oPathPng is that same path. Returns null when nothing matches,
        /// when the list is null or empty, or when a null name or png path throws, because the
        /// catch swallows it before any match is set.
        /// </summary>
        internal static oFamily GetSelectedFamily(string text, string path, List<oFamily> families)
        {
            oFamily result = null;
            if (families != null && families.Count > 0)
            {
                try
                {
                    for (int i = 0; i < families.Count; i++)
                    {
                        if (families[i].oFamilyName.Equals(text) && path.Contains(families[i].oPathPng))
                        {
                            result = families[i];
                            break;
                        }
                    }
                }
                catch { }
            }
            return result;
        }

        #endregion SelectedFamily
        #region OpenLoading
        /// <summary>
        /// Two-stage load returning null on any failure; with showMessage true, a failed fallback
        /// parse also shows an error box to the user.
        /// </summary>
        public static Families OpenFamiliesLibraryFromPath(string path, bool showMessage = true)
        {
            Families fams = null;
            try
            {

                bool deserializationFailed = false;
                try
                {
                    fams = (Families)RalveDex.Utilities.AppDomainUtils.ApplicationData.DeserializeXmlFromPath(typeof(Families), path, false);
                }
                catch
                {
                    fams = null;
                    deserializationFailed = true;
                }

                // The fallback parser runs when the serializer threw, or when it returned null
                // although the file exists; a missing file with a null result skips parsing and
                // returns null.
                if (deserializationFailed || (!deserializationFailed && System.IO.File.Exists(path) && fams == null))
                {
                    try
                    {
                        fams = FamiliesRepositoryBySerializationAndParsing.ParseXMLByXDocumentAndLinque(path);
                    }
                    catch (Exception ex)
                    {
                        if (showMessage)
                        {
                            // The progress window is hidden first so the error box is not left
                            // behind it.
                            if (Progress.IsShown)
                            {
                                Progress.Hide();
                            }
                            // Format arguments are the component display name, the file path and
                            // the exception message, in that order.
                            MessageBox.Show(string.Format(Localization.GetString("messageCouldNotDeserializeXMLFile"), RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), path, ex.Message), RalveDex.Utilities.AppDomainUtils.ConfigAppDomain.GetComponentDisplayName(), MessageBoxButtons.OK, MessageBoxIcon.Error);

                        }
                        fams = null;
                    }
                }

            }
            catch
            {

            }
            return fams;
        }

        /// <summary>
        /// Reads only the first XmlInformation element anywhere in the document; every listed child
        /// element must exist, because a missing one makes .Value throw, and that, like a load
        /// failure, is caught and yields null.
        /// </summary>
        public static XMLInformation GetXMLInformationFromXMLByLinque(string path)
        {
            XMLInformation xMLInformation = null;
            try
            {
                // Load the xml file into XDocument
                XDocument doc = XDocument.Load(path);

                // Extract the xml information to anonymous list
                if (doc != null)
                {

                    var xmlInfos = from x in doc.Descendants("XmlInformation")
                                   select new
                                   {
                                       version = x.Element("Version").Value,
                                       companyName = x.Element("CompanyName").Value,
                                       personCreated = x.Element("PersonCreated").Value,
                                       personModified = x.Element("PersonModified").Value,
                                       dateCreated = x.Element("DateCreated").Value,
                                       dateModified = x.Element("DateModified").Value,
                                       modificationDescription = x.Element("ModificationDescription").Value,
                                       shortDescription = x.Element("ShortDescription").Value,
                                   }
                        ;
                    // The query is deferred, so Count() and each First() call run it again over
                    // the loaded document.
                    if (xmlInfos != null && xmlInfos.Count() > 0)
                    {
                        xMLInformation = new XMLInformation();
                        xMLInformation.Version = xmlInfos.First().version;
                        xMLInformation.CompanyName = xmlInfos.First().companyName;
                        xMLInformation.PersonCreated = xmlInfos.First().personCreated;
                        xMLInformation.PersonModified = xmlInfos.First().personModified;
                        xMLInformation.DateCreated = xmlInfos.First().dateCreated;
                        xMLInformation.DateModified = xmlInfos.First().dateModified;
                        xMLInformation.ModificationDescription = xmlInfos.First().modificationDescription;
                        xMLInformation.ShortDescription = xmlInfos.First().shortDescription;
                    }
                }
            }
            catch
            {

            }
            return xMLInformation;
        }
        #endregion OpenLoading

        /// <summary>
        /// Extract root folders from existing families.
        /// Check root folders for new rfa (family files) and families for modified or not existing files on drive.
        /// </summary>
        public static List<string> GetRootFoldersAndCheckForSynchronization(Families families, ref string lastRootFolderEntry, ref bool updateLibrary, ref bool addNewFiles, ref bool notFoundFiles)
        {
            List<string> rootFolders = new List<string>();
            // Only the folder entry is reset; the three flags are never cleared here, only set to
            // true, so callers must start them as false.
            lastRootFolderEntry = string.Empty;
            if (families != null && families.OFamily != null && families.OFamily.Count > 0)
            {
                ExtractRootFoldersAndLastRootFolderFromFamilies(ref lastRootFolderEntry, ref rootFolders, families);
                // Order matters: the root folder list must be filled before the folders can be
                // scanned for unlisted files.
                CheckRootFoldersAndFamiliesForSynchronization(rootFolders, families, ref addNewFiles);
                CheckFamiliesForSynchronization(families, ref updateLibrary, ref notFoundFiles);
                families = null;
            }
            return rootFolders;
        }

        /// <summary>
        /// Stops and sets updatedFamilies at the first entry whose file exists and either was last
        /// written on a different calendar day than its stored oDateModified or has null
        /// FamilyParameters. Entries with an unparsable stored date are skipped. Missing files set
        /// notExistingFiles but the loop goes on, though files after the first updated entry are
        /// never checked.
        /// </summary>
        public static void CheckFamiliesForSynchronization(Families families, ref bool updatedFamilies, ref bool notExistingFiles)
        {
            try
            {
                if (families != null && families.OFamily != null)
                {
                 
                    foreach (oFamily item in families.OFamily)
                    {
                        if (System.IO.File.Exists(item.oPath))
                        {

                            var time = System.IO.File.GetLastWriteTime(item.oPath);
                            DateTime old = new DateTime();
                            // DateTime.TryParse uses the current culture, so the stored text must
                            // be in a format that culture accepts.
                            if (!DateTime.TryParse(item.oDateModified, out old))
                            {

                                continue;
                            }
                            if (time.Date.Equals(old.Date) && item.FamilyParameters!=null)
                            {
                                continue;
                            }
                            else
                            {
                                updatedFamilies = true;
                                return;
                            }
                        }
                        else
                        {
                            notExistingFiles = true;
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        ///  Check for not existing rfa files (family files) in root folders. If found synchronization is needed.
        /// </summary>
        public static void CheckRootFoldersAndFamiliesForSynchronization(List<string> rootFolders, Families families, ref bool synchronize)
        {
            if (families != null && families.OFamily != null)
            {
                foreach (string folder in rootFolders)
                {
                    if (!string.IsNullOrWhiteSpace(folder) && System.IO.Directory.Exists(folder))
                    {
                        // Recursive search of the whole tree; GetFiles throws if a subfolder
                        // cannot be read, and there is no catch here, so that exception reaches
                        // the caller.
                        var files = Directory.GetFiles(folder, "*.rfa", SearchOption.AllDirectories);
                        if (files.Count() > 0)
                        {
                            HashSet<string> names = new HashSet<string>();

                            foreach (string filePath in files)
                            {
                                // Only the part of the directory below the root folder is tested,
                                // lower-cased, for "archive"; for root C:\Lib, a file in
                                // C:\Lib\Old_Archive gives "\old_archive" and is ignored, while
                                // "archive" in the root path itself does not exclude anything.
                                if (File.Exists(filePath) && !Path.GetDirectoryName(filePath).Replace(folder, "").ToLower().Contains("archive"))
                                {
                                    if (!CommonFunctions.CommonFunctions.CheckIfFileIsBackupFile(filePath))
                                    {
                                        // ContainsFamilyFile compares paths with exact string
                                        // equality, so a listed file whose path differs only in
                                        // letter case or separators still counts as new.
                                        if (!families.ContainsFamilyFile(filePath))
                                        {
                                            synchronize = true;
                                            return;
                                        }
                                    }


                                }

                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Extract root folders and last root folder entry from the families list for serialization
        /// </summary>
        public static void ExtractRootFoldersAndLastRootFolderFromFamilies(ref string lastRootFolderEntry, ref List<string> rootFolders, Families families)
        {
            // Any failure leaves rootFolders as a new empty list; the last folder entry may
            // already have been set by then.
            try
            {
                //Get all root folders from existing files
                var selRootFolders = families.OFamily
                            .Where(family => !string.IsNullOrEmpty(family.oRootFolder))
                            .Select(family => family.oRootFolder).Distinct().OrderBy(k => k);

                //Try to get the last root folder
                try
                {
                    // The last folder is the oRootFolder of the last entry in list order that has
                    // one, not the alphabetically last of the sorted folders above.
                    var selLastRootFolders = families.OFamily
                            .Where(family => !string.IsNullOrEmpty(family.oRootFolder))
                            .Select(family => family.oRootFolder);
                    var lastRootFolder = selLastRootFolders.Last();
                    if (lastRootFolder != null && lastRootFolder.Count() > 0)
                    {
                        lastRootFolderEntry = lastRootFolder.ToString();
                    }
                }
                catch { }
                //Add root fodlers to the list
                if (selRootFolders != null)
                {
                    // Folders arrive distinct and sorted by the default string comparer, and the
                    // Contains check also skips folders the caller's list already held.
                    foreach (string folder in selRootFolders)
                    {
                        if (!rootFolders.Contains(folder))
                        {
                            rootFolders.Add(folder);
                        }
                    }
                }
            }
            catch
            {
                rootFolders = new List<string>();
            }
        }


        /// <summary>
        /// Collects the distinct directories of every png and dwfx path in first-seen order; two
        /// entries with previews in C:\Lib\png give one entry. Returns null when there are no
        /// families, and blank paths are ignored.
        /// </summary>
        internal List<string> GetPngDwfPaths()
        {
            List<string> list = null;
            if (OFamily != null && OFamily.Count > 0)
            {
                var paths = OFamily.Select(fam => new { png = fam.oPathPng, dwf = fam.oPathDWFX });
                if (paths != null && paths.Count()>0)
                {
                    list = new List<string>();
                    foreach (var path in paths)
                    {
                        if (path != null)
                        {
                            if (!string.IsNullOrWhiteSpace(path.png) && !list.Contains(System.IO.Path.GetDirectoryName(path.png)))
                            {
                                list.Add(System.IO.Path.GetDirectoryName(path.png));
                            }
                            if (!string.IsNullOrWhiteSpace(path.dwf) && !list.Contains(System.IO.Path.GetDirectoryName(path.dwf)))
                            {
                                list.Add(System.IO.Path.GetDirectoryName(path.dwf));
                            }
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// For each entry not marked DeleteFamily, looks up the entry with the same oPath in the
        /// library file at originalFilePath and collects that stored entry, not the current one. If
        /// that file cannot be loaded, every lookup throws inside the inner try and the list stays
        /// empty; the load may also show an error box.
        /// </summary>
        internal static List<oFamily> ExtractedUpdatedFamiliesFromOriginalLibrary(string originalFilePath, Families families)
        {
            List<oFamily> updatedFamilies = new List<oFamily>();
            try
            {
                Families originalFamilies = OpenFamiliesLibraryFromPath(originalFilePath);
                foreach (oFamily family in families.OFamily)
                {
                    if (family != null)
                    {
                        oFamily updFamily = null;
                        try
                        {
                            if (family.FamilyStatus == null || (family.FamilyStatus != null && family.FamilyStatus.action != ActionStatus.DeleteFamily))
                            {
                                updFamily = originalFamilies.OFamily.Where(f => f.oPath == family.oPath).FirstOrDefault();
                            }
                        }
                        catch { }
                        if (updFamily != null)
                        {
                            updatedFamilies.Add(updFamily);
                        }
                    }
                }
            }
            catch { }
            return updatedFamilies;
        }

        /// <summary>
        /// True when any entry's oPath equals the given path exactly; a null entry list throws
        /// inside the try and gives false.
        /// </summary>
        public bool ContainsFamilyFile(string familyFilePath)
        {
            bool result = false;
            try
            {
                var families = this.OFamily.Where(family => family.oPath == familyFilePath);
                if (families != null && families.Count() > 0)
                {
                    result = true;

                }
            }
            catch
            {
                result = false;
            }
            return result;

        }

        /// <summary>
        /// Builds a map from family file path to type name to parameter list, skipping web families
        /// and families without types. The first family seen for a path and the first type seen for
        /// a name win; later duplicates are ignored. Each list is a new copy of the type's
        /// parameters with the family's parameters appended, so a type with 3 parameters in a
        /// family with 2 yields a list of 5.
        /// </summary>
        public static Dictionary<string, Dictionary<string, List<ParameterData>>> GetFamilyTypesParameterInfoForModify(Families families)
        {
            Dictionary<string, Dictionary<string, List<ParameterData>>> typeInfosPaths = null;
            try
            {
                if(families!=null && families.OFamily!=null && families.OFamily.Count() > 0)
                {
                    typeInfosPaths = new Dictionary<string, Dictionary<string, List<ParameterData>>>();
                    foreach (oFamily family in families.OFamily)
                    {
                        if (!family.fromWeb && family.Types != null && family.Types.Count > 0)
                        {
                            if (!typeInfosPaths.ContainsKey(family.oPath))
                            {
                                typeInfosPaths.Add(family.oPath, new Dictionary<string, List<ParameterData>>());
                                foreach (oType type in family.Types)
                                {
                                    if (type != null)
                                    {
                                            if (!typeInfosPaths[family.oPath].ContainsKey(type.TypeName))
                                            {
                                                // A type with no Parameters is stored with a null
                                                // list, and no family parameters are added to it.
                                                typeInfosPaths[family.oPath].Add(type.TypeName, type.Parameters == null ? null : new List<ParameterData>(type.Parameters));
                                                try
                                                {
                                                    if(!CollectionUtils.IsNullOrEmptyIList(family.FamilyParameters))
                                                    {
                                                        // The dictionary holds a copy of the type's Parameters
                                                        // list, so the family-level parameters are appended
                                                        // to the copy only.
                                                        typeInfosPaths[family.oPath][type.TypeName].AddRange(family.FamilyParameters);
                                                    }
                                                }
                                                catch
                                                {

                                                }
                                            }
                                       

                                    }
                                }


                            }
                        }
                    }

                }
               
            }
            catch
            {
                // Any failure outside the inner try discards the whole map and returns null.
                typeInfosPaths = null;
            }
            return typeInfosPaths;
        }

        /// <summary>
        /// Delegates to the oFamily helper over this library's entries; a null families argument
        /// throws here.
        /// </summary>
        public static void GetAllParameterNamesWithAllParameterDataForThem(Families families, ref Dictionary<string, List<ParameterData>> paramaterNames,bool addParamNameIfGuidIsDifferent=false)
        {
            oFamily.GetAllParameterNamesWithAllParameterDataForThem(families.OFamily, ref paramaterNames, addParamNameIfGuidIsDifferent);
        }
        private static void FindCommonParametersForConfiguration(Families families)
        {
            
        }
        /// <summary>
        /// Returns the distinct names found in at least one type of every family that is not from
        /// the web and has types; families without types do not count against a name. For input A,
        /// B, A with one family holding A and B and another holding only A, the result is A.
        /// Returns null when no name is common or the input is null or empty.
        /// </summary>
        private static List<string> FindCommonParameters(Families families,List<string> paramaterNames)
        {
            List<string> commonParameters = null;
            if(paramaterNames!=null && paramaterNames.Count>0)
            {
                var unique_Parameters = paramaterNames.Select(p => p).Distinct().ToList() ;
                if(unique_Parameters!=null && unique_Parameters.Count>0)
                {
                    foreach (var param in unique_Parameters)
                    {
                        bool common = true;
                        foreach (var fam in families.OFamily)
                        {
                            if(!fam.fromWeb && fam.Types!=null && fam.Types.Count>0)
                            {
                                bool _exist = false;
                                foreach (var type in fam.Types)
                                {
                                    if(type.Parameters!=null && type.Parameters.Count>0)
                                    {
                                        foreach (var fParam in type.Parameters)
                                        {
                                            if(fParam.ParameterName.Equals(param))
                                            {
                                                _exist = true;
                                                break;
                                            }
                                        }
                                        if(_exist)
                                        {
                                            break;
                                        }
                                    }
                                }
                                // A family whose types all have null or empty parameter lists also
                                // fails this test, so then no name can be common.
                                if(!_exist)
                                {
                                    common = false;
                                    break;
                                }


                            }
                        }
                        if(common)
                        {
                            if(commonParameters==null)
                            {
                                commonParameters = new List<string>();
                            }
                            commonParameters.Add(param);
                        }
                    }
                }
            }
            return commonParameters;
        }
    }
}
