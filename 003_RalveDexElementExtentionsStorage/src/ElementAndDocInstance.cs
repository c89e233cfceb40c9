using Autodesk.Revit.DB;

namespace RalveDex.ElementExtentions.StorageClasses
{
    /// <summary>
    /// A class to temporarily hold elements associated with a Document Instance (Linked RVT).
    /// </summary>
    public class ElementAndDocInstance
    {
        /// <summary>
        /// The Element belonging to the given Linked Document.
        /// </summary>
        public Element E { get; set; }
        /// <summary>
        /// The placing instance of the linked model holding E; its transform maps E's linked-model
        /// coordinates into the host project.
        /// </summary>
        public Instance DocInst { get; set; }

        /// <summary>
        /// Public class constructor
        /// </summary>
        public ElementAndDocInstance() { }
    }
}
