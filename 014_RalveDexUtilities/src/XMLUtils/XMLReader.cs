using System.Xml;

namespace RalveDex.Utilities.XMLUtils
{
    public static partial class XMLReader
    {
        /// <summary>Moves to the next element of that name and gives its text, or an empty string when there is none.</summary>
        public static string ReadToFollowingAndGetValue(this XmlReader reader, string name) =>
            reader.ReadToFollowing(name) ? reader.ReadElementContentAsString() : string.Empty;
    }
}
