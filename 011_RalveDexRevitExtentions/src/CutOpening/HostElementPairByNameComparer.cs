/*
 * Treats two element pairs as equal when both the host family name and the host type name match,
 * so pairs are grouped by host type rather than by host instance.
 */
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;
using System.Collections.Generic;

namespace RalveDex.Revit.Extentions.CutOpening
{
    namespace HelperClasses
    {
        public class HostElementPairByNameComparer : IEqualityComparer<ElementPair>
        {
            public bool Equals(ElementPair x, ElementPair y)
            {
                if(x != null && y != null)
                {
                    if(x.HostFamilyName == y.HostFamilyName && x.HostTypeName == y.HostTypeName)
                    {
                        return true;
                    }
                }

                return false;
            }

            public int GetHashCode(ElementPair pair)
            {
                // Equal names give equal concatenated strings, so the hash agrees with Equals.
                return (pair.HostFamilyName + pair.HostTypeName).GetHashCode();
            }
        }
    }
}
