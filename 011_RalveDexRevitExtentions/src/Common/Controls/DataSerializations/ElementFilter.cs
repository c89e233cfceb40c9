using System.Collections.Generic;
using RalveDex.Utilities.AppDomainUtils;

namespace RalveDex.Revit.Extentions.Common.Controls.DataSerializations
{
    /// <summary>A column a browser can group its rows by; its caption is the text of mlCode.</summary>
    public class Field
    {
        public string Name;
        public string mlCode;
        public List<string> GroupCollection = new List<string>();
    }

    /// <summary>A set of fields offered together.</summary>
    public class Group
    {
        public string Name;
        public string mlCode;
    }

    /// <summary>The fields a browser offers for grouping; the chosen ones are stored under SerializationName.</summary>
    public class ElementFilter
    {
        public List<Field> Fields = new List<Field>();
        public List<Group> Groups = new List<Group>();
        public string SerializationName;

        public Field GetField(string name) => Fields.Find(f => f.Name == name);

        /// <summary>The stored choice; null when none is stored.</summary>
        public ElementFilterSelected DeserializeSelected() => ApplicationData.DeserializeXml(typeof(ElementFilterSelected), SerializationName) as ElementFilterSelected;

        public void SerializeSelected(ElementFilterSelected selected) => ApplicationData.SerializeXml(selected, SerializationName);
    }

    /// <summary>The grouping fields chosen, in order, and the name of the saved configuration they came from.</summary>
    public class ElementFilterSelected
    {
        public List<string> Fields = new List<string>();
        public List<string> Groups = new List<string>();
        public string ConfigurationName;

        /// <summary>Writes the configuration name into the choice stored in the file.</summary>
        public static void SetConfigurationName(string filePath, string name)
        {
            var selected = ApplicationData.DeserializeXmlFromPath(typeof(ElementFilterSelected), filePath, true) as ElementFilterSelected ?? new ElementFilterSelected();
            selected.ConfigurationName = name;
            ApplicationData.SerializeXmlWithPath(selected, filePath);
        }
    }
}
