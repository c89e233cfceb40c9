/*
 * Reads and replaces one named element inside a larger XML file and leaves the rest of the file as
 * it was. DeserializeItem finds the first element with the configured local name, wraps its inner
 * XML in a new root of that name, and deserializes that into T. SerializeItem serializes T without
 * a declaration or namespaces, renames the file to a free temporary path, and then copies it back
 * to the original path node by node with the element swapped for the new XML. If that copy fails,
 * the temporary file is moved back. Only single items are supported.
 */
namespace RalveDex.Repository.Data.Xml.Implemantations
{
    using Interfaces;
    using RalveDex.CollectionExtensions;
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    public class XmlPartialReader<T> : IXmlReaderWithMaybe<T> where T : class
    {
        /// <summary>
        /// Local name of the element that is read and replaced; reading back only works when T's
        /// serialized root has this name, because the snippet is wrapped in a root of this name.
        /// </summary>
        private string _elementName;

        public XmlPartialReader(string elementName)
        {
            _elementName = elementName;
        }

        public List<T> DeserializeItems(IEnumerable<string> fullPaths)
        {
            throw new NotSupportedException();
        }

        public Maybe<T> DeserializeItem(string fullPath)
        {
            StringBuilder xmlSnippet = new StringBuilder();
            try
            {
                // Any error here, a missing file or element included, makes the method return
                // None.
                xmlSnippet = ReadXml(fullPath, _elementName);
            }
            catch (Exception)
            {
                return Maybe<T>.None();
            }

            // Deserialize gives null on failure, and Some(null) returns None.
            return Maybe<T>.Some(Deserialize(xmlSnippet.ToString()));
        }

        public void SerializeItem(T item, string fullPath)
        {
            // Chosen before the move so that renaming the original cannot overwrite an existing
            // file.
            var tempFullPath = GetNonExistingFile(fullPath);

            // If serialization fails, the Maybe is empty and the file is left untouched.
            Serialize(item).Do((s) =>
            {
                // Runs outside the try, so a missing fullPath throws to the caller with nothing
                // changed.
                System.IO.File.Move(fullPath, tempFullPath);

                try
                {
                    TransformXml(tempFullPath, fullPath, _elementName, s);
                    // The temporary copy is deleted only after the new file is fully written.
                    System.IO.File.Delete(tempFullPath);
                }
                catch
                {
                    // A partly written output is removed first so that the move back finds no file
                    // at the target.
                    if (System.IO.File.Exists(fullPath))
                    {
                        System.IO.File.Delete(fullPath);
                    }

                    System.IO.File.Move(tempFullPath, fullPath);
                }
            });
        }

        private string GetStarting()
        {
            return "<?xml version=\"1.0\" ?>";
        }

        private string GetStartingNode(string elementName)
        {
            // XML allows the space before >, so <Settings > parses like <Settings>.
            return string.Format("<{0} >", elementName);
        }

        private string GetEndingNode(string elementName)
        {
            return string.Format("</{0} >", elementName);
        }

        public StringBuilder ReadXml(string fullPath, string elementName)
        {
            StringBuilder xmlSnippet = new StringBuilder();
            xmlSnippet.Append(GetStarting());
            // The opening tag uses the argument, while the search and the closing tag use
            // _elementName; DeserializeItem passes _elementName, so both agree.
            xmlSnippet.Append(GetStartingNode(elementName));

            using (System.IO.Stream fileStream = new System.IO.FileStream(fullPath, System.IO.FileMode.Open))
            using (System.Xml.XmlReader xmlReader = XmlReader.Create(fileStream))
            {
                // Stops at the first node in document order with that local name, whatever its
                // namespace; reaching the end of the file throws, and DeserializeItem turns that
                // into None.
                while (xmlReader.LocalName != _elementName)
                {
                    if (!xmlReader.Read())
                    {
                        throw new XmlException("Element not found.");
                    }
                }

                // ReadInnerXml returns the content without the element's own tags or attributes:
                // <Settings a="1"><X>2</X></Settings> gives <X>2</X>, and the snippet becomes
                // <?xml version="1.0" ?><Settings ><X>2</X></Settings >.
                xmlSnippet.Append(xmlReader.ReadInnerXml());
                xmlSnippet.Append(GetEndingNode(_elementName));
            }

            return xmlSnippet;
        }

        public T Deserialize(string xmlText)
        {
            T item = null;
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (System.IO.StringReader reader = new System.IO.StringReader(xmlText))
            {
                try
                {
                    // A bad XML text or a root of the wrong type is caught, and null is returned.
                    item = (T)serializer.Deserialize(reader);
                }
                catch (Exception) { }
            }

            return item;
        }

        public Maybe<string> Serialize(T item)
        {
            StringBuilder xmlSnippet = new StringBuilder();

            XmlSerializer serializer = new XmlSerializer(typeof(T));
            // No declaration and an empty prefix mapping keep the output to the bare element,
            // without the xsi and xsd declarations XmlSerializer adds by default, so it can be
            // spliced into another document.
            XmlWriterSettings settings = new XmlWriterSettings() { OmitXmlDeclaration = true };
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("", "");

            using (XmlWriter writer = XmlWriter.Create(xmlSnippet, settings))
            {
                try
                {
                    serializer.Serialize(writer, item, ns);
                }
                catch
                {
                    // Returning inside the using still disposes the writer.
                    return Maybe<string>.None();
                }
            }

            // Read after the writer is disposed, so all output has been flushed into the builder.
            return Maybe<string>.Some(xmlSnippet.ToString());
        }

        private void TransformXml(string from, string to, string elementNameToSwap, string swapValue)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            // Auto lets the writer infer document or fragment rules from what is written.
            settings.ConformanceLevel = ConformanceLevel.Auto;

            using (System.IO.Stream fileStreamFrom = new System.IO.FileStream(from, System.IO.FileMode.Open))
            using (System.Xml.XmlReader xmlReader = XmlReader.Create(fileStreamFrom))
            using (System.IO.Stream fileStreamTo = System.IO.File.Create(to))
            using (XmlWriter xmlWriter = XmlWriter.Create(fileStreamTo, settings))
            {
                while (xmlReader.Read())
                {
                    // Matches on Name, prefix included, while ReadXml matches on LocalName.
                    if (xmlReader.Name == elementNameToSwap)
                    {
                        // ReadInnerXml skips the content and leaves the reader on the node after
                        // the end tag, so neither old tag is written and swapValue takes the whole
                        // element's place.
                        xmlReader.ReadInnerXml();
                        xmlWriter.WriteRaw(swapValue);
                    }

                    // Copies the current node, which after a swap is the node that follows the
                    // replaced element.
                    WriteNode(xmlReader, xmlWriter);
                }
            }
        }

        public string GetNonExistingFile(string fullPath)
        {
            // Example: if a.xml and a.xml.xml both exist, the result is a.xml.xml.xml.
            StringBuilder tempFullPath = new StringBuilder(fullPath);
            while (System.IO.File.Exists(tempFullPath.ToString()))
            {
                tempFullPath.Append(".xml");
            }

            return tempFullPath.ToString();
        }

        private static void WriteNode(XmlReader reader, XmlWriter writer)
        {
            // Node types without a case here are left out of the output.
            switch (reader.NodeType)
            {
                case XmlNodeType.Element:
                    writer.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                    writer.WriteAttributes(reader, true);
                    // An empty element produces no EndElement node, so it is closed here at once.
                    if (reader.IsEmptyElement)
                        writer.WriteEndElement();
                    break;
                case XmlNodeType.Text:
                    writer.WriteString(reader.Value);
                    break;
                case XmlNodeType.Whitespace:
                case XmlNodeType.SignificantWhitespace:
                    writer.WriteWhitespace(reader.Value);
                    break;
                case XmlNodeType.CDATA:
                    writer.WriteCData(reader.Value);
                    break;
                case XmlNodeType.EntityReference:
                    writer.WriteEntityRef(reader.Name);
                    break;
                case XmlNodeType.EndElement:
                    // Always writes a separate end tag, so <A></A> is not shortened to <A/>.
                    writer.WriteFullEndElement();
                    break;
                case XmlNodeType.ProcessingInstruction:
                // The declaration is written back as a processing instruction named xml with its
                // original text.
                case XmlNodeType.XmlDeclaration:
                    writer.WriteProcessingInstruction(reader.Name, reader.Value);
                    break;
                case XmlNodeType.DocumentType:
                    writer.WriteDocType(reader.Name, reader.GetAttribute("PUBLIC"), reader.GetAttribute("SYSTEM"), reader.Value);
                    break;
                case XmlNodeType.Comment:
                    writer.WriteComment(reader.Value);
                    break;
            }
        }
    }
}
