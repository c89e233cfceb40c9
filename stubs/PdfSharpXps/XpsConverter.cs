// Stands in for PdfSharp.Xps (XPS to PDF conversion), which is not served: it converts nothing
// and says so.
using System;

namespace PdfSharp.Xps
{
    public static class XpsConverter
    {
        public static void Convert(string xpsFilename, string pdfFilename, int docInde)
        {
            throw new NotSupportedException("XPS to PDF conversion is not available in this build.");
        }
    }
}
