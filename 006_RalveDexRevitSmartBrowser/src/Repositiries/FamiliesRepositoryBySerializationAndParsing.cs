using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using RalveDex.Repository.Data.Xml.Implemantations;
using RalveDex.Repository.Data.Xml.Interfaces;
using RalveDex.Revit.SmartBrowser.XMLDataClases;

namespace RalveDex.Revit.SmartBrowser.Repositiries
{
    /// <summary>
    /// Reads a library XML with XmlSerializer and, when that fails, family by family through
    /// XDocument, leaving out the families that do not read.
    /// </summary>
    public class FamiliesRepositoryBySerializationAndParsing : IXmlReader<Families>
    {
        readonly XmlFullReader<Families> _reader;

        public FamiliesRepositoryBySerializationAndParsing(string xmlPath)
        {
            _reader = new XmlFullReader<Families>(xmlPath);
        }

        public Families DeserializeItem() => _reader.DeserializeItem() ?? ParseXMLByXDocumentAndLinque(_reader.XmlFilePath);

        public bool SerializeItem(Families item) => _reader.SerializeItem(item);

        /// <summary>The header and every Family element that deserializes; throws when the file is no XML.</summary>
        public static Families ParseXMLByXDocumentAndLinque(string path)
        {
            var doc = XDocument.Load(path);
            var serializer = new XmlSerializer(typeof(oFamily));
            var families = new Families { XmlInformation = Families.GetXMLInformationFromXMLByLinque(path) };
            families.OFamily = doc.Descendants("Family").Select(e =>
            {
                try { using (var reader = e.CreateReader()) return (oFamily)serializer.Deserialize(reader); }
                catch { return null; }
            }).Where(f => f != null).ToList();
            return families;
        }
    }
}
