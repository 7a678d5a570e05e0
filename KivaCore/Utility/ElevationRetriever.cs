using System;
using System.Globalization;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Xml;
using System.Xml.Linq;

namespace KivaCore.Utility
{
    /// <summary>
    /// Looks up the ground elevation of a point from a USGS-style elevation point query service
    /// (GET ?x=longitude&amp;y=latitude, JSON answer whose "value" is the elevation in meters).
    /// </summary>
    public static class ElevationRetriever
    {
        /// <summary>
        /// Value the service answers (and GetFromUSGS returns) when it has no elevation for the point.
        /// </summary>
        public const double NoElevationValue = -1000000;

        /// <summary>
        /// Address of the elevation service; the program sets it from its settings.
        /// </summary>
        public static string ServiceUrl { get; set; }

        /// <summary>
        /// Elevation in meters of the point; NoElevationValue when the service has none for it,
        /// null when the service could not be reached or its answer could not be read.
        /// </summary>
        public static double? GetFromUSGS(double latitude, double longitude)
        {
            string url = string.Format(CultureInfo.InvariantCulture,
                "{0}?x={1}&y={2}&wkid=4326&units=Meters&includeDate=false", ServiceUrl, longitude, latitude);
            try
            {
                byte[] answer;
                using (WebClient client = new WebClient())
                    answer = client.DownloadData(url);
                using (XmlDictionaryReader reader = JsonReaderWriterFactory.CreateJsonReader(answer, XmlDictionaryReaderQuotas.Max))
                {
                    XElement value = XElement.Load(reader).Element("value");
                    if (value == null || string.IsNullOrEmpty(value.Value))
                        return NoElevationValue;
                    return double.Parse(value.Value, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex) when (ex is WebException || ex is XmlException || ex is FormatException)
            {
                return null;
            }
        }
    }
}
