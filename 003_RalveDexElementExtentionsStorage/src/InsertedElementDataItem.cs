using Autodesk.Revit.DB;

namespace RalveDex.ElementExtentions.StorageClasses
{
    /// <summary>
    /// One element inserted for a related element.
    /// </summary>
    public class InsertedElementDataItem
    {
        public Element RelatedElement { get; set; }
        public Element InsertedElement { get; set; }
    }
}
