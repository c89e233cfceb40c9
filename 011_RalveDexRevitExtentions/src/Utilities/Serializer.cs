/*
 * Turns an object into XML text with an XmlSerializer built for the object's runtime type. A null
 * value fails at GetType before anything is written.
 */
using System.IO;
using System.Xml.Serialization;

namespace RalveDex.Revit.Extentions.Utilities
{
    public static class Serializer
    {
        /// <summary>The object as XML text.</summary>
        public static string SerializeXml(object value)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }
    }
}
