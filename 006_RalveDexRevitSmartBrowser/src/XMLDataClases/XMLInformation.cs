/*
 * Plain data classes for XML storage: a user name and password pair, two flags that default to
 * true, and XMLInformation, the descriptive record shown in the job history form. XMLInformation
 * maps its properties to named elements through XmlSerializer attributes. Like the other classes,
 * it has a public parameterless constructor, as that serializer needs. Fields start with defaults,
 * so values absent from a file keep them.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    public class UserLogin
    {
        public string UserName { get; set; }
        public string UserPassword { get; set; }

        public UserLogin()
        {

        }

        public UserLogin(string username, string userpassword)
        {
            UserName = username;
            UserPassword = userpassword;
        }
    }

    public class CgTraderState
    {
        /// <summary>
        /// Defaults to true, so a default-constructed instance has ShowCgTrader on until it is set
        /// otherwise.
        /// </summary>
        public bool ShowCgTrader = true;

        public CgTraderState()
        {

        }

        public CgTraderState(bool showCgTrader)
        {
            ShowCgTrader = showCgTrader;
        }


    }

    public class XMLLocation
    {
        /// <summary>
        /// True unless the instance is constructed with false or the field is overwritten.
        /// </summary>
        public bool FromUserLocations = true;

        public XMLLocation()
        {

        }

        public XMLLocation(bool fromUser)
        {
            FromUserLocations = fromUser;
        }
    }

    public class XMLInformation
    {
        /// <summary>
        /// Defaults to "0.0"; every other property defaults to an empty string rather than null.
        /// </summary>
        private string version = "0.0";
        /// <summary>
        /// Element names match the property names. Renaming an element would stop existing files
        /// from loading that value.
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "Version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        private string companyName = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "CompanyName")]
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        private string personCreated = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "PersonCreated")]
        public string PersonCreated
        {
            get { return personCreated; }
            set { personCreated = value; }
        }

        private string personModified = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "PersonModified")]
        public string PersonModified
        {
            get { return personModified; }
            set { personModified = value; }
        }

        private string dateCreated = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "DateCreated")]
        public string DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        private string dateModified = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "DateModified")]
        public string DateModified
        {
            get { return dateModified; }
            set { dateModified = value; }
        }

        private string modificationDescription = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "ModificationDescription")]
        public string ModificationDescription
        {
            get { return modificationDescription; }
            set { modificationDescription = value; }
        }

        private string shortDescription = string.Empty;
        [System.Xml.Serialization.XmlElement(ElementName = "ShortDescription")]
        public string ShortDescription
        {
            get { return shortDescription; }
            set { shortDescription = value; }
        }

        public XMLInformation()
        {

        }

        /// <summary>
        /// Version and CompanyName are not parameters, so they keep their defaults of "0.0" and
        /// empty.
        /// </summary>
        public XMLInformation(string personCreated, string personModified, string dateCreated, string dateModified, string description, string shortDescription)
        {
            this.personCreated = personCreated;
            this.personModified = personModified;
            this.dateCreated = dateCreated;
            this.dateModified = dateModified;
            this.modificationDescription = description;
            this.shortDescription = shortDescription;
        }

        /// <summary>
        /// Copies all eight properties into a new instance; a null argument yields a default
        /// instance instead of null. Since strings are immutable, later edits to either object do
        /// not affect the other.
        /// </summary>
        public static XMLInformation DublicateXMLInformation(XMLInformation info)
        {
            XMLInformation xmlInfo = new XMLInformation();
            if (info != null)
            {
                xmlInfo.CompanyName = info.CompanyName;
                xmlInfo.DateCreated = info.DateCreated;
                xmlInfo.DateModified = info.DateModified;
                xmlInfo.ModificationDescription = info.ModificationDescription;
                xmlInfo.PersonCreated = info.PersonCreated;
                xmlInfo.PersonModified = info.PersonModified;
                xmlInfo.ShortDescription = info.ShortDescription;
                xmlInfo.Version = info.Version;
            }
            return xmlInfo;
        }
    }
}
