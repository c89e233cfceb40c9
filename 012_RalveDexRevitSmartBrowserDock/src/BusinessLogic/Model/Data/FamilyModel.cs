using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace RalveDex.Revit.SmartBrowserDock.BusinessLogic.Model.Data
{
    /// <summary>
    /// One library XML file as the family reader writes it: the file information and its families.
    /// </summary>
    [XmlRoot("Families")]
    public class Families
    {
        public XmlInformation XmlInformation { get; set; }

        [XmlElement("Family")]
        public List<FamilyModel> Family { get; set; } = new List<FamilyModel>();
    }

    /// <summary>
    /// One family entry of a library; a family without a stored ID gets a new one when read.
    /// </summary>
    public class FamilyModel
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public string RootFolder { get; set; }
        public string UnitType { get; set; }
        public string FamilyName { get; set; }
        public string OmniclassTitle { get; set; }
        public string Version { get; set; }

        [XmlElement("oCategoryID")]
        public int CategoryID { get; set; }
        public string HostType { get; set; }
        public string Path { get; set; }
        public string PNGPath { get; set; }

        [XmlArray("Types"), XmlArrayItem("oType")]
        public List<FamilyTypeModel> Types { get; set; } = new List<FamilyTypeModel>();
    }

    public class FamilyTypeModel
    {
        public string Name { get; set; }

        [XmlElement("Parameters")]
        public List<ParameterModel> Parameters { get; set; } = new List<ParameterModel>();
    }

    public class ParameterModel
    {
        [XmlAttribute]
        public string ParameterName { get; set; }

        [XmlAttribute]
        public string ParameterValue { get; set; }

        /// <summary>
        /// The value as a number when it reads as one (invariant culture), else the text, so numeric
        /// searches compare numbers.
        /// </summary>
        [XmlIgnore]
        public object Value => double.TryParse(ParameterValue, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : (object)ParameterValue;
    }

    public class XmlInformation
    {
        public Guid ID { get; set; } = Guid.NewGuid();
        public string Version { get; set; }
        public string CompanyName { get; set; }
        public string PersonCreated { get; set; }
        public string PersonModified { get; set; }
        public string DateCreated { get; set; }
        public string DateModified { get; set; }
        public string ModificationDescription { get; set; }
        public string ShortDescription { get; set; }
    }
}
