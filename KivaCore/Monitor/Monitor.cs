using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Threading;
using KivaCore.Equipment.Sensors;
using KivaCore.Utils;

namespace KivaCore.Monitor
{
    /// <summary>
    /// Logs the wireless sensors' readings to a CSV file, one row every SampleRate seconds: the
    /// time, the irradiance sensor's output in mV and the module temperature in degrees C. A
    /// reading older than SensorMeasurement.MaxReadingAge leaves its cell empty. Load reads such a
    /// file back into Samples.
    /// </summary>
    public class Monitor : INotifyPropertyChanged
    {
        public const string Header = "Time,Irradiance (mV),Temperature (C)";
        private const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

        private readonly SensorMeasurement _sensorMeasurement;
        private Thread _thread;
        private ManualResetEvent _stop;
        private IList<MonitorSample> _samples = new MonitorSample[0];

        /// <summary>
        /// Takes its readings from the sensor dongle of the program's measurement.
        /// </summary>
        public Monitor(SensorMeasurement sensorMeasurement)
        {
            _sensorMeasurement = sensorMeasurement;
            SampleRate = 10;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsStarted
        {
            get { return _thread != null; }
        }

        /// <summary>
        /// The file of the running log, or of the last one.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Seconds between two samples; a change applies at the next start.
        /// </summary>
        public int SampleRate { get; set; }

        /// <summary>
        /// The samples of the last file loaded.
        /// </summary>
        public IList<MonitorSample> Samples
        {
            get { return _samples; }
        }

        /// <summary>
        /// Creates the file (replacing one already there) and takes the first sample at once.
        /// </summary>
        public void Start(string filePath)
        {
            Stop();
            var writer = new StreamWriter(filePath, false);
            writer.WriteLine(Header);
            writer.Flush();
            FilePath = filePath;
            _stop = new ManualResetEvent(false);
            var stop = _stop;
            int periodMs = SampleRate * 1000;
            _thread = new Thread(() =>
            {
                using (writer)
                {
                    do
                    {
                        writer.WriteLine(TakeSample().ToCsv());
                        writer.Flush();
                    }
                    while (!stop.WaitOne(periodMs));
                }
            }) { IsBackground = true, Name = "Monitor" };
            _thread.Start();
            OnPropertyChanged("FilePath");
            OnPropertyChanged("IsStarted");
        }

        /// <summary>
        /// Ends the log and closes its file; nothing happens when it is not running.
        /// </summary>
        public void Stop()
        {
            if (_thread == null) return;
            _stop.Set();
            _thread.Join();
            _stop.Close();
            _thread = null;
            OnPropertyChanged("IsStarted");
        }

        /// <summary>
        /// Reads a log into Samples; throws when the file is not one.
        /// </summary>
        public void Load(string fileName)
        {
            IList<string[]> rows = CsvUtils.ReadCsvToList(fileName);
            if (rows.Count == 0 || string.Join(",", rows[0]) != Header)
                throw new FormatException(fileName + " is not a monitor log");
            var samples = new List<MonitorSample>();
            for (int i = 1; i < rows.Count; i++)
                samples.Add(MonitorSample.FromCsv(rows[i]));
            _samples = samples;
            OnPropertyChanged("Samples");
        }

        private MonitorSample TakeSample()
        {
            var irradiance = SensorMeasurement.Fresh<IrradianceSensorDongleRecord>(_sensorMeasurement.CurrentIrradianceSensorDongleRecord);
            var temperature = SensorMeasurement.Fresh<TemperatureSensorDongleRecord>(_sensorMeasurement.CurrentTemperatureSensorDongleRecord);
            return new MonitorSample(DateTime.Now,
                                     irradiance == null ? (double?) null : irradiance.Millivolts,
                                     temperature == null ? (double?) null : temperature.ProcessTemperature);
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// One row of the log.
        /// </summary>
        public class MonitorSample
        {
            public MonitorSample(DateTime time, double? irradiance, double? temperature)
            {
                Time = time;
                Irradiance = irradiance;
                Temperature = temperature;
            }

            public DateTime Time { get; private set; }

            /// <summary>
            /// The irradiance sensor's output in mV, uncalibrated; null when there was no reading.
            /// </summary>
            public double? Irradiance { get; private set; }

            /// <summary>
            /// Module temperature in degrees C; null when there was no reading.
            /// </summary>
            public double? Temperature { get; private set; }

            internal string ToCsv()
            {
                return Time.ToString(TimeFormat, CultureInfo.InvariantCulture) + "," + Irradiance.ToInvariantString() + "," + Temperature.ToInvariantString();
            }

            internal static MonitorSample FromCsv(string[] cells)
            {
                if (cells.Length != 3)
                    throw new FormatException("A monitor log row has three cells: " + string.Join(",", cells));
                return new MonitorSample(DateTime.ParseExact(cells[0], TimeFormat, CultureInfo.InvariantCulture),
                                         Parse(cells[1]), Parse(cells[2]));
            }

            private static double? Parse(string cell)
            {
                return cell.Length == 0 ? (double?) null : double.Parse(cell, NumberStyles.Float, CultureInfo.InvariantCulture);
            }
        }
    }
}
