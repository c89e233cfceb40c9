namespace RalveDex.Utilities.StorageClasses
{
    /// <summary>One stored yes/no setting.</summary>
    public partial class BooleanValue
    {
        public bool Value;
    }
}
