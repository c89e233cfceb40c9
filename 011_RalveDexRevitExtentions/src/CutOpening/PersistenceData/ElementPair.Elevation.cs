/*
 * Sets a combined element pair's elevation position and elevation system from the opening pairs it
 * is built from. A rectangular opening takes precedence; if there is none, the most common
 * combination wins. If either input is missing, or anything throws, the target pair keeps its
 * current values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Windows.Shapes;


using RalveDex.Revit.Extentions.Common.Openings;
using RalveDex.ElementUtils;
using RalveDex.ElementExtentions;
using RalveDex.Utilities;
using RalveDex.Geometry;
using RalveDex.Utilities.Comparers;
using RalveDex.Revit.Extentions.CutOpening.HelperClasses;
using RalveDex.Revit.Extentions.CutOpening.Interfaces;
using RalveDex.Revit.Extentions.CutOpening.PersistenceData;


using dbox = System.Windows.Forms.MessageBox;

using SD = System.Drawing;
using Autodesk.Revit.DB;
using RalveDex.DebugUtilities;
using RalveDex.MepUtils;
namespace RalveDex.Revit.Extentions.CutOpening.PersistenceData
{
    public partial class ElementPair:IPair
    {
        internal static void DefineElevetionCalculationSystemAndTypeBySubPairs(ElementPair elPair, List<ElementPair> openingPairs)
        {
            try
            {
                if (elPair != null && !CollectionUtils.IsNullOrEmptyIList(openingPairs))
                {
                    // The first rectangular opening found in list order supplies both values as
                    // they are, without considering how the other openings are set up.
                    if (openingPairs.Any(x => x.CurrentElementForm == OpeningShape.Rectangle))
                    {
                        ElementPair oSourceElPair = openingPairs.Find(x => x.CurrentElementForm == OpeningShape.Rectangle);
                        elPair.ElevationPosition = oSourceElPair.ElevationPosition;
                        elPair.ElevationSystem = oSourceElPair.ElevationSystem;
                    }
                    else
                    {
                        // Position and system are grouped together as one key, so each group is
                        // one distinct combination. Groups come out in the order their key first
                        // appears.
                        var gByCalcType = openingPairs.GroupBy(op => new { op.ElevationPosition, op.ElevationSystem });
                        // OrderBy is stable, so groups with equal counts keep their
                        // first-appearance order. For A, A, B the largest group is A (count 2).
                        // For A, B the counts tie and Last picks B, the combination that appeared
                        // later.
                        var orderedGByCalcType = gByCalcType.OrderBy(openingsByElevetionCalc => openingsByElevetionCalc.Count());
                        elPair.ElevationPosition = orderedGByCalcType.Last().Key.ElevationPosition;
                        elPair.ElevationSystem = orderedGByCalcType.Last().Key.ElevationSystem;
                    }
                }
            }
            catch
            {
            }
        }

    }

}
