// Stand-in for the host program's API (Autodesk.Revit.Attributes): the transaction mode an add-in declares.
namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Automatic, Manual, ReadOnly }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public partial class TransactionAttribute : System.Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}
