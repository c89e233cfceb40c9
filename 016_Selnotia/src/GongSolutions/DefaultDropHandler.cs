namespace Selnotia.GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// The maker's copy of the drag-and-drop library's default drop handler; the dock only
    /// constructs it, so its assembly is loaded before its screens are.
    /// </summary>
    public class DefaultDropHandler
    {
    }
}
