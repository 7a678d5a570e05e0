using System.Xml.Serialization;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// A maker in the equipment catalogue; its models refer to it by Id.
    /// </summary>
    public class Manufacturer
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
