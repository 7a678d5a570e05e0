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
    }
}
