/*
 * Keeps a user's contact details as a bindable, validated record that is saved to and loaded from
 * ClientInfo.xml under the roaming application-data folder. Each property setter stores its value
 * and raises PropertyChanged, so a bound view refreshes and asks the indexer to validate that
 * field again. The indexer checks one field at a time and records in a private map whether it
 * failed. It returns the message only when SupressErrors is false. HasErrors reads that map, so it
 * reflects only fields validated since the object was created or loaded. A shared instance is
 * loaded from disk on first access and reused after that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace Dalsara.plus4revitDock18.Models
{

    public class ClientInfo : INotifyPropertyChanged, IDataErrorInfo
    {
        private string computerID = "";
        private string firstname = "";
        private string surname = "";
        private string company = "";
        private string jobTitle = "";
        private string email = "";
        private string phone = "";
        private string country = "";
        /// <summary>
        /// Null means the newsletter question has not been answered yet; both the indexer and
        /// HasErrors treat null as an error, while false is a valid answer.
        /// </summary>
        private bool? _newsletter = null;

        public ClientInfo()
        {

        }


        public string ComputerID
        {
            get
            {
                return this.computerID;
            }
            set
            {
                this.computerID = value;
                OnPropertyChanged("ComputerID");
            }
        }

        public string Firstname
        {
            get
            {

                return this.firstname;
            }
            set
            {
                this.firstname = value;
                OnPropertyChanged("Firstname");
            }
        }

        public string Surname
        {
            get
            {

                return this.surname;
            }
            set
            {
                this.surname = value;
                OnPropertyChanged("Surname");
            }
        }

        public string Company
        {
            get
            {

                return this.company;
            }
            set
            {
                this.company = value;
                OnPropertyChanged("Company");
            }
        }
        public string JobTitle
        {
            get
            {

                return this.jobTitle;
            }
            set
            {
                this.jobTitle = value;
                OnPropertyChanged("JobTitle");
            }
        }

        public string Email
        {
            get
            {

                return this.email;
            }
            set
            {
                this.email = value;
                OnPropertyChanged("Email");
            }
        }

        public string Phone
        {
            get
            {

                return this.phone;
            }
            set
            {
                this.phone = value;
                OnPropertyChanged("Phone");
            }
        }

        public string Country
        {
            get
            {

                return this.country;
            }
            set
            {
                this.country = value;
                OnPropertyChanged("Country");
            }
        }

        public bool? Newsletter
        {
            get
            {

                return this._newsletter;
            }
            set
            {
                this._newsletter = value;
                OnPropertyChanged("Newsletter");
            }
        }

        /// <summary>
        /// Free tool name
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string FreeToolName { get; set; }



        /// <summary>
        /// Left out of both JSON and XML serialization, and it has no backing field: each get
        /// returns the helper's country list for the view to offer as choices.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public List<string> CountryList
        {
            get
            {
                return Utils.RegionInfoHelperUtils.CountryNames;
            }
        }

        /// <summary>
        /// Suppres errors on ClientInfo data
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool SupressErrors = true;

        /// <summary>
        /// IDataErrorInfo validation for one property name. Every listed text field is required
        /// (non-blank), Email must also parse as an address, and Newsletter must be non-null. The
        /// outcome is stored in errors before SupressErrors decides whether the message is
        /// returned.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string errorMessage = null;
                string requiredMessage = Ac.Mui.Localization.GetString("labelRequiredField", "Required field");
                switch (columnName)
                {
                    case "Firstname":
                        if (string.IsNullOrWhiteSpace(Firstname)) errorMessage = requiredMessage;
                        break;
                    case "Surname":
                        if (string.IsNullOrWhiteSpace(Surname)) errorMessage = requiredMessage;
                        break;
                    case "Company":
                        if (string.IsNullOrWhiteSpace(Company)) errorMessage = requiredMessage;
                        break;
                    case "JobTitle":
                        if (string.IsNullOrWhiteSpace(JobTitle)) errorMessage = requiredMessage;
                        break;
                    case "Email":
                        if (string.IsNullOrWhiteSpace(Email)) errorMessage = requiredMessage;
                        // This runs after the required check and overwrites it, so an empty Email
                        // gets the "Enter valid email" message rather than "Required field",
                        // because IsValidEmail also returns false for blank input.
                        if (!IsValidEmail(Email)) errorMessage = Ac.Mui.Localization.GetString("messageEnterValidEmail", "Enter valid email");
                        break;
                    case "Phone":
                        if (string.IsNullOrWhiteSpace(Phone)) errorMessage = requiredMessage;
                        break;
                    case "Country":
                        if (string.IsNullOrWhiteSpace(Country)) errorMessage = requiredMessage;
                        break;
                    case "Newsletter":
                        if (!this.Newsletter.HasValue) errorMessage = requiredMessage;
                        break;
                    // Any other property name counts as valid and is still recorded in errors as
                    // false.
                    default:

                        break;
                }
                // Stores true when the field failed. A repeat call for the same field replaces the
                // earlier result, so a field that has been corrected clears its entry.
                if (this.errors.ContainsKey(columnName)) this.errors[columnName] = (errorMessage != null); else this.errors.Add(columnName, (errorMessage != null));

                //! Suppress warnings in datagrid
                if (SupressErrors) { return null;  }
                // Reached only when SupressErrors is false, which SendInfoClicked sets before it
                // forces validation.
                return errorMessage;
            }
        }

        /// <summary>
        /// Maps a property name to whether its last check failed. It starts empty and fills only as
        /// the indexer is queried, so unvalidated fields never count as errors here.
        /// </summary>
        Dictionary<string, bool> errors = new Dictionary<string, bool>();
        /// <summary>
        /// True when any recorded field failed, or when Newsletter is still null. Newsletter is
        /// checked directly, so a fresh instance with nothing validated yet still reports errors
        /// until that question is answered. If an exception is caught, the method reports no
        /// errors.
        /// </summary>
        public bool HasErrors()
        {
            try
            {
                return (errors.Values.Any(x => x) || this.Newsletter == null);
            }
            catch { }
            return false;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(email)) return false;
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// No object-level error is ever reported; all validation is per property through the
        /// indexer.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        /// <summary>
        /// The folder is created first so the serializer can write the file on first use. Members
        /// marked XmlIgnore (FreeToolName, CountryList, SupressErrors) are not written.
        /// </summary>
        public void Persist()
        {
            if (!System.IO.Directory.Exists(Path.GetDirectoryName(path))) Directory.CreateDirectory(Path.GetDirectoryName(path));
            Selnotia.Utilities.XmlSerializerUtils.SerializeXml(this, path);
        }
        /// <summary>
        /// Never returns null: a missing or unreadable file, a deserialize exception or a result of
        /// another type all give a new empty instance. Because SupressErrors is not serialized, a
        /// loaded instance starts with its default of true.
        /// </summary>
        public static ClientInfo Load()
        {
            var ret = new ClientInfo();
            try
            {
                ret = Selnotia.Utilities.XmlSerializerUtils.DeserializeXmlFromPath(typeof(ClientInfo), path) as ClientInfo;
            }
            catch { }
            if (ret == null) ret = new ClientInfo();
            return ret;
        }

        /// <summary>
        /// Static file
        /// </summary>
        private static string path = System.IO.Path.Combine(System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData, Environment.SpecialFolderOption.Create), @"TOOLS 4 BIM", "Dock"), "ClientInfo.xml");

        /// <summary>
        /// Null until ClientInfoSingleton is first read; it is then set once and not replaced.
        /// </summary>
        private static ClientInfo _clientInfoSingleton = null;

        /// <summary>
        /// Loads from disk on the first get only, so the form, the validation in SendInfoClicked
        /// and Persist all work on the same object.
        /// </summary>
        public static ClientInfo ClientInfoSingleton
        {
            get
            {
                if (_clientInfoSingleton == null)
                    _clientInfoSingleton = ClientInfo.Load();

                return _clientInfoSingleton;
            }
        }

    }
}
