using System.Xml.Serialization;

namespace Lanlevio.SchemaUtils
{
    /// <summary>
    /// Processed results of a rectangle roof from the roof measurement tool.
    /// </summary>
    [XmlRoot("CpfWrappedRectangleRoofResults")]
    public class CpfWrappedRectangleRoofResultsType
    {
        /// <summary>
        /// Roof tilt from horizontal, degrees.
        /// </summary>
        public double Tilt { get; set; }

        /// <summary>
        /// Direction the roof faces, degrees clockwise from north.
        /// </summary>
        public double Azimuth { get; set; }

        /// <summary>
        /// Sloped roof area, square meters.
        /// </summary>
        public double Area { get; set; }
    }
}
