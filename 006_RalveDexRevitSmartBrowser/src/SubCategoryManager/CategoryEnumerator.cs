/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing, so
 * it holds no state and has no behavior.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RalveDex.Revit.NetworkLicense;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.Events;
using System.Windows;
using Ac;
using RalveDex.Revit.Extentions.Common;

namespace RalveDex.Revit.SmartBrowser.SubCategoryManager
{
    public class CategoryEnumerator
    {

        public CategoryEnumerator()
        {
            
            
        }

    }
}
