using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace KivaCore.Utils
{
    /// <summary>
    /// Helpers for the free attributes (AnyAttr) of the project file's schema nodes, and for
    /// numbers kept as text.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The value of the attribute with that name, or null when there is none (or no list).
        /// </summary>
        public static string GetAttribute(this XmlAttribute[] attributes, string name)
        {
            if (attributes == null)
            {
                return null;
            }
            foreach (XmlAttribute attribute in attributes)
            {
                if (attribute != null && attribute.LocalName == name)
                {
                    return attribute.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// A copy of the list with the attribute set to value, or removed when value is null;
        /// the other attributes are kept. Gives null rather than an empty list.
        /// </summary>
        public static XmlAttribute[] GetNewAttributeList(this XmlAttribute[] attributes, string name, string value)
        {
            List<XmlAttribute> list = new List<XmlAttribute>();
            bool set = false;
            if (attributes != null)
            {
                foreach (XmlAttribute attribute in attributes)
                {
                    if (attribute == null || attribute.LocalName != name)
                    {
                        list.Add(attribute);
                    }
                    else if (value != null && !set)
                    {
                        list.Add(CreateAttribute(name, value));
                        set = true;
                    }
                }
            }
            if (value != null && !set)
            {
                list.Add(CreateAttribute(name, value));
            }
            return list.Count == 0 ? null : list.ToArray();
        }

        private static XmlAttribute CreateAttribute(string name, string value)
        {
            XmlAttribute attribute = new XmlDocument().CreateAttribute(name);
            attribute.Value = value;
            return attribute;
        }

        /// <summary>
        /// The number in the text, read in the invariant culture or the current one; null when the
        /// text is empty or no number.
        /// </summary>
        public static double? ToNullableDouble(this string text, bool invariant)
        {
            double value;
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands,
                                invariant ? CultureInfo.InvariantCulture : CultureInfo.CurrentCulture, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// The number as invariant-culture text that reads back to the same value; null for null.
        /// </summary>
        public static string ToInvariantString(this double? value)
        {
            return value.HasValue ? value.Value.ToString("R", CultureInfo.InvariantCulture) : null;
        }
    }
}
