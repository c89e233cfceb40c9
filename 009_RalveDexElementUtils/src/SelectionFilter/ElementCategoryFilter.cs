using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace RalveDex.ElementUtils.SelectionFilter
{
    /// <summary>Lets elements of the allowed categories be picked; instance mode lets only instances through.</summary>
    public partial class ElementCategoryFilter
    {
        protected List<BuiltInCategory> _allowedCategories = new List<BuiltInCategory>();
        protected bool _checkIfElementIsInstance;

        public virtual bool AllowElement(Element element) =>
            element?.Category != null && _allowedCategories.Contains((BuiltInCategory)element.Category.Id.IntegerValue)
            && (!_checkIfElementIsInstance || element is FamilyInstance);
    }
}
