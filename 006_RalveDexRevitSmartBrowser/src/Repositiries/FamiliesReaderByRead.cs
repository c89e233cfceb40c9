/*
 * Parses a Families XML library with a forward-only XmlReader instead of full deserialization.
 * Each parse reads the XmlInformation header first, then walks every Family element and fills an
 * oFamily from child elements fetched one after another through
 * XMLReader.ReadToFollowingAndGetValue. Every call continues from where the previous one left the
 * shared reader, so the call order must follow the element order in the file. Errors are mostly
 * swallowed: a bad Family is skipped and a bad file yields null. OpenLibraryFilePartialy then
 * resolves each family's file path in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using RalveDex.Repository.Data.Xml.Interfaces;
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Utilities;
using Ac.Gui.Forms;
using Ac.Mui;
using Localization = Ac.Mui.Localization;
using RalveDex.Utilities.XMLUtils;
using RalveDex.Utilities.AppDomainUtils;
using System.Xml;
using System.Windows;

namespace RalveDex.Revit.SmartBrowser.Repositiries
{
    /// <summary>
    /// Implements IXmlReader&lt;Families&gt; for reading only. The path given to the constructor is
    /// the one DeserializeItem and ReadXml use, while OpenLibraryFilePartialy and
    /// ReadAllPngPathsFromXml each take their own path.
    /// </summary>
    public class FamiliesReaderByRead : IXmlReader<Families>
    {
        public string XmlFilePath { get; private set; }
        /// <summary>
        /// Stores the path only; nothing is opened until a read method runs.
        /// </summary>
        public FamiliesReaderByRead(string xmlPath)
        {
            XmlFilePath = xmlPath;
        }

        public Families DeserializeItem()
        {
            try
            {
                File.Exists(XmlFilePath);
            }
            catch (Exception ex)
            {
                // Any progress display is hidden before the error box appears. The message format
                // receives the component display name, the file path and the exception text, in
                // that order.
                if (Progress.IsShown) Progress.Hide();
                System.Windows.Forms.MessageBox.Show(
                    string.Format(Localization.GetString("messageCouldNotDeserializeXMLFile"),ConfigAppDomain.GetComponentDisplayName(), XmlFilePath, ex.Message),
                    ConfigAppDomain.GetComponentDisplayName(),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            return null;
        }
        /// <summary>
        /// Builds the full model from XmlFilePath, including each family's type names.
        /// FileShare.ReadWrite lets the file be read while another handle still has it open for
        /// writing. Comment and whitespace nodes are dropped so they don't sit between the elements
        /// being searched for.
        /// </summary>
        private Families ReadXml()
        {
            var families = new Families();
            families.OFamily = new List<oFamily>();

            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            settings.IgnoreWhitespace = true;
            using (Stream stream = new FileStream(XmlFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (XmlReader xmlReader = XmlReader.Create(stream, settings))
                {
                    // Places the reader on the root element so the header search starts inside the
                    // document.
                    xmlReader.MoveToContent();

                    // Must run before the Family loop, because ReadToFollowing only moves forward.
                    // If the file has no XmlInformation element, the search runs to the end and
                    // the loop below finds no families.
                    families.XmlInformation = GetXMLInformationFromXMLReader(xmlReader);

                    while (xmlReader.ReadToFollowing("Family"))
                    {
                        // An exception here drops only the current family, because it is added at
                        // the end of the block. The loop then resumes its search from wherever the
                        // reader stopped.
                        try
                        {
                            oFamily oFamily = new oFamily();

                            oFamily.oFolderName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "FolderName");
                            oFamily.oFolderParentName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "ParentFolderName");
                            oFamily.oRootFolder = XMLReader.ReadToFollowingAndGetValue(xmlReader, "RootFolder");
                            oFamily.oUnitType = XMLReader.ReadToFollowingAndGetValue(xmlReader, "UnitType");
                            oFamily.oFamilyName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "FamilyName");
                            oFamily.oManufacturer = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Manufacturer");
                            oFamily.OmniClassTitle = XMLReader.ReadToFollowingAndGetValue(xmlReader, "OmniclassTitle");
                            oFamily.oAdditionalDesc = XMLReader.ReadToFollowingAndGetValue(xmlReader, "AdditionalDesc");
                            oFamily.oVersion = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Version");
                            oFamily.oCategory = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Category");
                            oFamily.oHostType = XMLReader.ReadToFollowingAndGetValue(xmlReader, "HostType");
                            oFamily.oDateModified = XMLReader.ReadToFollowingAndGetValue(xmlReader, "DateModified");
                            oFamily.oPath = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Path");
                            oFamily.oPathPng = XMLReader.ReadToFollowingAndGetValue(xmlReader, "PNGPath");
                            oFamily.oPathDWFX = XMLReader.ReadToFollowingAndGetValue(xmlReader, "DWFXPath");
                            // Types is searched for after DWFXPath. When it is found, the family
                            // gets a type list built from oType children, starting at the first
                            // descendant and moving across siblings, and each entry takes its Name
                            // value.
                            if (xmlReader.ReadToFollowing("Types"))
                            {
                                oFamily.Types = new List<oType>();
                                if (xmlReader.ReadToDescendant("oType"))
                                    do
                                    {
                                        oType item = new oType();
                                        item.TypeName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Name");
                                        oFamily.Types.Add(item);
                                    } while (xmlReader.ReadToNextSibling("oType"));
                            }
                            families.OFamily.Add(oFamily);
                        }
                        catch { }
                    }
                }
            }
            return families;
        }

        /// <summary>
        /// Returns null when no XmlInformation element is found. If a field read throws, the object
        /// already created is returned holding only the fields read before the failure.
        /// </summary>
        private XMLInformation GetXMLInformationFromXMLReader(XmlReader xmlReader)
        {
            XMLInformation xMLInformation = null;
            try
            {
                if (xmlReader.ReadToFollowing("XmlInformation"))
                {
                    xMLInformation = new XMLInformation();
                    xMLInformation.Version = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Version");
                    xMLInformation.CompanyName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "CompanyName");
                    xMLInformation.PersonCreated = XMLReader.ReadToFollowingAndGetValue(xmlReader, "PersonCreated");
                    xMLInformation.PersonModified = XMLReader.ReadToFollowingAndGetValue(xmlReader, "PersonModified");
                    xMLInformation.DateCreated = XMLReader.ReadToFollowingAndGetValue(xmlReader, "DateCreated");
                    xMLInformation.DateModified = XMLReader.ReadToFollowingAndGetValue(xmlReader, "DateModified");
                    xMLInformation.ModificationDescription = XMLReader.ReadToFollowingAndGetValue(xmlReader, "ModificationDescription");
                    xMLInformation.ShortDescription = XMLReader.ReadToFollowingAndGetValue(xmlReader, "ShortDescription");

                }
            }
            catch { }
            return xMLInformation;

        }

        public bool SerializeItem(Families item)
        {
            return false;
        }

        /// <summary>
        /// Like ReadXml, but reads the given path and skips Types. It returns null when the file
        /// check fails or when an error occurs outside a single family.
        /// </summary>
        public Families OpenLibraryFilePartialy(string path, bool showMessage = true)
        {
            Families families = null;
            try
            {
                try
                {
                    if (InputOutputUtilities.FileExists(path))
                    {
                        families = new Families();
                        families.OFamily = new List<oFamily>();

                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.IgnoreComments = true;
                        settings.IgnoreWhitespace = true;
                        using (XmlReader xmlReader = XmlReader.Create(path, settings))
                        {
                            xmlReader.MoveToContent();
                            families.XmlInformation = GetXMLInformationFromXMLReader(xmlReader);
                            while (xmlReader.ReadToFollowing("Family"))
                            {
                                try
                                {
                                    oFamily oFamily = new oFamily();

                                    oFamily.oFolderName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "FolderName");
                                    oFamily.oFolderParentName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "ParentFolderName");

                                    oFamily.oRootFolder = XMLReader.ReadToFollowingAndGetValue(xmlReader, "RootFolder");
                                    oFamily.oUnitType = XMLReader.ReadToFollowingAndGetValue(xmlReader, "UnitType");
                                    oFamily.oFamilyName = XMLReader.ReadToFollowingAndGetValue(xmlReader, "FamilyName");
                                    oFamily.oManufacturer = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Manufacturer");
                                    oFamily.OmniClassTitle = XMLReader.ReadToFollowingAndGetValue(xmlReader, "OmniclassTitle");
                                    oFamily.oAdditionalDesc = XMLReader.ReadToFollowingAndGetValue(xmlReader, "AdditionalDesc");
                                    oFamily.oVersion = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Version");
                                    oFamily.oCategory = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Category");
                                    oFamily.oHostType = XMLReader.ReadToFollowingAndGetValue(xmlReader, "HostType");
                                    oFamily.oDateModified = XMLReader.ReadToFollowingAndGetValue(xmlReader, "DateModified");

                                    oFamily.oPath = XMLReader.ReadToFollowingAndGetValue(xmlReader, "Path");
                                    oFamily.oPathPng = XMLReader.ReadToFollowingAndGetValue(xmlReader, "PNGPath");
                                    oFamily.oPathDWFX = XMLReader.ReadToFollowingAndGetValue(xmlReader, "DWFXPath");

                                    families.OFamily.Add(oFamily);
                                }
                                catch { }
                            }
                        }
                    }
                }
                catch
                {
                    // An error while opening or walking the file discards everything read so far.
                    families = null;
                }
            }
            catch
            {

            }

            if (families != null && !families.OFamily.IsNullOrEmptyIList())
            {
                // Each item touches only its own oPath, so the parallel pass shares no state
                // between items. A failure on one item leaves that path as it was read.
                families.OFamily.AsParallel().ForAll(x => 
                {
                    try
                    {
                        var filePath = x.oPath;
                        // The path is passed by ref, and the value the check leaves in it is
                        // written back to oPath only when the check succeeds.
                        if (InputOutputUtilities.FileExists(ref filePath))
                        {
                            x.oPath = filePath;
                        }
                    }
                    catch { }
                });
            }
            return families;
        }

        /// <summary>
        /// Collects the PNGPath of each Family in fullPath, keeping only paths that exist on disk.
        /// It uses default reader settings and has no outer handler, so an error opening the file
        /// reaches the caller, while an error inside one Family just skips it.
        /// </summary>
        public List<string> ReadAllPngPathsFromXml(string fullPath)
        {
            List<string> PngPaths = new List<string>();
            using (Stream stream = new FileStream(fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (XmlReader xmlReader = XmlReader.Create(stream))
                {
                    xmlReader.MoveToContent();
                    while (xmlReader.ReadToFollowing("Family"))
                    {
                        try
                        {
                            string pngPath = XMLReader.ReadToFollowingAndGetValue(xmlReader, "PNGPath");
                            if (InputOutputUtilities.FileExists(pngPath))
                            {
                                PngPaths.Add(pngPath);
                            }

                        }
                        catch { }
                    }
                }
            }
            return PngPaths;
        }
    }
}
