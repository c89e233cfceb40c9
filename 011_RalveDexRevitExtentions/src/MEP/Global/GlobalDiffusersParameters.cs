namespace RalveDex.Revit.Extentions.MEP.Global
{
    /// <summary>Names of the parameters diffuser families carry.</summary>
    public static partial class GlobalDiffusersParameters
    {
        public const string chartReaderConfiguration = "ChartReaderConfiguration";
    }
}
