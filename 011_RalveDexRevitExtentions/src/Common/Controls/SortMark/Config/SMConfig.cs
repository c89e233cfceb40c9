using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.Common.Controls.SortMark.Config
{
    /// <summary>The sort-and-mark settings: the curves picked so far with their elements.</summary>
    public class SMConfig
    {
        public List<SortCurvesData> PickSortCurvesData = new List<SortCurvesData>();

        /// <summary>The entry of the curve element; null when it has none.</summary>
        public SortCurvesData GetPickSortCurvesDataItem(Element curve) =>
            PickSortCurvesData.Find(d => d.Curve != null && d.Curve.Id == curve.Id);
    }
}
