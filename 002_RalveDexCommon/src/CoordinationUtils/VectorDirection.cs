namespace RalveDex.Common.CoordinationUtils
{
    public enum VectorDirection
    {
        Horizontal,
        Vertical,
    }
}
