using System.Xml.Serialization;
using Autodesk.Revit.DB;

namespace RalveDex.ElementExtentions
{
    public partial class ParameterInfo
    {
        /// <summary>The family parameter the info was read from, while the family is open.</summary>
        [XmlIgnore] public FamilyParameter FamilyParam { get; set; }
    }
}
