namespace RalveDex.ElementExtentions
{
    /// <summary>
    /// Handed to the cut parsers that read the model through it; none of its members is called yet.
    /// </summary>
    public partial class DocumentContainer
    {
    }
}
