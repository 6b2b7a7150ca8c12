/*
 * Converts objects to and from their two stored forms: XML text through XmlSerializer and bytes
 * through BinaryFormatter. Writing takes the type from the object itself, while reading XML needs
 * the type passed in, so callers must keep the type alongside the text.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace Automation.Foundation.Common
{
    /// <summary>
    /// XML (XmlSerializer) and binary (BinaryFormatter) forms of stored values. Null serializes to
    /// null.
    /// </summary>
    public class Serialization
    {
        public static string SerializeToString(object value)
        {
            if (value == null) return null;
            using (StringWriter writer = new StringWriter())
            {
                // The runtime type, not the declared one, drives the serializer, so the XML must
                // be read back with that same type.
                new XmlSerializer(value.GetType()).Serialize(writer, value);
                return writer.ToString();
            }
        }

        public static object DeserializeFromString(string xml, Type type)
        {
            if (xml == null) return null;
            using (StringReader reader = new StringReader(xml))
            {
                return new XmlSerializer(type).Deserialize(reader);
            }
        }

        public static T DeserializeFromString<T>(string xml)
        {
            // A null xml gives null, and casting null to a value type T such as int throws
            // NullReferenceException.
            return (T)DeserializeFromString(xml, typeof(T));
        }

        public static byte[] SerializeToBinary(object value)
        {
            if (value == null) return null;
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return stream.ToArray();
            }
        }

        public static object DeserializeFromBinary(byte[] bytes)
        {
            if (bytes == null) return null;
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
