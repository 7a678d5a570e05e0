using System;
using System.Collections.Generic;

namespace KivaCore.Utils
{
    /// <summary>
    /// A measurement read back from its CSV export. Each value has a ...Specified flag that tells
    /// whether the file held it.
    /// </summary>
    public class PvaMeasurement
    {
        /// <summary>
        /// The conversion factors of the IV unit, as the cells of the conversion row.
        /// </summary>
        public List<string> Conversion { get; set; }

        public MeasurementMhDongleRecord CurrentMeasurementRecord { get; set; }

        public double Voc { get; set; }
        public bool VocSpecified { get; set; }

        public double Isc { get; set; }
        public bool IscSpecified { get; set; }

        public double Tlocal { get; set; }
        public bool TlocalSpecified { get; set; }

        public double Tremote { get; set; }
        public bool TremoteSpecified { get; set; }

        public double EW { get; set; }
        public bool EWSpecified { get; set; }

        public PerformanceModel Model { get; set; }

        public List<MeasurementPoint> Points { get; set; }
    }

    /// <summary>
    /// The raw trace of a measurement as the IV unit sent it, with the unit's MAC address, the time
    /// and the voltage and current ranges of the sweep.
    /// </summary>
    public class MeasurementMhDongleRecord
    {
        public List<string> RawTrace { get; set; }
        public int Version { get; set; }
        public string MacAddress { get; set; }
        public DateTime DateTime { get; set; }
        public bool IsHiVoltageRange { get; set; }
        public bool IsHiCurrentRange { get; set; }
    }

    public enum PerformanceModelModelType
    {
        SandiaIvPairs,
        FiveParameterModelIvPairs
    }

    /// <summary>
    /// The I-V pairs of the expected curve: short circuit, X, maximum power, XX and open circuit.
    /// </summary>
    public class PerformanceModel
    {
        public PerformanceModelModelType ModelType { get; set; }

        public double Isc { get; set; }
        public bool IscSpecified { get; set; }
        public double Vsc { get; set; }
        public bool VscSpecified { get; set; }

        public double Ix { get; set; }
        public bool IxSpecified { get; set; }
        public double Vx { get; set; }
        public bool VxSpecified { get; set; }

        public double Imp { get; set; }
        public bool ImpSpecified { get; set; }
        public double Vmp { get; set; }
        public bool VmpSpecified { get; set; }

        public double Ixx { get; set; }
        public bool IxxSpecified { get; set; }
        public double Vxx { get; set; }
        public bool VxxSpecified { get; set; }

        public double Ioc { get; set; }
        public bool IocSpecified { get; set; }
        public double Voc { get; set; }
        public bool VocSpecified { get; set; }
    }

    /// <summary>
    /// One measured point: volts, amps and watts.
    /// </summary>
    public class MeasurementPoint
    {
        public double V { get; set; }
        public double I { get; set; }
        public double P { get; set; }
    }
}
