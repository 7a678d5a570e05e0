/*
 * Binds the generic catalogue reader to the inverter file: Read deserializes it, SetNames puts the
 * table names into each record, and the public getter exposes what Read built.
 */
using System.Collections.Generic;
using Lanlevio.Equipment;

namespace KivaCore.PvEquipmentDatabase
{
    /// <summary>
    /// The inverter catalogue (EquipmentName.InverterDatabase).
    /// </summary>
    public class Inverters : EquipmentDatabase<InverterData>
    {
        protected override string FileName
        {
            get { return EquipmentName.InverterDatabase; }
        }

        protected override void SetNames(InverterData record, string manufacturer, string model)
        {
            record.Manufacturer = manufacturer;
            record.Model = model;
        }

        /// <summary>
        /// Returns the dictionary Read built, not a copy; it stays empty until Read has run.
        /// </summary>
        public Dictionary<int, Dictionary<string, InverterData>> GetReadedEquipmentInverterMap()
        {
            return GetReadedEquipmentMap();
        }
    }
}
