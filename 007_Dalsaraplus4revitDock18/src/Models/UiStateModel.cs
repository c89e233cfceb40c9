namespace Dalsara.plus4revitDock18.Models
{
    /// <summary>
    /// What the user last opened in the dock: the tool and its menu group.
    /// </summary>
    public static class UiStateModel
    {
        public static string ActiveAppGuid { get; set; }
        public static string ActiveMenuGroupHeader { get; set; }
    }
}
