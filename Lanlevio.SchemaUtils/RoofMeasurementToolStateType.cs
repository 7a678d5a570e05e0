using System.Xml.Serialization;

namespace Lanlevio.SchemaUtils
{
    /// <summary>
    /// Full state of the roof measurement tool (what it sends on OK and loads again with loadFullState).
    /// </summary>
    [XmlRoot("RoofMeasurementToolState")]
    public class RoofMeasurementToolStateType
    {
        /// <summary>
        /// Map view the roof was measured on.
        /// </summary>
        public RmtMapViewType MapView { get; set; }

        /// <summary>
        /// Rectangle roof drawn on the map.
        /// </summary>
        public RmtRectangleRoofType RectangleRoof { get; set; }
    }

    /// <summary>
    /// Map view of the roof measurement tool.
    /// </summary>
    public class RmtMapViewType
    {
        public RmtLocationType CenterLocation { get; set; }
    }

    /// <summary>
    /// Point on the map, in decimal degrees (north and east positive).
    /// </summary>
    public class RmtLocationType
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>
    /// Rectangle roof as drawn: plan length and width in meters, tilt and azimuth in degrees.
    /// </summary>
    public class RmtRectangleRoofType
    {
        public double Length { get; set; }

        public double Width { get; set; }

        public double Tilt { get; set; }

        public double Azimuth { get; set; }
    }
}
