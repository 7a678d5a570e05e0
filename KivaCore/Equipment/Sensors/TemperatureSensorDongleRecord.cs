using System;

namespace KivaCore.Equipment.Sensors
{
    /// <summary>
    /// A reading of the module temperature sensor.
    /// </summary>
    public class TemperatureSensorDongleRecord : SensorDongleRecord
    {
        public TemperatureSensorDongleRecord(double processTemperature, int signalLevel, DateTime time)
            : base(signalLevel, time)
        {
            ProcessTemperature = processTemperature;
        }

        /// <summary>
        /// Module back temperature in degrees Celsius.
        /// </summary>
        public double ProcessTemperature { get; private set; }
    }
}
