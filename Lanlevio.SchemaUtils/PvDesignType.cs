using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace Lanlevio.SchemaUtils
{
    /// <summary>
    /// A project's PV design as kept in the project file: layout planes, the module and inverter
    /// definitions it uses, and the inverters with everything wired below them. Attributes the
    /// schema does not name (comments, node ids, ...) are kept in AnyAttr on every node that has it.
    /// </summary>
    public class PvDesignType
    {
        /// <summary>
        /// The design is the root of wire-property inheritance, so it always has its own.
        /// </summary>
        public PvDesignType()
        {
            WireProperties = new WirePropertiesType();
        }

        public WirePropertiesType WireProperties { get; set; }

        [XmlArrayItem("LayoutPlane")]
        public List<PolygonPlaneType> LayoutPlanes { get; set; }

        [XmlArrayItem("ModuleDefinition")]
        public List<PvModuleDefinitionType> ModuleDefinitions { get; set; }

        [XmlArrayItem("InverterDefinition")]
        public List<PvInverterDefinitionType> InverterDefinitions { get; set; }

        [XmlArrayItem("Inverter")]
        public List<PvInverterType> Inverters { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>
    /// Wire length and gauge from a node to the inverter. A node without them inherits its parent's.
    /// </summary>
    public class WirePropertiesType
    {
        [XmlAttribute]
        public int WireLength { get; set; }

        [XmlAttribute]
        public int WireGauge { get; set; }
    }

    public class PvInverterType
    {
        /// <summary>
        /// Id of the inverter definition.
        /// </summary>
        [XmlAttribute]
        public string idref { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        public WirePropertiesType WireProperties { get; set; }

        [XmlArrayItem("PowerPointTracker")]
        public List<PowerPointTrackerType> PowerPointTrackers { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    public class PowerPointTrackerType
    {
        [XmlArrayItem("DcInput")]
        public List<InverterDcInputType> DcInputs { get; set; }
    }

    public class InverterDcInputType
    {
        [XmlElement("PvString", typeof(PvStringType))]
        [XmlElement("Combiner", typeof(CombinerType))]
        public List<DcSourceType> DcSources { get; set; }
    }

    /// <summary>
    /// What feeds a DC input or a combiner: a string or a combiner.
    /// </summary>
    public abstract class DcSourceType
    {
    }

    public class PvStringType : DcSourceType
    {
        public WirePropertiesType WireProperties { get; set; }

        [XmlElement("Module")]
        public List<PvModuleType> Modules { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    public class CombinerType : DcSourceType
    {
        public WirePropertiesType WireProperties { get; set; }

        [XmlElement("PvString", typeof(PvStringType))]
        [XmlElement("Combiner", typeof(CombinerType))]
        public List<DcSourceType> DcSources { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    public class PvModuleType
    {
        /// <summary>
        /// Id of the module definition.
        /// </summary>
        [XmlAttribute]
        public string idref { get; set; }

        [XmlAnyAttribute]
        public XmlAttribute[] AnyAttr { get; set; }
    }

    /// <summary>
    /// A roof or ground plane outlined by a polygon.
    /// </summary>
    public class PolygonPlaneType
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }

        [XmlArrayItem("Location")]
        public List<Location2dType> PlaneShape2d { get; set; }
    }

    /// <summary>
    /// One corner of a plane outline.
    /// </summary>
    public class Location2dType
    {
        [XmlAttribute]
        public double X { get; set; }

        [XmlAttribute]
        public double Y { get; set; }
    }
}
