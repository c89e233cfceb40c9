/*
 * Treats two element pairs as equal when their host elements share both Id and GUID, so every pair
 * that involves one host instance collapses into one entry when used with Distinct or hashing
 * collections.
 */
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;
using System.Collections.Generic;

namespace RalveDex.Revit.Extentions.CutOpening
{
    namespace HelperClasses
    {
        public class HostElementPairComparer : IEqualityComparer<ElementPair>
        {
            public bool Equals(ElementPair x, ElementPair y)
            {
                // A null pair on either side gives false, so even two nulls compare unequal.
                if(x != null && y != null)
                {
                    if(x.HostElement.Id == y.HostElement.Id && x.HostElement.GUID == y.HostElement.GUID)
                    {
                        return true;
                    }
                }

                return false;
            }

            public int GetHashCode(ElementPair pair)
            {
                return (pair.HostElement.GUID + pair.HostElement.Id.ToString()).GetHashCode();
            }
        }
    }
}
