using System;
using System.Xml.Serialization;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Sensors;
using KivaCore.Physics;

namespace KivaCore.TraceData
{
    /// <summary>
    /// One stored measurement: the sweep with its readings, the settings and predictions of that
    /// moment, the project and design it belongs to, and what the unit sent (conversion factors,
    /// raw ADC counts), so that EmulationMh can replay it. Temperatures are in kelvin, irradiance
    /// in W/m2. Projects store it with XmlSerializer.
    /// </summary>
    public class TraceData
    {
        #region project and design
        public string PvSystemName { get; set; }
        public string PvSystemNotes { get; set; }
        public double? PvSystemLatitude { get; set; }
        public double? PvSystemLongitude { get; set; }

        /// <summary>
        /// Whole hours of the site's UTC offset.
        /// </summary>
        public int PvSystemTimeZone { get; set; }

        public string PvSystemModuleManufacturer { get; set; }
        public string PvSystemModuleModel { get; set; }
        public PerformanceModel.Model ModelType { get; set; }
        public double? PvSystemArraySlope { get; set; }
        public double? PvSystemArrayAzimuth { get; set; }
        public string PvSystemInverterManufacturer { get; set; }
        public string PvSystemInverterModel { get; set; }
        public int PvSystemModulesInString { get; set; }
        public int PvSystemStringsInParallel { get; set; }
        public int PvSystemWireGauge { get; set; }
        public int PvSystemWireLength { get; set; }
        public string PvMeasurementNote { get; set; }
        #endregion

        #region measured
        public DateTime DateTime { get; set; }
        public double? MeasuredIsc { get; set; }
        public double? MeasuredVoc { get; set; }
        public double? MeasuredImpp { get; set; }
        public double? MeasuredVmpp { get; set; }
        public double? MeasuredPmax { get; set; }

        /// <summary>
        /// Series resistance of the string and its wires in ohms, from the measured curve.
        /// </summary>
        public double? SeriesResistance { get; set; }

        /// <summary>
        /// Module temperature without the offset.
        /// </summary>
        public double? MeasuredPvTemperature { get; set; }

        public double? TemperatureOffset { get; set; }

        /// <summary>
        /// The irradiance sensor's output in mV, uncalibrated.
        /// </summary>
        public double? MeasuredIrradianceNoCal { get; set; }

        /// <summary>
        /// mV per 1000 W/m2.
        /// </summary>
        public double? IrradianceCalFactor { get; set; }

        /// <summary>
        /// The calibrated irradiance; null without a reading or a calibration factor.
        /// </summary>
        public double? MeasuredIrradiance
        {
            get
            {
                if (!MeasuredIrradianceNoCal.HasValue || !IrradianceCalFactor.HasValue) return null;
                return IrradianceSensorDongleRecord.ApplyCal(MeasuredIrradianceNoCal.Value, IrradianceCalFactor.Value);
            }
        }
        #endregion

        #region settings
        public PerformanceModel.InputMethod? PvSystemIrradianceMethod { get; set; }
        public PerformanceModel.InputMethod? PvSystemTemperatureMethod { get; set; }
        public double? ManualIrradiance { get; set; }
        public double? ManualPvTemperature { get; set; }
        #endregion

        #region predicted
        public double? PredictedVoc { get; set; }
        public double? PredictedIoc { get; set; }
        public double? PredictedIsc { get; set; }
        public double? PredictedVsc { get; set; }
        public double? PredictedVmpp { get; set; }
        public double? PredictedImpp { get; set; }
        public double? PredictedPmax { get; set; }
        public double? PredictedIx { get; set; }
        public double? PredictedVx { get; set; }
        public double? PredictedIxx { get; set; }
        public double? PredictedVxx { get; set; }
        public double? PredictedPvTemperature { get; set; }
        public double? PredictedIrradiance { get; set; }

        /// <summary>
        /// Measured over predicted maximum power, in percent.
        /// </summary>
        public double? PerformanceRatio { get; set; }

        /// <summary>
        /// The performance model's class; stored by name (PvSystemModelTypeName).
        /// </summary>
        [XmlIgnore]
        public Type PvSystemModelType { get; set; }

        [XmlElement("PvSystemModelType")]
        public string PvSystemModelTypeName
        {
            get { return PvSystemModelType == null ? null : PvSystemModelType.FullName; }
            set { PvSystemModelType = value == null ? null : Type.GetType(value); }
        }
        #endregion

        #region measurement unit
        public string PvaMac { get; set; }
        public float LowVoltageAlpha { get; set; }
        public float LowVoltageBeta { get; set; }
        public float HighVoltageAlpha { get; set; }
        public float HighVoltageBeta { get; set; }
        public float LowCurrentAlpha { get; set; }
        public float LowCurrentBeta { get; set; }
        public float HighCurrentAlpha { get; set; }
        public float HighCurrentBeta { get; set; }

        /// <summary>
        /// The unit dongle's firmware version; stored as text (PvaSwVersionText).
        /// </summary>
        [XmlIgnore]
        public Version PvaSwVersion { get; set; }

        [XmlElement("PvaSwVersion")]
        public string PvaSwVersionText
        {
            get { return PvaSwVersion == null ? null : PvaSwVersion.ToString(); }
            set { PvaSwVersion = value == null ? null : new Version(value); }
        }

        public bool IsHighCurrentRange { get; set; }
        public bool IsHighVoltageRange { get; set; }

        /// <summary>
        /// The sweep's raw current counts, sample by sample.
        /// </summary>
        public double[] MhAdcI { get; set; }

        /// <summary>
        /// The sweep's raw voltage counts, sample by sample.
        /// </summary>
        public double[] MhAdcV { get; set; }

        public MhMeasurement.MeasurementPoint[] MhMeasurementPoints { get; set; }
        #endregion
    }
}
