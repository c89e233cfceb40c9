/*
 * Serializable container for the saved list of tree view fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Windows.Forms;
using Ac.Mui;
using RalveDex.Utilities;

namespace RalveDex.Revit.SmartBrowser.XMLDataClases
{
    public class TreeConfigurationSettings
    {
        private List<TreeViewConfigurationData> treeConfigurationFields;
        /// <summary>
        /// Each list item is written as its own ConfigurationFields element, with no wrapping list
        /// element.
        /// </summary>
        [XmlElement(ElementName = "ConfigurationFields")]
        public List<TreeViewConfigurationData> TreeConfigurationFields
        {
            get { return treeConfigurationFields; }
            set { treeConfigurationFields = value; }
        }
    }
}
