using System;
using System.IO;
using System.Xml.Serialization;

namespace RalveDex.Utilities.SerializationUtils
{
    public static partial class Serializer
    {
        /// <summary>Reads an object of the type from XML text; null when the text does not hold one.</summary>
        public static object DeserializeXml(string xml, Type type)
        {
            try
            {
                using (var reader = new StringReader(xml)) return new XmlSerializer(type).Deserialize(reader);
            }
            catch { return null; }
        }

        /// <summary>Reads an object of the type from an XML file; null when it is missing or broken, and the
        /// error is rethrown instead when throwOnError is set.</summary>
        public static object DeserializeXml(Type type, string path, bool throwOnError)
        {
            try
            {
                using (var stream = File.OpenRead(path)) return new XmlSerializer(type).Deserialize(stream);
            }
            catch
            {
                if (throwOnError) throw;
                return null;
            }
        }
    }
}
