/*
 * Plain data holders: a SortCurvesData pairs one model curve with a list of ElementData entries,
 * each holding an element, its SMmark string and an ElementUID string.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalveDex.Revit.Extentions.Common.Controls.SortMark.Config
{
    public class SortCurvesData
    {
        #region Properties

        public ModelCurve Curve;
        public List<ElementData> Elements;


        #endregion Properties
    }

    public class ElementData
    {
        public Element Element;
        public string SMmark;
        public string ElementUID;
    }
}
