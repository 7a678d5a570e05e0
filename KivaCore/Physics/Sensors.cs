using System;

namespace KivaCore.Physics
{
    /// <summary>
    /// The irradiance and temperature inputs of the performance model: where each comes from,
    /// the manual values, and how the irradiance sensor lies.
    /// </summary>
    [Serializable]
    public class Sensors
    {
        public Sensors()
        {
            IrradianceSource = PerformanceModel.InputMethod.Measured;
            TemperatureSource = PerformanceModel.InputMethod.Measured;
            Irradiance = 1000;
            PvTemperature = 298.15;
        }

        public PerformanceModel.InputMethod IrradianceSource { get; set; }

        public PerformanceModel.InputMethod TemperatureSource { get; set; }

        /// <summary>
        /// The manual irradiance, W/m2.
        /// </summary>
        public double Irradiance { get; set; }

        /// <summary>
        /// The manual module temperature, K.
        /// </summary>
        public double PvTemperature { get; set; }

        public PerformanceModel.SensorOrientation Orientation { get; set; }
    }
}
