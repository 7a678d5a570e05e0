using System;

namespace KivaCore.Equipment.Sensors
{
    /// <summary>
    /// A reading of the irradiance sensor, a reference cell whose output is given in millivolts.
    /// </summary>
    public class IrradianceSensorDongleRecord : SensorDongleRecord
    {
        public IrradianceSensorDongleRecord(double millivolts, int signalLevel, DateTime time)
            : base(signalLevel, time)
        {
            Millivolts = millivolts;
        }

        public double Millivolts { get; private set; }

        /// <summary>
        /// Irradiance in W/m2 for a sensor whose calibration factor is the given sensitivity in
        /// mV per 1000 W/m2 (e.g. 30: 24.0 mV is 800 W/m2).
        /// </summary>
        public double GetIrradianceApplyCal(double calibrationFactor)
        {
            return ApplyCal(Millivolts, calibrationFactor);
        }

        internal static double ApplyCal(double millivolts, double calibrationFactor)
        {
            return millivolts * 1000.0 / calibrationFactor;
        }
    }
}
