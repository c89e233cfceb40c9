/*
 * Saves a FixedDocument as a PDF at a path the user chooses. After the save dialog confirms a
 * path, the document is written to a temporary XPS file, converted to PDF with PdfSharp's
 * XpsConverter, and the temporary file is deleted. Cancelling the dialog does nothing, and any
 * exception is shown as a localized error message instead of being thrown.
 */
using Ac.Mui;
using System;
using System.IO;
using System.Windows.Documents;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;

namespace Dalsara.plus4revitDock18.Utils
{
    public static class PdfExporter
    {
        public static void ExportToPDF(FixedDocument doc, string defaultFileName = "SmartAssembliesReport")
        {
            try
            {
                // Configure save file dialog box
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.FileName = defaultFileName; // Default file name
                dlg.DefaultExt = ".pdf"; // Default file extension
                dlg.Filter = "PDF Documents (.pdf)|*.pdf"; // Filter files by extension

                // Show save file dialog box
                bool? result = dlg.ShowDialog();
                // Process save file dialog box results
                if (result == true)
                {
                    // Save document
                    string fullFilePath = dlg.FileName;
                    // A new GUID name keeps the temporary XPS file from colliding with other files
                    // in the temp folder.
                    string filename = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".xps");
                    XpsDocument Paper = new XpsDocument(filename, FileAccess.Write);
                    XpsDocumentWriter xpsdw = XpsDocument.CreateXpsDocumentWriter(Paper);
                    xpsdw.Write(doc);
                    //Pdf Exporter
                    Paper.Close();
                    // The XPS package was closed just above, so it is fully written before the
                    // converter reads it.
                    PdfSharp.Xps.XpsConverter.Convert(filename, fullFilePath, 0);
                    File.Delete(filename);
                }
            }
            catch (Exception x)
            {
                MessageBoxUtils.ShowErrorMessage(string.Format(Localization.GetString("messagePdfExportFailed", "Pdf export failed.\n{0}"), x.Message));
            }

        }
    }
}
