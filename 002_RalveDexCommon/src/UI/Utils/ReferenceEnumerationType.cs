namespace RalveDex.Common.UI.Utils
{
    public enum ReferenceEnumerationType
    {
        BottomEdge,
        TopEdge,
    }
}
