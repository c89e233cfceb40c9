namespace RalveDex.Revit.SmartBrowser.XMLDataSellClases
{
    /// <summary>A family file to upload for sale, copied first when asked.</summary>
    public partial class FamiliesForSalesDictionary
    {
        public string fileName;
        public string filePath;
        public bool copy;
    }
}
