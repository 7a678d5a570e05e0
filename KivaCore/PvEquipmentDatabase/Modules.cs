/*
 * Binds the generic catalogue reader to the module file: Read deserializes it, SetNames puts the
 * table names into each record, and the public getter exposes what Read built.
 */
using System.Collections.Generic;
using Lanlevio.Equipment;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// The module catalogue (EquipmentName.ModuleDatabase).
    /// </summary>
    public class Modules : EquipmentDatabase<ModuleData>
    {
        protected override string FileName
        {
            get { return EquipmentName.ModuleDatabase; }
        }

        protected override void SetNames(ModuleData record, string manufacturer, string model)
        {
            record.Manufacturer = manufacturer;
            record.Model = model;
        }

        /// <summary>
        /// Returns the dictionary Read built, not a copy; it stays empty until Read has run.
        /// </summary>
        public Dictionary<int, Dictionary<string, ModuleData>> GetReadedEquipmentModuleMap()
        {
            return GetReadedEquipmentMap();
        }
    }
}
