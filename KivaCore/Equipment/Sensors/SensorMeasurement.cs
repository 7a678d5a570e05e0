using System;
using System.ComponentModel;
using System.Globalization;
using KivaCore.Equipment.Ports;

namespace KivaCore.Equipment.Sensors
{
    /// <summary>
    /// The wireless sensor dongle. It passes on each sensor's readings as they come:
    /// "IRR &lt;mV&gt; &lt;signal 0-100&gt;" and "TEMP &lt;degrees C&gt; &lt;signal 0-100&gt;".
    /// PropertyChanged is raised on the dongle's thread.
    /// </summary>
    public class SensorMeasurement : INotifyPropertyChanged
    {
        public const string DongleKind = "SENSOR";

        /// <summary>
        /// A reading older than this no longer counts as the sensor's present value.
        /// </summary>
        public static readonly TimeSpan MaxReadingAge = TimeSpan.FromSeconds(5);

        public SensorMeasurement()
        {
            Dongle = new Dongle(DongleKind);
            Dongle.LineReceived += OnLineReceived;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Dongle Dongle { get; private set; }

        /// <summary>
        /// The last irradiance reading (an IrradianceSensorDongleRecord), or null.
        /// </summary>
        public SensorDongleRecord CurrentIrradianceSensorDongleRecord { get; private set; }

        /// <summary>
        /// The last temperature reading (a TemperatureSensorDongleRecord), or null.
        /// </summary>
        public SensorDongleRecord CurrentTemperatureSensorDongleRecord { get; private set; }

        public void Start(string portName)
        {
            Dongle.Start(portName);
        }

        public void Stop()
        {
            Dongle.Stop();
            CurrentIrradianceSensorDongleRecord = null;
            OnPropertyChanged("CurrentIrradianceSensorDongleRecord");
            CurrentTemperatureSensorDongleRecord = null;
            OnPropertyChanged("CurrentTemperatureSensorDongleRecord");
        }

        /// <summary>
        /// True when a sensor dongle answers on the port.
        /// </summary>
        public static bool ProbePort(string portName)
        {
            return Dongle.Probe(portName, DongleKind);
        }

        /// <summary>
        /// The record when it is recent enough to count, else null.
        /// </summary>
        internal static T Fresh<T>(SensorDongleRecord record) where T : SensorDongleRecord
        {
            return record != null && DateTime.Now - record.Time <= MaxReadingAge ? record as T : null;
        }

        private void OnLineReceived(string line)
        {
            string[] fields = line.Split(' ');
            double value;
            int signal;
            if (fields.Length != 3 ||
                !double.TryParse(fields[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
                !int.TryParse(fields[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out signal))
                return;
            if (fields[0] == "IRR")
            {
                CurrentIrradianceSensorDongleRecord = new IrradianceSensorDongleRecord(value, signal, DateTime.Now);
                OnPropertyChanged("CurrentIrradianceSensorDongleRecord");
            }
            else if (fields[0] == "TEMP")
            {
                CurrentTemperatureSensorDongleRecord = new TemperatureSensorDongleRecord(value, signal, DateTime.Now);
                OnPropertyChanged("CurrentTemperatureSensorDongleRecord");
            }
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
