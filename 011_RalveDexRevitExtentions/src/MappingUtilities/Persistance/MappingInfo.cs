using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.MappingUtilities.Persistance
{
    /// <summary>One rule: the damper family type to use in hosts of a type for ducts of a section shape.</summary>
    public class MappingItem
    {
        public string HostTypeName { get; set; }
        public int Shape { get; set; }
        public string FamilyName { get; set; }
        public string TypeName { get; set; }
    }

    /// <summary>The damper mapping kept in the project (see MappingPersistance).</summary>
    public class MappingInfo
    {
        public List<MappingItem> Items { get; set; } = new List<MappingItem>();

        /// <summary>The damper type the mapping gives for the host's type and the shape; null when none is mapped
        /// or the project lacks it.</summary>
        public FamilySymbol GetFamilySymbolByConfig(Document doc, Element host, int shape)
        {
            var hostTypeName = host?.Document?.GetElement(host.GetTypeId())?.Name;
            var item = Items.FirstOrDefault(i => i.HostTypeName == hostTypeName && i.Shape == shape);
            if (item == null) return null;
            return new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .FirstOrDefault(s => s.Name == item.TypeName && s.Family?.Name == item.FamilyName);
        }
    }
}
