namespace RalveDex.ElementExtentions.StorageClasses.CNC.DataClasses
{
    /// <summary>
    /// The machining command a CncCommandInfo holds.
    /// </summary>
    public enum CncCommand
    {
        None
    }
}
