/*
 * Gives a Dictionary an XML form through IXmlSerializable. WriteXml emits one item element per
 * entry, holding a key and, for non-null values, a value. ReadXml walks exactly that layout back,
 * using the stored type name to pick each value's serializer. The two methods must change
 * together, since ReadXml accepts no other shape.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Automation.Foundation.Common
{
    /// <summary>
    /// A dictionary that XmlSerializer can write. Each value is stored with its type name, so an
    /// object value reads back as the type it was stored as.
    /// </summary>
    [XmlRoot("dictionary")]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            bool empty = reader.IsEmptyElement;
            reader.ReadStartElement();
            // An empty <dictionary/> has no end tag, so returning here keeps the final
            // ReadEndElement from failing.
            if (empty) return;
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                string typeName = reader.GetAttribute("type");
                reader.ReadStartElement("item");
                reader.ReadStartElement("key");
                TKey key = (TKey)new XmlSerializer(typeof(TKey)).Deserialize(reader);
                reader.ReadEndElement();
                TValue value = default(TValue);
                // A null value was written with no value element and no type attribute, so it
                // reads back as default(TValue).
                if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "value")
                {
                    reader.ReadStartElement("value");
                    value = (TValue)new XmlSerializer(Type.GetType(typeName, true)).Deserialize(reader);
                    reader.ReadEndElement();
                }
                // Add throws ArgumentException if the XML repeats a key.
                Add(key, value);
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            reader.ReadEndElement();
        }

        public void WriteXml(XmlWriter writer)
        {
            foreach (KeyValuePair<TKey, TValue> item in this)
            {
                writer.WriteStartElement("item");
                // The assembly-qualified name lets Type.GetType in ReadXml load the type from any
                // assembly, not just the calling one and mscorlib.
                if (item.Value != null) writer.WriteAttributeString("type", item.Value.GetType().AssemblyQualifiedName);
                writer.WriteStartElement("key");
                new XmlSerializer(typeof(TKey)).Serialize(writer, item.Key);
                writer.WriteEndElement();
                if (item.Value != null)
                {
                    writer.WriteStartElement("value");
                    new XmlSerializer(item.Value.GetType()).Serialize(writer, item.Value);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
