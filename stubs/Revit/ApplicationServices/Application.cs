// Stand-in for the host program's API (Autodesk.Revit.ApplicationServices): the session. Opening a
// file gives the document the host holds for that path (Files); there is no file format.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public partial class Application
    {
        /// <summary>The documents on "disk", by path, as the host would open them.</summary>
        public Dictionary<string, Document> Files { get; } = new Dictionary<string, Document>();
        public string Username { get; set; } = "user";
        public string VersionNumber { get; set; } = "2020";

        public Document OpenDocumentFile(string path)
        {
            if (!Files.TryGetValue(path, out var doc)) throw new Exceptions.FileNotFoundException("The file does not exist: " + path);
            doc.PathName = path;
            doc.IsClosed = false;
            doc.Application = this;
            return doc;
        }
    }
}

namespace Autodesk.Revit.Exceptions
{
    public partial class FileNotFoundException : ApplicationException
    {
        public FileNotFoundException(string message) : base(message) { }
    }

    public partial class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException(string message) : base(message) { }
    }
}
