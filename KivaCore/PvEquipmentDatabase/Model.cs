using System.Xml.Serialization;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// A model in the equipment catalogue; its records refer to it by Id.
    /// </summary>
    public class Model
    {
        [XmlAttribute]
        public int Id { get; set; }

        [XmlAttribute]
        public int ManufacturerId { get; set; }

        [XmlAttribute]
        public string Name { get; set; }
    }
}
