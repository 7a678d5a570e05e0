using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;

namespace PVA
{
    /// <summary>
    /// What the performance model takes besides the measurement: the layout of the measured
    /// nodes and the sensor inputs (the open project's).
    /// </summary>
    public class SystemSettings
    {
        public SystemSettings()
        {
            Design = new DesignSettings();
            Sensors = new Sensors();
        }

        public DesignSettings Design { get; private set; }

        public Sensors Sensors { get; set; }
    }

    /// <summary>
    /// The layout of the nodes the active measurement is assigned to, and the project's module.
    /// </summary>
    public class DesignSettings
    {
        public int NumModulesInString { get; set; }

        public int NumStringsInParallel { get; set; }

        /// <summary>
        /// AWG of the wires between the nodes and the IV unit.
        /// </summary>
        public int WireGauge { get; set; }

        /// <summary>
        /// Length of the wires in feet.
        /// </summary>
        public int WireLength { get; set; }

        public ModuleDefinition Module { get; set; }
    }
}
