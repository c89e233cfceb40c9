using System.Xml;

namespace RalveDex.Utilities.XMLUtils
{
    public static partial class XMLReader
    {
        /// <summary>
        /// Moves forward to the next element of that name and gives its text; null when none follows.
        /// </summary>
        public static string ReadToFollowingAndGetValue(this XmlReader reader, string elementName)
        {
            return reader.ReadToFollowing(elementName) ? reader.ReadElementContentAsString() : null;
        }
    }
}
