using System;
using System.Xml.Serialization;
using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.SchemaUtils;

namespace PVA
{
    /// <summary>
    /// A project's settings: the site, the PV design with its module, the sensor inputs and the
    /// performance model. The project file keeps them as XML, the module definition beside them.
    /// </summary>
    [XmlRoot("Project")]
    public class PvaPcProjectSetting
    {
        public PvaPcProjectSetting()
        {
            TimeZone = TimeZoneInfo.Local;
            PvDesignTree = new PvDesignType();
            Sensors = new Sensors();
        }

        /// <summary>
        /// The project file's path; its name without extension names the PV system.
        /// </summary>
        [XmlIgnore]
        public string FileName { get; set; }

        public string Notes { get; set; }

        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        /// <summary>
        /// The site's elevation in metres.
        /// </summary>
        public double? Elevation { get; set; }

        /// <summary>
        /// The array's slope in degrees.
        /// </summary>
        public double? Tilt { get; set; }

        public double? Azimuth { get; set; }

        [XmlIgnore]
        public TimeZoneInfo TimeZone { get; set; }

        /// <summary>
        /// TimeZone as the file keeps it (TimeZoneInfo.ToSerializedString).
        /// </summary>
        [XmlElement("TimeZone")]
        public string TimeZoneText
        {
            get { return TimeZone.ToSerializedString(); }
            set { TimeZone = TimeZoneInfo.FromSerializedString(value); }
        }

        public PvDesignType PvDesignTree { get; set; }

        /// <summary>
        /// The catalogue record of the design's module; kept in the file beside the settings.
        /// </summary>
        [XmlIgnore]
        public ModuleDefinition KivaModuleDefinition { get; set; }

        public PerformanceModel.Model MeasureModel { get; set; }

        public Sensors Sensors { get; set; }
    }
}
