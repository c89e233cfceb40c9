using System;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.SmartBrowser.ParameterUtils
{
    /// <summary>What a family is hosted by.</summary>
    public static class HostTypeManager
    {
        public enum HostType { None, Wall, Floor, Ceiling, Roof, Face, Line }

        /// <summary>
        /// The host named by the family's "Host" parameter (on the owner family, or on the current
        /// type when useOwnerFamily is false); None when there is none.
        /// </summary>
        public static HostType GetFamilyHostType(Document document, FamilyManager familyManager, bool useOwnerFamily)
        {
            string host = null;
            if (useOwnerFamily)
                host = document.OwnerFamily?.LookupParameter("Host")?.AsString();
            else if (familyManager?.CurrentType != null && familyManager.get_Parameter("Host") is FamilyParameter p)
                host = familyManager.CurrentType.AsString(p);
            return Enum.TryParse(host, true, out HostType type) ? type : HostType.None;
        }
    }
}
