/*
 * Treats two element pairs as equal when their cutting elements share both Id and GUID. Any .NET
 * API that accepts an IEqualityComparer of ElementPair, such as Distinct, can use it to merge
 * pairs that point at one cutting element.
 */
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;
using System.Collections.Generic;

namespace RalveDex.Revit.Extentions.CutOpening
{
    namespace HelperClasses
    {
        public class CuttingElementPairComparer : IEqualityComparer<ElementPair>
        {
            public bool Equals(ElementPair x, ElementPair y)
            {
                // A null pair on either side gives false, so even two nulls compare unequal.
                if(x != null && y != null)
                {
                    if(x.CuttingElement.Id == y.CuttingElement.Id && x.CuttingElement.GUID == y.CuttingElement.GUID)
                    {
                        return true;
                    }
                }

                return false;
            }

            public int GetHashCode(ElementPair pair)
            {
                return (pair.CuttingElement.GUID + pair.CuttingElement.Id.ToString()).GetHashCode();
            }
        }
    }
}
