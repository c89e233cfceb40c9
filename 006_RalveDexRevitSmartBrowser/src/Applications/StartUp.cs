namespace RalveDex.Revit.SmartBrowser.Applications
{
    /// <summary>How the add-in was started: which tabs and menus it shows.</summary>
    public static partial class StartUp
    {
        public static bool HideCompanyTab;
        public static bool HideUserTab;
        public static bool Free;
        public static bool ITXMenu;
        public static bool OnFamilyLoadWriteToLog;
        /// <summary>Started as an app of the dock: the language follows the current culture.</summary>
        public static bool App;
    }
}
