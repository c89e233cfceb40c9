/*
 * Three factories turn an XML path into an IXmlReader<Families>, letting callers choose a reading
 * strategy by picking a factory. Two factories build the generic XmlFullReader, and one builds
 * FamiliesRepositoryBySerializationAndParsing.
 */
using RalveDex.Revit.SmartBrowser.XMLDataClases;
using RalveDex.Repository.Data.Xml.Interfaces;
using RalveDex.Repository.Data.Factory.Interfaces;
using RalveDex.Repository.Data.Xml.Implemantations;

namespace RalveDex.Revit.SmartBrowser.Repositiries
{
    public class FamiliesReaderProviderByXmlSerialization : IFactory<IXmlReader<Families>, string>
    {
        public IXmlReader<Families> Construct(string xmlPath)
        {
            return new XmlFullReader<Families>(xmlPath);
        }
    }
    public class FamiliesReaderProviderByXmlSerializationAndParsing : IFactory<IXmlReader<Families>, string>
    {
        public IXmlReader<Families> Construct(string xmlPath)
        {
            return new FamiliesRepositoryBySerializationAndParsing(xmlPath);
        }
    }
    /// <summary>
    /// Despite its name, this factory builds the same XmlFullReader as
    /// FamiliesReaderProviderByXmlSerialization.
    /// </summary>
    public class FamiliesReaderByReader : IFactory<IXmlReader<Families>, string>
    {
        public IXmlReader<Families> Construct(string xmlPath)
        {
            return new XmlFullReader<Families>(xmlPath);
        }
    }
}
