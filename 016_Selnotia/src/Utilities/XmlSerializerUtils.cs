using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Selnotia.Utilities
{
    public static class XmlSerializerUtils
    {
        public static object DeserializeXmlFromPath(Type type, string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        public static void SerializeXml(object item, string path)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(item.GetType()).Serialize(stream, item);
            }
        }

        /// <summary>
        /// The text of the first element of that name, or null when there is none. The reader is closed.
        /// </summary>
        public static string RetrieveXmlElementValue(XmlReader reader, string elementName)
        {
            using (reader)
            {
                while (reader.ReadToFollowing(elementName))
                {
                    return reader.ReadElementContentAsString().Trim();
                }
            }
            return null;
        }
    }
}
