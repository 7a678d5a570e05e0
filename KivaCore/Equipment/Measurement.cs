using System;
using System.ComponentModel;
using System.Linq;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Sensors;
using KivaCore.Physics;

namespace KivaCore.Equipment
{
    /// <summary>
    /// The live measurement: the IV unit's sweeps together with the wireless sensors' readings.
    /// Each finished sweep becomes a MeasurementSnapshot with the sensor readings of that moment,
    /// the calibration set for it, and the emulation overrides a replayed trace sets instead of
    /// live values.
    /// </summary>
    public class Measurement : INotifyPropertyChanged
    {
        /// <summary>
        /// One finished sweep with its values, worked out from its points and readings.
        /// </summary>
        public class MeasurementSnapshot
        {
            internal MeasurementSnapshot(MhMeasurement.MeasurementPoint[] points, DateTime measureDateTime,
                                         double? irradianceNoCal, double? irradianceCalFactor, double? tpv, double? temperatureOffset)
            {
                MeasureDateTime = measureDateTime;
                IrradianceNoCal = irradianceNoCal;
                IrradianceCalFactor = irradianceCalFactor;
                if (irradianceNoCal.HasValue && irradianceCalFactor.HasValue)
                    Irradiance = IrradianceSensorDongleRecord.ApplyCal(irradianceNoCal.Value, irradianceCalFactor.Value);
                Tpv = tpv;
                TemperatureOffset = temperatureOffset;

                var p = points.OrderBy(x => x.V).ToArray();
                if (p.Length < 2) return;
                Isc = Interpolate(p[0].V, p[0].I, p[1].V, p[1].I, 0);
                // The open-circuit end is where the current first reaches zero, or beyond the
                // last two points when it never does.
                int k = Array.FindIndex(p, x => x.I <= 0);
                if (k == 0) return;
                if (k < 0) k = p.Length - 1;
                Voc = Interpolate(p[k - 1].I, p[k - 1].V, p[k].I, p[k].V, 0);
                if (p[k - 1].I != p[k].I)
                    WireResistance = (p[k].V - p[k - 1].V) / (p[k - 1].I - p[k].I);
                var mpp = p.OrderByDescending(x => x.V * x.I).First();
                Vmp = mpp.V;
                Imp = mpp.I;
                Pmax = mpp.V * mpp.I;
            }

            public DateTime MeasureDateTime { get; private set; }
            public double? Isc { get; private set; }
            public double? Voc { get; private set; }
            public double? Imp { get; private set; }
            public double? Vmp { get; private set; }
            public double? Pmax { get; private set; }

            /// <summary>
            /// Series resistance of the string and its wires in ohms, from the slope of the curve
            /// at open circuit.
            /// </summary>
            public double? WireResistance { get; private set; }

            /// <summary>
            /// The irradiance sensor's output in mV, uncalibrated.
            /// </summary>
            public double? IrradianceNoCal { get; private set; }

            /// <summary>
            /// mV per 1000 W/m2.
            /// </summary>
            public double? IrradianceCalFactor { get; private set; }

            /// <summary>
            /// Calibrated irradiance in W/m2.
            /// </summary>
            public double? Irradiance { get; private set; }

            /// <summary>
            /// Module temperature in kelvin, without the offset.
            /// </summary>
            public double? Tpv { get; private set; }

            public double? TemperatureOffset { get; private set; }

            public bool IrradianceSensorPresent
            {
                get { return IrradianceNoCal.HasValue; }
            }

            public bool TemperatureSensorPresent
            {
                get { return Tpv.HasValue; }
            }

            /// <summary>
            /// y at x on the line through two points; y1 when they share x.
            /// </summary>
            private static double Interpolate(double x1, double y1, double x2, double y2, double x)
            {
                return x1 == x2 ? y1 : y1 + (y2 - y1) * (x - x1) / (x2 - x1);
            }
        }

        public delegate void FinishedMeasurementHandler(Measurement sender, MeasurementSnapshot snapshot);

        private double? _irradianceCalFactor;
        private double? _temperatureOffset;
        private DateTime? _dateTimeEmuOverride;
        private double? _irradianceEmuOverride;
        private double? _temperatureEmuOverride;

        public Measurement()
        {
            MhMeasurement = new MhMeasurement();
            SensorMeasurement = new SensorMeasurement();
            MhMeasurement.MeasurementFinished += OnSweepFinished;
            MhMeasurement.PropertyChanged += OnMhPropertyChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised off the UI thread when a sweep of the unit has ended; the snapshot is null when
        /// the sweep failed. A loaded sweep (MhMeasurement.LoadMeasure) only becomes the current
        /// snapshot.
        /// </summary>
        public event FinishedMeasurementHandler OnFinishedMeasurement;

        public MhMeasurement MhMeasurement { get; private set; }

        public SensorMeasurement SensorMeasurement { get; private set; }

        /// <summary>
        /// The last sweep's snapshot; null when there is none or it was cleared. PropertyChanged
        /// tells only a new snapshot, not its clearing.
        /// </summary>
        public MeasurementSnapshot CurrentMeasurementSnapshot { get; private set; }

        public void Start(string mhPortName, string sensorPortName)
        {
            MhMeasurement.Start(mhPortName);
            SensorMeasurement.Start(sensorPortName);
        }

        public void Stop()
        {
            MhMeasurement.Stop();
            SensorMeasurement.Stop();
        }

        /// <summary>
        /// The irradiance sensor's sensitivity in mV per 1000 W/m2, for the next snapshots.
        /// </summary>
        public void SetIrradianceCalFactor(double? calibrationFactor)
        {
            _irradianceCalFactor = calibrationFactor;
        }

        /// <summary>
        /// Cell temperature over module temperature in kelvin, for the next snapshots.
        /// </summary>
        public void SetTemperatureOffset(double? temperatureOffset)
        {
            _temperatureOffset = temperatureOffset;
        }

        /// <summary>
        /// The current snapshot taken again with another calibration, as if its sweep had had it;
        /// nothing without a snapshot.
        /// </summary>
        public void RecalibrateSnapshot(double? irradianceCalFactor, double? temperatureOffset)
        {
            lock (MhMeasurement.MeasurementDataLock)
            {
                MeasurementSnapshot s = CurrentMeasurementSnapshot;
                if (s == null) return;
                CurrentMeasurementSnapshot = new MeasurementSnapshot(MhMeasurement.Points, s.MeasureDateTime, s.IrradianceNoCal,
                                                                     irradianceCalFactor, s.Tpv, temperatureOffset);
            }
            OnPropertyChanged("CurrentMeasurementSnapshot");
        }

        public void SetDateTimeEmuOverride(DateTime? dateTime)
        {
            _dateTimeEmuOverride = dateTime;
        }

        /// <summary>
        /// Uncalibrated irradiance sensor output (mV) used instead of the live reading.
        /// </summary>
        public void SetIrradianceEmuOverride(double? irradianceNoCal)
        {
            _irradianceEmuOverride = irradianceNoCal;
        }

        /// <summary>
        /// Module temperature (K) used instead of the live reading.
        /// </summary>
        public void SetTemperatureEmuOverride(double? temperature)
        {
            _temperatureEmuOverride = temperature;
        }

        private void OnSweepFinished(object sender, EventArgs e)
        {
            MeasurementSnapshot snapshot = null;
            bool loaded;
            lock (MhMeasurement.MeasurementDataLock)
            {
                loaded = MhMeasurement.IsLoaded;
                if (MhMeasurement.Points != null)
                {
                    var irradiance = SensorMeasurement.Fresh<IrradianceSensorDongleRecord>(SensorMeasurement.CurrentIrradianceSensorDongleRecord);
                    var temperature = SensorMeasurement.Fresh<TemperatureSensorDongleRecord>(SensorMeasurement.CurrentTemperatureSensorDongleRecord);
                    snapshot = new MeasurementSnapshot(MhMeasurement.Points, _dateTimeEmuOverride ?? DateTime.Now,
                        _irradianceEmuOverride ?? (irradiance == null ? (double?) null : irradiance.Millivolts),
                        _irradianceCalFactor,
                        _temperatureEmuOverride ?? (temperature == null ? (double?) null : temperature.ProcessTemperature + PhysicsConverter.ZeroCelsiusInKelvin),
                        _temperatureOffset);
                }
                CurrentMeasurementSnapshot = snapshot;
            }
            if (snapshot != null)
                OnPropertyChanged("CurrentMeasurementSnapshot");
            var handler = OnFinishedMeasurement;
            if (handler != null && !loaded)
                handler(this, snapshot);
        }

        private void OnMhPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Points" || MhMeasurement.Points != null || CurrentMeasurementSnapshot == null) return;
            CurrentMeasurementSnapshot = null;
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
