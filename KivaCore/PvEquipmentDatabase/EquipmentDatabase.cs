using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// One catalogue file read into memory: its manufacturers, its models, and for every model the
    /// records of the data sources that describe it ("Manufacturer Datasheet", "CEC 5 Parameter",
    /// "Sandia Labs", ...). TData is ModuleData or InverterData.
    /// </summary>
    public abstract class EquipmentDatabase<TData>
    {
        private List<Manufacturer> _manufacturers = new List<Manufacturer>();
        private List<Model> _models = new List<Model>();
        private Dictionary<int, Dictionary<string, TData>> _equipmentMap = new Dictionary<int, Dictionary<string, TData>>();

        /// <summary>
        /// The file's name in GlobalConstants.EquipmentDataPath, taken from EquipmentName when read.
        /// </summary>
        protected abstract string FileName { get; }

        /// <summary>
        /// The file keeps the names only in its tables; every record gets them when read.
        /// </summary>
        protected abstract void SetNames(TData record, string manufacturer, string model);

        /// <summary>
        /// Reads the catalogue file (XML of EquipmentDatabaseFile). Throws when the file is missing,
        /// is no catalogue or a record names an unknown model.
        /// </summary>
        public void Read()
        {
            EquipmentDatabaseFile<TData> file;
            using (FileStream stream = File.OpenRead(Path.Combine(GlobalConstants.EquipmentDataPath, FileName)))
                file = (EquipmentDatabaseFile<TData>)new XmlSerializer(typeof(EquipmentDatabaseFile<TData>)).Deserialize(stream);

            Dictionary<int, string> manufacturerNames = file.Manufacturers.ToDictionary(x => x.Id, x => x.Name);
            Dictionary<int, Model> models = file.Models.ToDictionary(x => x.Id);
            var equipmentMap = new Dictionary<int, Dictionary<string, TData>>();
            foreach (EquipmentRecord<TData> record in file.Records)
            {
                Model model = models[record.ModelId];
                SetNames(record.Data, manufacturerNames[model.ManufacturerId], model.Name);

                Dictionary<string, TData> sources;
                if (!equipmentMap.TryGetValue(model.Id, out sources))
                    equipmentMap.Add(model.Id, sources = new Dictionary<string, TData>());
                sources.Add(record.Source, record.Data);
            }

            _manufacturers = file.Manufacturers;
            _models = file.Models;
            _equipmentMap = equipmentMap;
        }

        public List<Manufacturer> GetReadedManufacturers()
        {
            return _manufacturers;
        }

        public List<Model> GetReadedModels()
        {
            return _models;
        }

        /// <summary>
        /// Model id to the model's records by source name; a model without records has no entry.
        /// </summary>
        protected Dictionary<int, Dictionary<string, TData>> GetReadedEquipmentMap()
        {
            return _equipmentMap;
        }
    }

    /// <summary>
    /// The layout of a catalogue file: the manufacturer and model tables, then one record per model
    /// and source holding the values that source gives (the others are left out).
    /// </summary>
    [XmlRoot("EquipmentDatabase")]
    public class EquipmentDatabaseFile<TData>
    {
        public List<Manufacturer> Manufacturers { get; set; } = new List<Manufacturer>();

        public List<Model> Models { get; set; } = new List<Model>();

        [XmlArrayItem("Record")]
        public List<EquipmentRecord<TData>> Records { get; set; } = new List<EquipmentRecord<TData>>();
    }

    public class EquipmentRecord<TData>
    {
        [XmlAttribute]
        public int ModelId { get; set; }

        [XmlAttribute]
        public string Source { get; set; }

        public TData Data { get; set; }
    }
}
