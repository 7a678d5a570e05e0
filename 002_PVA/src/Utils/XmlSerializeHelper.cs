using System.IO;
using System.Xml.Serialization;

namespace PVA.Utils
{
    /// <summary>
    /// XmlSerializer shortcuts.
    /// </summary>
    public static class XmlSerializeHelper
    {
        /// <summary>
        /// Reads an object of type T from XML text; defaultNamespace may be null. Throws on XML
        /// that is not a T.
        /// </summary>
        public static T DeserializeFromXml<T>(string xml, string defaultNamespace)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T), defaultNamespace);
            using (StringReader reader = new StringReader(xml))
                return (T)serializer.Deserialize(reader);
        }

        /// <summary>
        /// The object as XML text, as DeserializeFromXml reads it back.
        /// </summary>
        public static string SerializeToXml<T>(T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (StringWriter writer = new StringWriter())
            {
                serializer.Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Reads an object of type T from an XML file. Throws when the file is missing or is not a T.
        /// </summary>
        public static T ReadFromXmlFile<T>(string path)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (FileStream stream = File.OpenRead(path))
                return (T)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Writes the object as XML, replacing the file if it exists.
        /// </summary>
        public static void WriteToXmlFile<T>(string path, T obj)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            using (FileStream stream = File.Create(path))
                serializer.Serialize(stream, obj);
        }
    }
}
