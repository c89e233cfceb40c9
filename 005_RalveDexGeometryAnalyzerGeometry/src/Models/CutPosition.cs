namespace RalveDex.GeometryAnalyzer.Models
{
    /// <summary>
    /// A side of the beam: Left and Right are its start and end, the others its four long sides.
    /// </summary>
    public enum CutPosition
    {
        None,
        Undefined,
        Unknown,
        Left,
        Right,
        Top,
        Bottom,
        Front,
        Back,
    }
}
