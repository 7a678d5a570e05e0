using System;

namespace KivaCore.Equipment.Sensors
{
    /// <summary>
    /// One reading of a wireless sensor as its dongle passes it on.
    /// </summary>
    public abstract class SensorDongleRecord
    {
        protected SensorDongleRecord(int signalLevel, DateTime time)
        {
            SignalLevel = signalLevel;
            Time = time;
        }

        /// <summary>
        /// Radio signal strength, 0 to 100.
        /// </summary>
        public int SignalLevel { get; private set; }

        /// <summary>
        /// When the reading arrived.
        /// </summary>
        public DateTime Time { get; private set; }
    }
}
