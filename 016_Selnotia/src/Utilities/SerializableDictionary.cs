/*
 * Lets XmlSerializer write a dictionary through IXmlSerializable. Each entry becomes an item
 * element holding key and value elements, whose contents the serializers of the key and value
 * types write and read. The file also holds a CollectionViewSource that refreshes its view when
 * its source collection changes.
 */
using System.Collections.Generic;
using System.Windows.Data;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Selnotia.Utilities
{
    /// <summary>
    /// A dictionary XmlSerializer can write: one item element with a key and a value each.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema() => null;

        public void ReadXml(XmlReader reader)
        {
            var keys = new XmlSerializer(typeof(TKey));
            var values = new XmlSerializer(typeof(TValue));
            // Checked before Read, which moves past the start element; an empty <dictionary/> has
            // no end element to read.
            bool empty = reader.IsEmptyElement;
            reader.Read();
            if (empty) return;
            // Reads item elements until the dictionary's own end element.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                var key = (TKey)keys.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("value");
                var value = (TValue)values.Deserialize(reader);
                reader.ReadEndElement();
                // The indexer, not Add, so a repeated key keeps its last value instead of
                // throwing.
                this[key] = value;
                reader.ReadEndElement();
                // Skips whitespace between items, so the loop's NodeType test sees the next item
                // or the end element.
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            var keys = new XmlSerializer(typeof(TKey));
            var values = new XmlSerializer(typeof(TValue));
            // No wrapper element is written here, because the serializer calling WriteXml has
            // already written the root element.
            foreach (var pair in this)
            {
                writer.WriteStartElement("item");
                writer.WriteStartElement("key");
                keys.Serialize(writer, pair.Key);
                writer.WriteEndElement();
                writer.WriteStartElement("value");
                values.Serialize(writer, pair.Value);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }

    /// <summary>
    /// A collection view source that refreshes its view when its source collection reports a change.
    /// </summary>
    public class AutoRefreshableCollectionViewSource : CollectionViewSource
    {
        protected override void OnSourceChanged(object oldSource, object newSource)
        {
            base.OnSourceChanged(oldSource, newSource);
            if (newSource is System.Collections.Specialized.INotifyCollectionChanged changing)
            {
                // Refreshes the view on every change, so its sorting, filtering and grouping are
                // applied again.
                changing.CollectionChanged += (s, e) => View?.Refresh();
            }
        }
    }
}
