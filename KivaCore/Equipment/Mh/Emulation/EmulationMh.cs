using System.Linq;

namespace KivaCore.Equipment.Mh.Emulation
{
    /// <summary>
    /// Rebuilds the unit's records from a stored trace, for MhMeasurement.LoadMeasure to replay
    /// it as if the unit had sent it.
    /// </summary>
    public static class EmulationMh
    {
        /// <summary>
        /// The stored sweep's counts and ranges; null when the trace holds no counts.
        /// </summary>
        public static MeasurementMhDongleRecord CreateMeasurementRecord(TraceData.TraceData traceData)
        {
            if (traceData.MhAdcI == null || traceData.MhAdcV == null) return null;
            return new MeasurementMhDongleRecord(traceData.IsHighCurrentRange, traceData.IsHighVoltageRange,
                                                 traceData.MhAdcI.Select(x => (int) x).ToArray(),
                                                 traceData.MhAdcV.Select(x => (int) x).ToArray());
        }

        /// <summary>
        /// The voltage and current factors the sweep was converted with (the trace keeps no
        /// temperature factors); null when the trace holds none.
        /// </summary>
        public static ConversionFactorsMhDongleRecord CreateConversionFactorsRecord(TraceData.TraceData traceData)
        {
            if (traceData.PvaMac == null) return null;
            return new ConversionFactorsMhDongleRecord
                       {
                           MacAddress = traceData.PvaMac,
                           LowVoltageAlpha = traceData.LowVoltageAlpha,
                           LowVoltageBeta = traceData.LowVoltageBeta,
                           HighVoltageAlpha = traceData.HighVoltageAlpha,
                           HighVoltageBeta = traceData.HighVoltageBeta,
                           LowCurrentAlpha = traceData.LowCurrentAlpha,
                           LowCurrentBeta = traceData.LowCurrentBeta,
                           HighCurrentAlpha = traceData.HighCurrentAlpha,
                           HighCurrentBeta = traceData.HighCurrentBeta
                       };
        }
    }
}
