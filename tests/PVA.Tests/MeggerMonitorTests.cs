/*
 * Runs the Megger download and the sensor monitor against DeviceStandIn, whose settings string
 * sets what the devices answer. Download runs one download to its end, records each state the
 * object reports through PropertyChanged, and returns those states with the downloaded data. The
 * monitor test first waits until the sensor measurement holds both dongle records. It then lets
 * the monitor log to a temporary CSV and reads that file back through Load.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KivaCore.Equipment.Megger;
using KivaCore.Equipment.Sensors;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// The Megger download and the sensor monitor through the device stand-in.
    /// </summary>
    public class MeggerMonitorTests
    {
        /// <summary>
        /// cancel is passed the download itself, so a caller can cancel on the state reached so
        /// far. The data is fetched after Download returns and before the devices are disposed.
        /// </summary>
        private static List<MeggerDownload.State> Download(string settings, Func<MeggerDownload, bool> cancel, out MeggerData data)
        {
            using (var devices = new DeviceStandIn(settings))
            {
                var download = new MeggerDownload();
                var states = new List<MeggerDownload.State>();
                download.PropertyChanged += (sender, e) => states.Add(download.CurrentState);
                download.Download(devices.MeggerPort, () => cancel(download));
                data = download.GetDownloadedData();
                return states;
            }
        }

        [Fact]
        public void DownloadRunsThroughTheStatesToDoneWithTheTestersRecords()
        {
            MeggerData data;
            // The tests run 900 s apart from 08:30, so the two records are stamped 08:30 and
            // 08:45, numbered 1 and 2, and each lasts 30 s.
            var states = Download("leakage=0.25 megger_tests=500,1000 first_test=2023-07-01T08:30:00 test_interval=900 test_s=30",
                                  download => false, out data);

            Assert.Equal(new[]
                         {
                             MeggerDownload.State.OpeningPort, MeggerDownload.State.Connecting, MeggerDownload.State.DownLoading,
                             MeggerDownload.State.Finishing, MeggerDownload.State.Done
                         }, states.ToArray());
            Assert.Equal(new[] { 1, 2 }, data.Records.Select(r => r.Number));
            Assert.Equal(new[] { new DateTime(2023, 7, 1, 8, 30, 0), new DateTime(2023, 7, 1, 8, 45, 0) }, data.Records.Select(r => r.Time));
            Assert.Equal(new[] { 500.0, 1000.0 }, data.Records.Select(r => r.TestVoltage));
            // 0.25 uA through the insulation: 2000 and 4000 megohms.
            Assert.Equal(new[] { 2000.0, 4000.0 }, data.Records.Select(r => r.Resistance));
            Assert.All(data.Records, r => Assert.Equal(30, r.Duration));
        }

        [Fact]
        public void CancellingOrFailingEndsInItsStateWithoutData()
        {
            MeggerData data;
            // Cancelling once the state is DownLoading must end the sequence in Cancelled rather
            // than Done, with no data returned.
            var states = Download("", download => download.CurrentState == MeggerDownload.State.DownLoading, out data);
            Assert.Equal(MeggerDownload.State.Cancelled, states.Last());
            Assert.Null(data);

            // A port where no tester answers.
            states = Download("megger=0", download => false, out data);
            Assert.Equal(MeggerDownload.State.CouldNotConnect, states.Last());
            Assert.Null(data);

            // A port that is not there.
            var missing = new MeggerDownload();
            // A fresh GUID under the temp folder names a path that cannot exist, so opening fails
            // before any connecting. CurrentState is read directly because no handler is attached.
            missing.Download(Path.Combine(Path.GetTempPath(), "no-such-port-" + Guid.NewGuid().ToString("N")), () => false);
            Assert.Equal(MeggerDownload.State.CouldNotOpenPort, missing.CurrentState);
        }

        /// <summary>
        /// Counts newline-terminated lines. FileShare.ReadWrite lets it read the log while the
        /// monitor still has it open for writing.
        /// </summary>
        private static int RowCount(string file)
        {
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                return reader.ReadToEnd().Split('\n').Length - 1;
        }

        [Fact]
        public void MonitorLogsTheSensorReadingsToACsvThatLoadReadsBack()
        {
            string log = Path.GetTempFileName();
            try
            {
                using (var devices = new DeviceStandIn("g=900 t=35 sensitivity=30"))
                {
                    var sensors = new SensorMeasurement();
                    sensors.Start(devices.SensorPort);
                    // Waiting for both records first means the logged rows carry readings; without
                    // them the cells stay empty, as the second part shows.
                    DeviceStandIn.WaitFor(() => sensors.CurrentIrradianceSensorDongleRecord != null &&
                                                sensors.CurrentTemperatureSensorDongleRecord != null);
                    var monitor = new KivaCore.Monitor.Monitor(sensors) { SampleRate = 1 };
                    monitor.Start(log);
                    Assert.True(monitor.IsStarted);
                    DeviceStandIn.WaitFor(() => RowCount(log) >= 3);
                    monitor.Stop();
                    sensors.Stop();
                    Assert.False(monitor.IsStarted);

                    monitor.Load(log);
                    // A range rather than an exact count leaves room for a row written between the
                    // wait and Stop.
                    Assert.InRange(monitor.Samples.Count, 2, 3);
                    Assert.All(monitor.Samples, s => Assert.Equal(27.0, s.Irradiance));
                    Assert.All(monitor.Samples, s => Assert.Equal(35.0, s.Temperature));
                    // With SampleRate 1, consecutive rows lie one to two seconds apart.
                    Assert.InRange((monitor.Samples[1].Time - monitor.Samples[0].Time).TotalSeconds, 1, 2);
                }

                // Without readings the cells stay empty and load as missing.
                var silent = new KivaCore.Monitor.Monitor(new SensorMeasurement());
                // Start followed at once by Stop still leaves one row, which Load reads back.
                silent.Start(log);
                silent.Stop();
                silent.Load(log);
                Assert.Null(silent.Samples.Single().Irradiance);
                Assert.Null(silent.Samples.Single().Temperature);

                // A header of Time,Voltage does not match the monitor's columns, so Load rejects
                // the file with FormatException.
                File.WriteAllText(log, "Time,Voltage\n2024-01-01 10:00:00,3\n");
                Assert.Throws<FormatException>(() => silent.Load(log));
            }
            finally
            {
                // Runs even when an assertion fails, so the temporary log never stays behind.
                File.Delete(log);
            }
        }
    }
}
