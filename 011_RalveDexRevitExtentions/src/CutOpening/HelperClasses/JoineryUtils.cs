using System.Collections.Generic;
using System.Linq;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;

namespace RalveDex.Revit.Extentions.CutOpening.HelperClasses
{
    public static class JoineryUtils
    {
        /// <summary>Gives a joined opening the MEP system names of all its parts, each distinct name once, joined by ", ".</summary>
        public static void CollectMepSystemsData(List<ElementPair> subPairs, ElementPair joined)
        {
            var parts = subPairs.Where(p => p?.CuttingElement != null).Select(p => p.CuttingElement).ToList();
            string Join(IEnumerable<string> names) => string.Join(", ", names.Where(n => !string.IsNullOrEmpty(n)).Distinct());
            joined.CuttingElement.SystemClassification = Join(parts.Select(c => c.SystemClassification));
            joined.CuttingElement.SystemName = Join(parts.Select(c => c.SystemName));
            joined.CuttingElement.SystemTypeName = Join(parts.Select(c => c.SystemTypeName));
        }
    }
}
