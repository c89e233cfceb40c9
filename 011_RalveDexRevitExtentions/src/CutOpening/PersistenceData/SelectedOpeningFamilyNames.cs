/*
 * Keeps the selected round and rectangular face-opening family names in an XML file per display
 * unit and copies them into global Constants values. OpenConfig loads the file, writing defaults
 * first if it is missing; on success it sets ConfigPath and the constants. SaveConfig writes back
 * to ConfigPath, so it depends on OpenConfig having set it.
 * ExtractAvailableFamiliesAndCheckSelected fills the candidate lists from .rfa files in a folder
 * and falls back to the first sorted candidate when a stored name is not among them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;
using Autodesk.Revit.DB;
using dbox = System.Windows.Forms.MessageBox;
using SD = System.Drawing;
using RalveDex.Utilities;
using RalveDex.Utilities.AppDomainUtils;
using RalveDex.ElementUtils;
using RalveDex.Revit.Extentions.Utilities;
using RalveDex.Utilities.Comparers;
using System.Collections;
using System.ComponentModel;
using Autodesk.Revit;
using RalveDex.ElementExtentions;
using System.Windows;
using RalveDex.Revit.Extentions.Common;
namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public class SelectedOpeningFamilyNames: System.ComponentModel.INotifyPropertyChanged
    {
        #region Constructor
        public SelectedOpeningFamilyNames()
        {

        }
        #endregion Constructor

        /// <summary>
        /// The file name is prefixed with the display unit, so metric and imperial selections are
        /// kept in separate files.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public static string FileName = "SelectedOpeningFamilyNames.xml";
        [System.Xml.Serialization.XmlIgnore]
        public string ConfigPath { get; set; }

        string _roundOpeningName = String.Empty;
        public string RoundOpeningName
        {
            get { return _roundOpeningName; }
            set
            {
                _roundOpeningName = value;
                OnPropertyChanged("RoundOpeningName");
            }
        }

        string _rectOpeningName = String.Empty;
        public string RectOpeningName
        {
            get { return _rectOpeningName; }
            set
            {
                _rectOpeningName = value;
                OnPropertyChanged("RectOpeningName");
            }
        }

        List<String> _roundOpenings = new List<string>();
        /// <summary>
        /// The candidate lists are excluded from the XML; only the two selected names are
        /// persisted.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<String> RoundOpenings
        {
            get { return _roundOpenings; }
            set
            {
                _roundOpenings = value;
                OnPropertyChanged("RoundOpenings");
            }
        }

        List<String> _rectOpenings = new List<string>();
        [System.Xml.Serialization.XmlIgnore]
        public List<String> RectOpenings
        {
            get { return _rectOpenings; }
            set
            {
                _rectOpenings = value;
                OnPropertyChanged("RectOpenings");
            }
        }



        #region public members

        /// <summary>
        /// Returns true when either name is blank, so a file with only one name set counts as empty
        /// and is not accepted by OpenConfig.
        /// </summary>
        public bool IsEmpty()
        {
            return (String.IsNullOrWhiteSpace(RoundOpeningName) || String.IsNullOrWhiteSpace(RectOpeningName));
        }

        /// <summary>
        /// The RFA constants receive the full family name, while the symbol-name constants drop the
        /// unit prefix. For example, "M_Rectangular Face Opening" gives the symbol name
        /// "Rectangular Face Opening". Replace removes every "I_" and "M_" in the string, not only
        /// a leading one.
        /// </summary>
        public void AssignGlobalConstants()
        {
            Constants.Rectangular_Face_Opening_RFA = RectOpeningName;
            Constants.Round_Face_Opening_RFA = RoundOpeningName;

            if (RectOpeningName.StartsWith("I_") || RectOpeningName.StartsWith("M_"))
            {
                Constants.Rectangular_Face_Opening_SymbolName = RectOpeningName.Replace("I_", String.Empty).Replace("M_", String.Empty);
            }
            else
            {
                Constants.Rectangular_Face_Opening_SymbolName = RectOpeningName;
            }

            if (RoundOpeningName.StartsWith("I_") || RoundOpeningName.StartsWith("M_"))
            {
                Constants.Round_Face_Opening_SymbolName = RoundOpeningName.Replace("I_", String.Empty).Replace("M_", String.Empty);
            }
            else
            {
                Constants.Round_Face_Opening_SymbolName = RoundOpeningName;
            }
        }
        #endregion

        #region static members

        public static SelectedOpeningFamilyNames OpenConfig(string configFolder, DisplayUnit dut)
        {
            try
            {
                // For DisplayUnit.METRIC the path ends in "METRIC_SelectedOpeningFamilyNames.xml".
                string configPath = Path.Combine(configFolder, dut.ToString() + "_" + FileName);
                if (!InputOutputUtilities.FileExists(configPath))
                    InitDefault(configFolder, dut);
         
                if (InputOutputUtilities.FileExists(configPath) )
                {
                    SelectedOpeningFamilyNames oSelElementsSettings = RalveDex.Utilities.SerializationUtils.Serializer.DeserializeXml(typeof(SelectedOpeningFamilyNames), configPath, false) as SelectedOpeningFamilyNames;
                    // If the loaded object is null or empty, defaults are written over the file,
                    // but the object already read is not reloaded. This call then returns null,
                    // and the default file is read on the next call.
                    if (oSelElementsSettings == null || oSelElementsSettings.IsEmpty())
                        InitDefault(configFolder, dut);

                    if (oSelElementsSettings != null && !oSelElementsSettings.IsEmpty())
                    {
                        oSelElementsSettings.ConfigPath = configPath;
                        oSelElementsSettings.AssignGlobalConstants();
                        return oSelElementsSettings;
                    }
                }
            }
            catch { }
            return null;
        }


        /// <summary>
        /// Only METRIC and IMPERIAL assign names; any other value writes a file with both names
        /// empty, which IsEmpty then rejects. Any exception is swallowed, so a failed write only
        /// shows up as a missing or empty file on the next load.
        /// </summary>
        public static void InitDefault(string configFolder, DisplayUnit dut)
        {
            try
            {
                string configPath = Path.Combine(configFolder, dut.ToString() + "_" + FileName);
                SelectedOpeningFamilyNames oSelOpeningsNames = new SelectedOpeningFamilyNames();

                switch (dut)
                {
                    case DisplayUnit.METRIC:
                        oSelOpeningsNames.RectOpeningName = "M_Rectangular Face Opening";
                        oSelOpeningsNames.RoundOpeningName = "M_Round Face Opening";
                        break;                  
                    case DisplayUnit.IMPERIAL:
                        oSelOpeningsNames.RectOpeningName = "I_Rectangular Face Opening";
                        oSelOpeningsNames.RoundOpeningName = "I_Round Face Opening";
                        break;
                }

                ApplicationData.SerializeXmlWithPath(oSelOpeningsNames, configPath);

            }
            catch { }
        }
        #endregion static members

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            // The delegate is copied to a local first so that a handler removed between the null
            // check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion INotifyPropertyChanged

        /// <summary>
        /// Any exception is swallowed, so a failed save, for example with ConfigPath never set,
        /// gives the caller no signal.
        /// </summary>
        public void SaveConfig()
        {
            try
            {
                ApplicationData.SerializeXmlWithPath(this, this.ConfigPath);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Names are appended without clearing the lists first, so calling this twice on the same
        /// instance lists each family twice.
        /// </summary>
        public bool ExtractAvailableFamiliesAndCheckSelected(string libraryLocation)
        {
            try
            {
                if (!String.IsNullOrEmpty(libraryLocation))
                {
                    if (Directory.Exists(libraryLocation))
                    {
                        string[] faceOpeningPaths = Directory.GetFiles(libraryLocation, "*.rfa");
                        foreach (string fileName in faceOpeningPaths)
                        {
                            string fileNameWithoutExt = Path.GetFileNameWithoutExtension(fileName);
                            // The match is case-sensitive and "Round" is tested first, so a file
                            // whose name contains both words goes only to the round list. Files
                            // containing neither word are ignored.
                            if (fileNameWithoutExt.Contains("Round"))
                            {
                                this.RoundOpenings.Add(fileNameWithoutExt);
                            }
                            else if (fileNameWithoutExt.Contains("Rectangular"))
                            {
                                this.RectOpenings.Add(fileNameWithoutExt);
                            }
                        }
                    }
                }
                IComparer<string> alphanumSorter = new AlphanumComparatorIvariantCultureInfo<string>();
                if(!CollectionUtils.IsNullOrEmptyIList(this.RoundOpenings))
                    this.RoundOpenings.Sort( alphanumSorter);

                if (!CollectionUtils.IsNullOrEmptyIList(this.RectOpenings))
                    this.RectOpenings.Sort(alphanumSorter);

                // Returns true only when both lists have at least one entry; a missing folder, an
                // empty folder or a folder with only one kind of family returns false and leaves
                // the selected names unchanged.
                if (!CollectionUtils.IsNullOrEmptyIList(this.RoundOpenings) && !CollectionUtils.IsNullOrEmptyIList(this.RectOpenings))
                {
                    // The backing field is assigned directly, so no PropertyChanged is raised for
                    // the replaced name. AssignGlobalConstants is called again so the Constants
                    // values follow the fallback choice.
                    if (!this.RoundOpenings.Any(x => x == _roundOpeningName))
                    {
                        this._roundOpeningName = this.RoundOpenings.FirstOrDefault();
                        this.AssignGlobalConstants();
                    }
                    if (!this.RectOpenings.Any(x=> x == _rectOpeningName))
                    {
                        this._rectOpeningName = this.RectOpenings.FirstOrDefault();
                        this.AssignGlobalConstants();
                    }
                    return true;
                }
            }
            catch { }
            return false;
        }
    }

}
