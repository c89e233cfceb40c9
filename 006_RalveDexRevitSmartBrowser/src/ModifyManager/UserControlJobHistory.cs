/*
 * Lists saved jobs by name. When one is selected, its XMLInformation is loaded into the owning
 * FormXMLInformation, followed by a call to AssignInitialData. Both FormXMLInformation and
 * XmlInformationsDic must be set before InitalizeData fills the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.ModifyManager
{
    public partial class UserControlJobHistory : UserControl
    {
        /// <summary>
        /// ссылка на основную форму
        /// </summary>
        private FormXMLInformation _formXMLInformation;
        public FormXMLInformation FormXMLInformation
        {
            set
            {
                _formXMLInformation = value;
            }
        }
        /// <summary>
        /// словарь заданий
        /// </summary>
        private Dictionary<string, XMLInformation> _xmlInformationsDic;
        public Dictionary<string, XMLInformation> XmlInformationsDic
        {
            set
            {
                _xmlInformationsDic = value;
            }
        }

        public UserControlJobHistory()
        {
            InitializeComponent();
        }

        private void listBoxHistory_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing happens until both the form and a non-empty dictionary are set; the list
            // text is used as the dictionary key.
            if ( _formXMLInformation != null && _xmlInformationsDic != null && _xmlInformationsDic.Count > 0)
            {
                if ( _xmlInformationsDic.ContainsKey(listBoxHistory.SelectedItem.ToString()))
                {
                    _formXMLInformation.XmlInformation = _xmlInformationsDic[listBoxHistory.SelectedItem.ToString()];
                    _formXMLInformation.AssignInitialData();  
                }
            }
        }

        internal void InitalizeData()
        {
            if ( _xmlInformationsDic != null && _xmlInformationsDic.Count > 0)
            {
                // The dictionary is rebuilt from its key-ordered entries, so names are added in
                // ascending key order. Names already in the list are not added twice, so calling
                // this again only appends new keys.
                _xmlInformationsDic = _xmlInformationsDic.OrderBy(x => x.Key).ToDictionary(x => x.Key, y => y.Value);

                foreach (var kvp in _xmlInformationsDic)
                {
                    if (!listBoxHistory.Items.Contains(kvp.Key))
                    {
                        listBoxHistory.Items.Add(kvp.Key);
                    }
                }

                if (listBoxHistory.Items != null && listBoxHistory.Items.Count > 0)
                {
                    // Selecting the first entry raises SelectedIndexChanged when the index
                    // changes, which loads that job into the form.
                    listBoxHistory.SelectedIndex = 0;
                }
            }
            
        }
    }
}
