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
    }
}
