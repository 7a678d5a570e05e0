/*
 * Checks that a sweep's trace, captured into a TraceData and passed through XmlSerializer, replays
 * into another Measurement to the same results. Store builds the trace from what the last sweep
 * left on the Measurement: its snapshot, its conversion factors and its measurement record. That
 * is why each test calls Sweep first. Replay sets date, irradiance and temperature overrides and
 * the calibration settings, then feeds records rebuilt from the trace into LoadMeasure. The second
 * test checks that factors loaded from a trace don't carry over into the unit's own later sweeps.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using KivaCore.Equipment;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Mh.Emulation;
using KivaCore.Physics;
using KivaCore.TraceData;
using Xunit;
using static PVA.Tests.MeasurementUnitTests;

namespace PVA.Tests
{
    /// <summary>
    /// Stored traces: made from a sweep of the stand-in as the program stores it, kept as XML and
    /// replayed through EmulationMh and LoadMeasure as the load-measurement job does.
    /// </summary>
    public class TraceDataTests
    {
        /// <summary>
        /// The last sweep's trace, filled as Utils.GetTraceData fills it, after a trip through XML.
        /// </summary>
        private static TraceData Store(Measurement measurement)
        {
            var mh = measurement.MhMeasurement;
            var snapshot = measurement.CurrentMeasurementSnapshot;
            // The factors and record are the ones used for the last sweep, so the trace holds
            // exactly what produced the snapshot above.
            var f = mh.CurrentConversionFactorsRecord;
            var record = mh.CurrentMeasurementRecord;
            // ADC samples are widened to double as TraceData stores them. Points is cloned so the
            // trace holds its own array rather than the one MhMeasurement keeps.
            var td = new TraceData
                         {
                             DateTime = snapshot.MeasureDateTime, MeasuredVoc = snapshot.Voc, MeasuredIsc = snapshot.Isc,
                             MeasuredVmpp = snapshot.Vmp, MeasuredImpp = snapshot.Imp, MeasuredPmax = snapshot.Pmax,
                             MeasuredPvTemperature = snapshot.Tpv, TemperatureOffset = snapshot.TemperatureOffset,
                             MeasuredIrradianceNoCal = snapshot.IrradianceNoCal, IrradianceCalFactor = snapshot.IrradianceCalFactor,
                             SeriesResistance = snapshot.WireResistance,
                             PvSystemModelType = PerformanceModel.Create(PerformanceModel.Model.Sandia).GetType(),
                             PvaMac = f.MacAddress, LowVoltageAlpha = f.LowVoltageAlpha, LowVoltageBeta = f.LowVoltageBeta,
                             HighVoltageAlpha = f.HighVoltageAlpha, HighVoltageBeta = f.HighVoltageBeta,
                             LowCurrentAlpha = f.LowCurrentAlpha, LowCurrentBeta = f.LowCurrentBeta,
                             HighCurrentAlpha = f.HighCurrentAlpha, HighCurrentBeta = f.HighCurrentBeta,
                             PvaSwVersion = mh.Dongle.Version,
                             IsHighCurrentRange = record.IsHiCurrentRange, IsHighVoltageRange = record.IsHiVoltageRange,
                             MhAdcI = record.I.Select(x => (double) x).ToArray(), MhAdcV = record.V.Select(x => (double) x).ToArray(),
                             MhMeasurementPoints = (MhMeasurement.MeasurementPoint[]) mh.Points.Clone()
                         };
            // The trace goes through XML and back, so the tests only see what survives
            // serialization. A property the serializer drops would come back as its default and
            // fail a later equality.
            var serializer = new XmlSerializer(typeof(TraceData));
            var xml = new StringWriter();
            serializer.Serialize(xml, td);
            return (TraceData) serializer.Deserialize(new StringReader(xml.ToString()));
        }

        /// <summary>
        /// The replayed snapshot; a replay is no new sweep, so it raises no OnFinishedMeasurement.
        /// </summary>
        private static Measurement.MeasurementSnapshot Replay(Measurement measurement, TraceData td)
        {
            // This handler fails the test if LoadMeasure raises OnFinishedMeasurement during the
            // replay. It is removed at the end so the Measurement can be reused.
            Measurement.FinishedMeasurementHandler handler = (sender, snapshot) => Assert.True(false, "a replay ended as a sweep");
            measurement.OnFinishedMeasurement += handler;
            // Overrides are set before LoadMeasure so the snapshot takes the trace's date,
            // irradiance and temperature instead of live sensor readings. A Measurement with no
            // sensors has no live readings at all.
            measurement.SetDateTimeEmuOverride(td.DateTime);
            measurement.SetIrradianceEmuOverride(td.MeasuredIrradianceNoCal);
            measurement.SetTemperatureEmuOverride(td.MeasuredPvTemperature);
            measurement.SetIrradianceCalFactor(td.IrradianceCalFactor);
            measurement.SetTemperatureOffset(td.TemperatureOffset);
            // The conversion factors come from the trace, so the ADC samples are converted as the
            // recording unit converted them.
            measurement.MhMeasurement.LoadMeasure(EmulationMh.CreateConversionFactorsRecord(td), EmulationMh.CreateMeasurementRecord(td));
            // Clearing the overrides afterwards returns later readings to live sources.
            measurement.SetDateTimeEmuOverride(null);
            measurement.SetIrradianceEmuOverride(null);
            measurement.SetTemperatureEmuOverride(null);
            measurement.OnFinishedMeasurement -= handler;
            // This is null when the trace had no sweep, as the second part of the first test
            // expects.
            return measurement.CurrentMeasurementSnapshot;
        }

        [Fact]
        public void StoredTraceReplaysWithoutTheUnitToTheSameSweep()
        {
            WithReadyUnit("modules=1 g=700 t=35", (devices, measurement) =>
            {
                // The sweep needs both sensor records, or the stored irradiance and temperature
                // would be missing.
                DeviceStandIn.WaitFor(() => measurement.SensorMeasurement.CurrentIrradianceSensorDongleRecord != null &&
                                            measurement.SensorMeasurement.CurrentTemperatureSensorDongleRecord != null);
                // A nonzero calibration factor and offset make sure both are stored and applied
                // again on replay.
                measurement.SetIrradianceCalFactor(28);
                measurement.SetTemperatureOffset(2);
                var recorded = Sweep(measurement);
                var td = Store(measurement);
                // This current and voltage range is the one expected for a single module under
                // this configuration.
                Assert.True(td.IsHighCurrentRange && !td.IsHighVoltageRange);
                Assert.Equal(recorded.Irradiance, td.MeasuredIrradiance);
                Assert.Equal(PerformanceModel.Create(PerformanceModel.Model.Sandia).GetType(), td.PvSystemModelType);
                Assert.Equal(measurement.MhMeasurement.Dongle.Version, td.PvaSwVersion);

                // No unit and no sensors on the ports; the status is polled meanwhile.
                var office = new Measurement();
                // Suffixing the ports means no device answers on them, but Start still runs status
                // polling.
                office.Start(devices.MhPort + "-missing", devices.SensorPort + "-missing");
                try
                {
                    var replayed = Replay(office, td);
                    // Waiting two poll intervals lets at least one status poll run. Assert.Same
                    // then shows polling didn't replace the replayed snapshot.
                    Thread.Sleep(2 * MhMeasurement.StatusPollIntervalMs);
                    Assert.Same(replayed, office.CurrentMeasurementSnapshot);
                    Assert.Equal(td.MhMeasurementPoints, office.MhMeasurement.Points);
                    Assert.Equal(recorded.MeasureDateTime, replayed.MeasureDateTime);
                    // Exact equality holds because the replay converts the same ADC samples with
                    // the same factors and settings.
                    Assert.Equal(new[] { recorded.Isc, recorded.Voc, recorded.Imp, recorded.Vmp, recorded.Pmax, recorded.WireResistance,
                                         recorded.Irradiance, recorded.Tpv, recorded.TemperatureOffset },
                                 new[] { replayed.Isc, replayed.Voc, replayed.Imp, replayed.Vmp, replayed.Pmax, replayed.WireResistance,
                                         replayed.Irradiance, replayed.Tpv, replayed.TemperatureOffset });
                    // Storing the loaded trace again keeps its factors.
                    Assert.Equal(td.PvaMac, office.MhMeasurement.CurrentConversionFactorsRecord.MacAddress);

                    // A trace without a sweep replays as a failed one.
                    Assert.Null(Replay(office, new TraceData()));
                    // A failed replay also clears Points left by the earlier replay.
                    Assert.Null(office.MhMeasurement.Points);
                }
                finally
                {
                    // Stop runs in finally so this Measurement's polling ends even when an
                    // assertion fails.
                    office.Stop();
                }
            });
        }

        [Fact]
        public void LoadedTraceKeepsItsFactorsAndTheUnitItsOwn()
        {
            WithReadyUnit("modules=1", (devices, measurement) =>
            {
                var mh = measurement.MhMeasurement;
                var recorded = Sweep(measurement);
                var td = Store(measurement);
                var f = mh.CurrentConversionFactorsRecord;
                // Only LowVoltageAlpha is doubled on the unit; every other factor is sent back
                // unchanged.
                mh.SendConversionFactors(2 * f.LowVoltageAlpha, f.LowVoltageBeta, f.HighVoltageAlpha, f.HighVoltageBeta,
                                         f.LowCurrentAlpha, f.LowCurrentBeta, f.HighCurrentAlpha, f.HighCurrentBeta,
                                         f.LocalTemperatureAlpha, f.LocalTemperatureBeta, f.RemoteTemperatureAlpha, f.RemoteTemperatureBeta);
                // The send is asynchronous, so the test waits until the unit reports the new
                // factor.
                DeviceStandIn.WaitFor(() => mh.CurrentConversionFactorsRecord.LowVoltageAlpha == 2 * f.LowVoltageAlpha);

                // The replay still gives the recorded Voc because conversion uses the trace's
                // factors, not the unit's doubled one.
                Assert.Equal(recorded.Voc, Replay(measurement, td).Voc);
                // While the trace is loaded, the current record holds the trace's factor.
                Assert.Equal(f.LowVoltageAlpha, mh.CurrentConversionFactorsRecord.LowVoltageAlpha);

                // The unit's next sweep is converted with the unit's factors again.
                AssertNear(2 * devices.Curve["voc"], Sweep(measurement).Voc, 0.005);
                // After a real sweep the current record holds the unit's own doubled factor again.
                Assert.Equal(2 * f.LowVoltageAlpha, mh.CurrentConversionFactorsRecord.LowVoltageAlpha);
            });
        }
    }
}
