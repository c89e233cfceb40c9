/*
 * Selection filter that admits only model curves that are not element types and whose category id
 * is in the inherited allowed-category list. In the non-instance mode it also asks the sort-mark
 * config for sort data on the curve and rejects the curve if any is found. A null config or a
 * failing lookup leaves the curve selectable.
 */
using Autodesk.Revit.DB;
using RalveDex.ElementUtils.SelectionFilter;

namespace RalveDex.Revit.Extentions.Common.Controls.SortMark.Config
{
    public class SMModelCurvesFilter : ElementCategoryFilter
    {
        private SMConfig _smConfig;

        public override bool AllowElement(Element element)
        {
            if (element != null)
            {
                if (!(element is ModelCurve))
                    return false;

                //Check if element is type
                ElementType type = element as ElementType;
                if (type != null)
                    return false;

                if (element.Category != null)
                    foreach (var category in _allowedCategories)
                    {
                        // Categories are compared by integer id, so each allowed entry must hold a
                        // built-in category value.
                        if ((int)category == element.Category.Id.IntegerValue)
                        {
                            if (!_checkIfElementIsInstance)
                            {
                                try
                                {
                                    if (_smConfig != null)
                                    {
                                        SortCurvesData data =
                                            _smConfig.GetPickSortCurvesDataItem(element);
                                        if (data != null)
                                            return false; // kod będzie działał tak, jak przy oryginalnym filtrze którego używał Revit, czyli wybierze element jeżeli nie znajdzie tej krzywej w configu..

                                    }
                                }
                                catch
                                {

                                }
                                // Reached when there is no config, no data is found for the curve,
                                // or the lookup threw.
                                return true;
                            }

                            if (_checkIfElementIsInstance && (element is FamilyInstance))
                                return true;
                        }
                    }
            }
            return false;
        }
    }
}
