/*
 * Runs the measurement unit and wireless sensor code on DeviceStandIn's two ports, configured by
 * settings strings such as g=800 t=40. Sweeps, sensor readings, status flags, versions and battery
 * voltage are compared with what the device was set to report. WithReadyUnit starts a Measurement
 * and holds each test back until the conversion factors have arrived. Sweep triggers one
 * measurement and returns the snapshot from its finished event. AssertNear compares within a
 * relative tolerance. Set changes the device's settings in the middle of a test, and WaitFor waits
 * until the code reports the change.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using KivaCore.Equipment;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Sensors;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// The measurement unit and the wireless sensors through the device stand-in.
    /// </summary>
    public class MeasurementUnitTests
    {
        /// <summary>
        /// Runs the test against a stand-in with the settings, once the unit's factors are in. No
        /// change of the snapshot may be told while it is null (the main window reads it then).
        /// </summary>
        internal static void WithReadyUnit(string settings, Action<DeviceStandIn, Measurement> test)
        {
            using (var devices = new DeviceStandIn(settings))
            {
                var measurement = new Measurement();
                bool nullTold = false;
                // The OR assignment keeps the flag set once any change is raised while the
                // snapshot is null, from Start onward.
                measurement.PropertyChanged += (sender, e) => nullTold |= measurement.CurrentMeasurementSnapshot == null;
                measurement.Start(devices.MhPort, devices.SensorPort);
                try
                {
                    // Tests begin only once the unit has sent its conversion factors, which the
                    // last test clones and changes.
                    DeviceStandIn.WaitFor(() => measurement.MhMeasurement.CurrentConversionFactorsRecord != null);
                    test(devices, measurement);
                    Assert.False(nullTold, "a null snapshot was told");
                }
                finally
                {
                    // Stop runs before the using block disposes the devices, even when the test
                    // throws.
                    measurement.Stop();
                }
            }
        }

        internal static Measurement.MeasurementSnapshot Sweep(Measurement measurement)
        {
            // The handler is attached before Measure, so a fast finish is not missed. A sweep that
            // finishes with no snapshot returns null, which the absent-unit tests expect.
            Measurement.MeasurementSnapshot result = null;
            var done = new ManualResetEvent(false);
            Measurement.FinishedMeasurementHandler handler = (sender, snapshot) => { result = snapshot; done.Set(); };
            measurement.OnFinishedMeasurement += handler;
            measurement.MhMeasurement.Measure();
            Assert.True(done.WaitOne(5000), "no end of sweep");
            measurement.OnFinishedMeasurement -= handler;
            return result;
        }

        internal static void AssertNear(double expected, double? actual, double relative)
        {
            Assert.NotNull(actual);
            // The bounds scale with the size of expected: a relative 0.005 around 2.0 accepts 1.99
            // to 2.01, and an expected 0 accepts only exactly 0.
            Assert.InRange(actual.Value, expected - Math.Abs(expected) * relative, expected + Math.Abs(expected) * relative);
        }

        [Fact]
        public void SweepGivesSnapshotOfTheUnitsCurveWithSensorReadings()
        {
            WithReadyUnit("g=800 t=40 sensitivity=32 modules=10 strings=2", (devices, measurement) =>
            {
                DeviceStandIn.WaitFor(() => measurement.SensorMeasurement.CurrentIrradianceSensorDongleRecord != null &&
                                            measurement.SensorMeasurement.CurrentTemperatureSensorDongleRecord != null);
                // Factor 32 matches sensitivity=32, so irradiance reads back as 800. Tpv stays
                // 313.15 K, that is 40 plus 273.15, because the offset of 3 is reported on its
                // own.
                measurement.SetIrradianceCalFactor(32);
                measurement.SetTemperatureOffset(3);
                var snapshot = Sweep(measurement);

                Assert.Same(snapshot, measurement.CurrentMeasurementSnapshot);
                Assert.Equal(100, measurement.MhMeasurement.Points.Length);
                AssertNear(devices.Curve["isc"], snapshot.Isc, 0.005);
                AssertNear(devices.Curve["voc"], snapshot.Voc, 0.005);
                AssertNear(devices.Curve["pmax"], snapshot.Pmax, 0.01);
                // The wire resistance is only bounded loosely, not tied to a configured value.
                Assert.InRange(snapshot.WireResistance.Value, 0.5, 20);
                Assert.True(snapshot.IrradianceSensorPresent && snapshot.TemperatureSensorPresent);
                AssertNear(800, snapshot.Irradiance, 0.001);
                AssertNear(313.15, snapshot.Tpv, 0.0001);
                Assert.Equal(3, snapshot.TemperatureOffset);

                // A replayed trace brings its own date and readings.
                var date = new DateTime(2020, 6, 1, 12, 0, 0);
                // With override 20 and factor 32, irradiance reads 20 / 32 * 1000 = 625, and the
                // temperature override of 300 becomes Tpv as given.
                measurement.SetDateTimeEmuOverride(date);
                measurement.SetIrradianceEmuOverride(20);
                measurement.SetTemperatureEmuOverride(300);
                snapshot = Sweep(measurement);
                Assert.Equal(date, snapshot.MeasureDateTime);
                AssertNear(625, snapshot.Irradiance, 1e-9);
                Assert.Equal(300, snapshot.Tpv);

                // Discarding the trace drops the points and the snapshot.
                measurement.MhMeasurement.ClearMeasurement();
                Assert.Null(measurement.MhMeasurement.Points);
                Assert.Null(measurement.CurrentMeasurementSnapshot);
            });
        }

        [Fact]
        public void SensorReadingArrivesWithItsCalibrationApplied()
        {
            WithReadyUnit("g=650 sensitivity=25 t=47.5 signal=64 temp_sensor=0", (devices, measurement) =>
            {
                var sensors = measurement.SensorMeasurement;
                DeviceStandIn.WaitFor(() => sensors.CurrentIrradianceSensorDongleRecord != null);
                var irradiance = (IrradianceSensorDongleRecord) sensors.CurrentIrradianceSensorDongleRecord;
                // Factor 25 matches sensitivity=25 and gives back the configured 650.
                // temp_sensor=0 leaves no temperature record.
                AssertNear(650, irradiance.GetIrradianceApplyCal(25), 0.0001);
                Assert.Equal(64, irradiance.SignalLevel);
                Assert.Null(sensors.CurrentTemperatureSensorDongleRecord);

                // The settings' default factor is on the dialog's scale (20 to 40 mV per 1000 W/m2).
                double factor = PVA.Properties.Settings.Default.IrradianceSensorCalibrationFactor;
                Assert.InRange(irradiance.GetIrradianceApplyCal(factor), 400, 1000);

                var snapshot = Sweep(measurement);
                // Without a temperature sensor the sweep still succeeds, and Tpv is null instead
                // of a default.
                Assert.True(snapshot.IrradianceSensorPresent);
                Assert.False(snapshot.TemperatureSensorPresent);
                Assert.Null(snapshot.Tpv);
            });
        }

        [Fact]
        public void StatusBitsVersionsAndBatteryComeFromTheUnit()
        {
            WithReadyUnit("flags=0x00A0 battery=2.95 unit_version=2.3.0 dongle_version=2.3.4", (devices, measurement) =>
            {
                var mh = measurement.MhMeasurement;
                Assert.Equal(new Version(2, 3, 4), mh.Dongle.Version);
                Assert.Equal(new Version(2, 3, 0), mh.MhVersion);
                // The flags setting must give exactly these three bits. HasFlag is also true for
                // MhInterfaceUnpluggedStatus, so its bits lie within this combination.
                Assert.Equal(MhMeasurement.MhStatus.MeasurementHardwareConnected | MhMeasurement.MhStatus.Hot |
                             MhMeasurement.MhStatus.BatteryLowDetected, mh.CurrentMhStatus);
                Assert.True(mh.CurrentMhStatus.HasFlag(MhMeasurement.MhStatus.MhInterfaceUnpluggedStatus));
                Assert.Equal(2.95, mh.LastBatteryVoltageReading);
                // Dongle 2.3.4 and unit 2.3.0 pass each check alone and as a pair.
                Assert.True(VersionChecker.IsCompatibleDongleVersion(mh.Dongle.Version) &&
                            VersionChecker.IsCompatibleMhVersion(mh.MhVersion) &&
                            VersionChecker.IsCompatibleVersions(mh.Dongle.Version, mh.MhVersion));

                // Unit 2.2.7 passes alone but not beside dongle 2.3.4. Versions 3.0.1 and 1.9 are
                // rejected on their own.
                devices.Set("unit_version=2.2.7 flags=0");
                DeviceStandIn.WaitFor(() => Equals(mh.MhVersion, new Version(2, 2, 7)));
                DeviceStandIn.WaitFor(() => mh.CurrentMhStatus == MhMeasurement.MhStatus.MeasurementHardwareConnected);
                Assert.True(VersionChecker.IsCompatibleMhVersion(mh.MhVersion));
                Assert.False(VersionChecker.IsCompatibleVersions(mh.Dongle.Version, mh.MhVersion));
                Assert.False(VersionChecker.IsCompatibleDongleVersion(new Version(3, 0, 1)));
                Assert.False(VersionChecker.IsCompatibleMhVersion(new Version(1, 9)));
            });
        }

        [Fact]
        public void UnitAbsentGivesNoUnitStatusAndFailedSweep()
        {
            WithReadyUnit("", (devices, measurement) =>
            {
                var mh = measurement.MhMeasurement;
                Assert.NotNull(Sweep(measurement));
                // unit=0 removes the unit but keeps the dongle: the status drops to None, version
                // and factors are cleared, and a sweep then gives null with no points.
                devices.Set("unit=0");
                DeviceStandIn.WaitFor(() => mh.CurrentMhStatus == MhMeasurement.MhStatus.None);
                Assert.True(mh.Dongle.IsPresent);
                Assert.Null(mh.MhVersion);
                Assert.Null(mh.CurrentConversionFactorsRecord);
                Assert.Null(Sweep(measurement));
                Assert.Null(measurement.CurrentMeasurementSnapshot);
                Assert.Null(mh.Points);
            });
        }

        [Fact]
        public void UnpluggedDongleIsNoLongerPresent()
        {
            WithReadyUnit("", (devices, measurement) =>
            {
                // Disposing the devices while the measurement runs removes the dongle, which must
                // then read as absent with status None.
                devices.Dispose();
                DeviceStandIn.WaitFor(() => !measurement.MhMeasurement.Dongle.IsPresent &&
                                            measurement.MhMeasurement.CurrentMhStatus == MhMeasurement.MhStatus.None);
            });
        }

        [Fact]
        public void EachDongleIsFoundOnItsOwnPortOnly()
        {
            using (var devices = new DeviceStandIn())
            {
                // Each ProbePort is true only on the port of its own dongle kind, and false for a
                // port that does not exist.
                Assert.True(MhMeasurement.ProbePort(devices.MhPort));
                Assert.False(MhMeasurement.ProbePort(devices.SensorPort));
                Assert.True(SensorMeasurement.ProbePort(devices.SensorPort));
                Assert.False(MhMeasurement.ProbePort(devices.MhPort + "-missing"));

                var measurement = new Measurement();
                // The unit side gets a missing port and the sensor side gets the unit's port, so
                // neither dongle is recognised.
                measurement.Start(devices.MhPort + "-missing", devices.MhPort);
                try
                {
                    Assert.Null(Sweep(measurement));
                    // Pauses so that detection has run before absence is checked.
                    Thread.Sleep(1500);
                    Assert.False(measurement.MhMeasurement.Dongle.IsPresent);
                    Assert.Null(measurement.MhMeasurement.Dongle.Version);
                    Assert.False(measurement.SensorMeasurement.Dongle.IsPresent);
                }
                finally
                {
                    measurement.Stop();
                }
            }
        }

        [Fact]
        public void SentConversionFactorsConvertTheNextSweep()
        {
            WithReadyUnit("", (devices, measurement) =>
            {
                var mh = measurement.MhMeasurement;
                var traffic = new List<string>();
                // PortEvent may be raised on another thread, so every add and every read of the
                // list takes the lock.
                mh.Dongle.PortEvent += (sender, data, operation) => { lock (traffic) traffic.Add(operation + " " + data); };
                // The clone leaves the current record as it is. Only HighVoltageAlpha is doubled
                // in the values sent, from 0.25 to 0.5.
                var f = mh.CurrentConversionFactorsRecord.Clone();
                Assert.Equal(0.25f, f.HighVoltageAlpha);
                mh.SendConversionFactors(f.LowVoltageAlpha, f.LowVoltageBeta, 2 * f.HighVoltageAlpha, f.HighVoltageBeta,
                                         f.LowCurrentAlpha, f.LowCurrentBeta, f.HighCurrentAlpha, f.HighCurrentBeta,
                                         f.LocalTemperatureAlpha, f.LocalTemperatureBeta, f.RemoteTemperatureAlpha, f.RemoteTemperatureBeta);
                // The sweep waits until the unit reports the new factor back.
                DeviceStandIn.WaitFor(() => mh.CurrentConversionFactorsRecord.HighVoltageAlpha == 0.5f);

                // The unit's hardware is unchanged, so its counts now read as twice the voltage.
                var snapshot = Sweep(measurement);
                // In the high-voltage range the doubled alpha applies, so Voc reads twice the
                // curve's value, while Isc keeps its value because the current factors are
                // unchanged.
                Assert.True(mh.CurrentMeasurementRecord.IsHiVoltageRange);
                AssertNear(2 * devices.Curve["voc"], snapshot.Voc, 0.005);
                AssertNear(devices.Curve["isc"], snapshot.Isc, 0.005);
                lock (traffic)
                {
                    // The logged write carries 0.5 in the third factor position, the doubled
                    // high-voltage alpha, and a DATA read follows it.
                    Assert.Contains(traffic, x => x.StartsWith("Write CF 0.01 0 0.5 "));
                    Assert.Contains(traffic, x => x.StartsWith("Read DATA 1 1 "));
                }
            });
        }
    }
}
