using System.Collections.Generic;

namespace RalveDex.Revit.Extentions.BIDGUI
{
    /// <summary>Keys of the context-menu commands shared by the element lists.</summary>
    public static class GlobalConstants
    {
        public static string menuItem_Separator = "menuItem_Separator";
        public static string menuItemAgreeWithChanges4TreeView = "menuItemAgreeWithChanges4TreeView";
        public static string menuItemUndoChanges4TreeView = "menuItemUndoChanges4TreeView";
        public static string menuItemShowElement = "menuItemShowElement";
        public static string menuItemSelectElement = "menuItemSelectElement";

        /// <summary>The commands that show an element of the list in the model.</summary>
        public static List<string> GetMainElementCommandsOrderWithElementViewControl() =>
            new List<string> { menuItemShowElement, menuItemSelectElement };
    }
}
