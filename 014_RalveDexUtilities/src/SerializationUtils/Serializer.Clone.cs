/*
 * Copies objects and reads them back through XML serialization. A clone round-trips through an
 * in-memory XML stream, so only what XmlSerializer writes survives the copy.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace RalveDex.Utilities.SerializationUtils
{
    public static partial class Serializer
    {
        public static T CloneObjectByXmlSerialization<T>(T item)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, item);
                // Rewind before reading; otherwise Deserialize starts at the end of the stream.
                stream.Position = 0;
                return (T)serializer.Deserialize(stream);
            }
        }

        public static object DeserializeFromToolAppFolder(Type type, string fileName, string product, string subProduct) =>
            AppDomainUtils.ApplicationData.DeserializeXml(type, fileName, product, subProduct);
    }
}
