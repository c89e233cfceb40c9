/*
 * Two contracts for storing T as XML: one takes a path on each call and answers with Maybe, the
 * other uses a fixed path and answers with null or a bool.
 */
namespace RalveDex.Repository.Data.Xml.Interfaces
{
    using System.Collections.Generic;
    using RalveDex.CollectionExtensions;

    public interface IXmlReaderWithMaybe<T>
    {
        List<T> DeserializeItems(IEnumerable<string> fullPaths);
        Maybe<T> DeserializeItem(string fullPath);
        void SerializeItem(T item, string fullPath);
    }

    public interface IXmlReader<T>
    {
        T DeserializeItem();
        bool SerializeItem(T item);
    }
}
