namespace RalveDex.Revit.Extentions.CutOpening.Interfaces
{
    /// <summary>A cutting element paired with the host it cuts and the opening made for it.</summary>
    public interface IPair
    {
    }
}
