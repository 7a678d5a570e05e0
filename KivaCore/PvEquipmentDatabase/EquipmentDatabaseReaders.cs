using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lanlevio.Equipment;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// Picks the inverter record the program uses from a model's records.
    /// </summary>
    public static class EquipmentInverterDatabaseReader
    {
        /// <summary>
        /// The source name of the values the manufacturer's datasheet gives.
        /// </summary>
        public const string DatasheetSource = "Manufacturer Datasheet";

        /// <summary>
        /// The datasheet record, else the first record of the set; null only for an empty set.
        /// </summary>
        public static InverterData GetPVAFilteredInverter(Dictionary<string, InverterData> inverters)
        {
            InverterData datasheet;
            return inverters.TryGetValue(DatasheetSource, out datasheet) ? datasheet : inverters.Values.FirstOrDefault();
        }
    }

    /// <summary>
    /// Builds the mixed module record the simple model and the schema definition are made from.
    /// </summary>
    public static class EquipmentModuleDatabaseReader
    {
        /// <summary>
        /// Every value from the datasheet record where it has one, else from the first other record
        /// (in catalogue order) that has it.
        /// </summary>
        public static ModuleData GetPVAMixedModule(Dictionary<string, ModuleData> modules)
        {
            ModuleData mixed = new ModuleData();
            foreach (ModuleData record in modules.OrderBy(x => x.Key != EquipmentInverterDatabaseReader.DatasheetSource).Select(x => x.Value))
            {
                foreach (FieldInfo field in typeof(ModuleData).GetFields())
                {
                    if (field.GetValue(mixed) == null)
                        field.SetValue(mixed, field.GetValue(record));
                }
            }
            return mixed;
        }
    }
}
