using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using KivaCore.Equipment.Ports;
using KivaCore.Loggers;

namespace KivaCore.Equipment.Mh
{
    /// <summary>
    /// The IV measurement unit, reached through its USB wireless dongle. While started it polls
    /// the unit's status, reads the unit's conversion factors when they are missing, and runs
    /// sweeps: Measure sends "SWEEP", the unit answers with a DATA line of raw counts that the
    /// factors turn into Points. LoadMeasure replays a stored sweep the same way.
    /// </summary>
    public class MhMeasurement : INotifyPropertyChanged
    {
        /// <summary>
        /// The unit's status word. The dongle sets MeasurementHardwareConnected while it hears
        /// the unit; the other bits come from the unit. Callers name three bits twice.
        /// </summary>
        [Flags]
        public enum MhStatus
        {
            None = 0,
            MeasurementHardwareConnected = 0x0001,
            MhInterfaceUnpluggedStatus = MeasurementHardwareConnected,
            MeasurementInProgress = 0x0002,
            MeasurementInProgressStatus = MeasurementInProgress,
            Paused = 0x0004,
            MeasurementPausedStatus = Paused,
            CalibrationInProgressStatus = 0x0008,
            DaylightPresent = 0x0010,
            Hot = 0x0020,
            OverloadConditionDetected = 0x0040,
            BatteryLowDetected = 0x0080,
            CurrentExceeded = 0x0100,
            VoltageExceeded = 0x0200,
            HardwareError = 0x0400,
            IvCurveMeasurementErrorStatus = 0x0800,
            /// <summary>The unit still holds a curve it has not sent.</summary>
            KivaIvCurve = 0x1000,
            /// <summary>The unit is starting up.</summary>
            Su = 0x2000
        }

        /// <summary>
        /// One sample of a sweep, in amps and volts.
        /// </summary>
        public struct MeasurementPoint
        {
            public double I { get; set; }
            public double V { get; set; }
        }

        public const string DongleKind = "MH";
        public const int StatusPollIntervalMs = 500;
        public const int SweepTimeoutMs = 10000;

        private readonly object _measurementDataLock = new object();
        private Timer _pollTimer;
        private bool _sweepPending;
        private DateTime _sweepStart;
        private MhStatus _currentMhStatus;
        private ConversionFactorsMhDongleRecord _unitConversionFactorsRecord;
        private ConversionFactorsMhDongleRecord _loadedConversionFactorsRecord;
        private MeasurementPoint[] _points;

        public MhMeasurement()
        {
            Dongle = new Dongle(DongleKind);
            Dongle.LineReceived += OnLineReceived;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised when a sweep has ended, off the caller's thread (on it for LoadMeasure, with
        /// IsLoaded set): Points hold the new curve, or null when the sweep failed.
        /// </summary>
        public event EventHandler MeasurementFinished;

        public Dongle Dongle { get; private set; }

        /// <summary>
        /// Held while points and records change, so a reader gets those of one sweep.
        /// </summary>
        public object MeasurementDataLock
        {
            get { return _measurementDataLock; }
        }

        public MhStatus CurrentMhStatus
        {
            get { return _currentMhStatus; }
            private set
            {
                if (_currentMhStatus == value) return;
                _currentMhStatus = value;
                OnPropertyChanged("CurrentMhStatus");
            }
        }

        /// <summary>
        /// The unit's firmware version; null while no unit answers.
        /// </summary>
        public Version MhVersion { get; private set; }

        public double? LastBatteryVoltageReading { get; private set; }

        public DateTime? LastBatteryVoltageReadingTime { get; private set; }

        /// <summary>
        /// The factors that go with CurrentMeasurementRecord: a loaded trace's until the next sweep
        /// or clear, else the connected unit's; the unit's are null until they arrive, and again
        /// when the unit goes. Sweeps of the unit always use the unit's own.
        /// </summary>
        public ConversionFactorsMhDongleRecord CurrentConversionFactorsRecord
        {
            get { return _loadedConversionFactorsRecord ?? _unitConversionFactorsRecord; }
        }

        private ConversionFactorsMhDongleRecord UnitConversionFactorsRecord
        {
            get { return _unitConversionFactorsRecord; }
            set
            {
                lock (_measurementDataLock)
                    _unitConversionFactorsRecord = value;
                OnPropertyChanged("CurrentConversionFactorsRecord");
            }
        }

        public MeasurementMhDongleRecord CurrentMeasurementRecord { get; private set; }

        /// <summary>
        /// True when the last sweep was a replayed one (LoadMeasure), not the unit's.
        /// </summary>
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// The last sweep's curve in the order measured; null when there is none.
        /// </summary>
        public MeasurementPoint[] Points
        {
            get { return _points; }
        }

        public void Start(string portName)
        {
            Stop();
            Dongle.Start(portName);
            _pollTimer = new Timer(Poll, null, 0, StatusPollIntervalMs);
        }

        public void Stop()
        {
            if (_pollTimer != null)
                _pollTimer.Dispose();
            _pollTimer = null;
            Dongle.Stop();
            UpdateStatus(MhStatus.None, null);
        }

        /// <summary>
        /// True when a measurement unit dongle answers on the port.
        /// </summary>
        public static bool ProbePort(string portName)
        {
            return Dongle.Probe(portName, DongleKind);
        }

        /// <summary>
        /// Starts a sweep; MeasurementFinished tells its end. Without a unit and its factors the
        /// sweep fails at once; while one runs, nothing more is started.
        /// </summary>
        public void Measure()
        {
            bool failed;
            lock (_measurementDataLock)
            {
                if (_sweepPending) return;
                _sweepPending = (CurrentMhStatus & MhStatus.MeasurementHardwareConnected) != 0 &&
                                UnitConversionFactorsRecord != null && Dongle.Send("SWEEP");
                _sweepStart = DateTime.UtcNow;
                failed = !_sweepPending;
            }
            DebugLogger.Write(failed ? "Sweep not started: no measurement unit" : "Sweep started");
            if (failed)
                ThreadPool.QueueUserWorkItem(state => CompleteSweep(null, null, false));
        }

        /// <summary>
        /// Replays a stored sweep (see EmulationMh) as if the unit had sent it; MeasurementFinished
        /// is raised before this returns. Its factors stay the current ones until the next sweep.
        /// </summary>
        public void LoadMeasure(ConversionFactorsMhDongleRecord conversionFactors, MeasurementMhDongleRecord measurementRecord)
        {
            CompleteSweep(conversionFactors, measurementRecord, true);
        }

        public void ClearMeasurement()
        {
            lock (_measurementDataLock)
            {
                CurrentMeasurementRecord = null;
                _points = null;
                _loadedConversionFactorsRecord = null;
            }
            OnPropertyChanged("CurrentConversionFactorsRecord");
            OnPropertyChanged("Points");
        }

        /// <summary>
        /// Stores new factors in the unit; the unit's answer replaces its factors.
        /// </summary>
        public void SendConversionFactors(float lva, float lvb, float hva, float hvb, float lca, float lcb,
                                          float hca, float hcb, float taa, float tab, float tpa, float tpb)
        {
            var factors = new[] { lva, lvb, hva, hvb, lca, lcb, hca, hcb, taa, tab, tpa, tpb };
            Dongle.Send("CF " + string.Join(" ", factors.Select(x => x.ToString("R", CultureInfo.InvariantCulture))));
        }

        private void Poll(object state)
        {
            bool connected = (CurrentMhStatus & MhStatus.MeasurementHardwareConnected) != 0;
            if (!Dongle.IsPresent)
                UpdateStatus(MhStatus.None, null);
            else if (Dongle.Send("STATUS?") && connected && UnitConversionFactorsRecord == null)
                Dongle.Send("CF?");
            if (_sweepPending && (!Dongle.IsPresent || !connected ||
                                  (DateTime.UtcNow - _sweepStart).TotalMilliseconds > SweepTimeoutMs) && EndPendingSweep())
                CompleteSweep(null, null, false);
        }

        /// <summary>
        /// The dongle's answers: "STATUS &lt;hex word&gt; &lt;unit version|-&gt; &lt;battery V|-&gt;",
        /// "CF &lt;mac&gt; &lt;12 factors&gt;", "DATA ..." (see MeasurementMhDongleRecord) and
        /// "ERR &lt;command&gt; &lt;reason&gt;".
        /// </summary>
        private void OnLineReceived(string line)
        {
            string[] fields = line.Split(' ');
            switch (fields[0])
            {
                case "STATUS":
                    int word;
                    double battery;
                    Version version;
                    if (fields.Length != 4 || !int.TryParse(fields[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out word))
                        break;
                    if (double.TryParse(fields[3], NumberStyles.Float, CultureInfo.InvariantCulture, out battery))
                    {
                        LastBatteryVoltageReading = battery;
                        LastBatteryVoltageReadingTime = DateTime.Now;
                    }
                    UpdateStatus((MhStatus) word, Version.TryParse(fields[2], out version) ? version : null);
                    break;
                case "CF":
                    var factors = ConversionFactorsMhDongleRecord.Parse(fields);
                    if (factors != null)
                        UnitConversionFactorsRecord = factors;
                    break;
                case "DATA":
                    var record = MeasurementMhDongleRecord.Parse(fields);
                    if (record != null && EndPendingSweep())
                        CompleteSweep(UnitConversionFactorsRecord, record, false);
                    break;
                case "ERR":
                    DebugLogger.Write("Measurement unit: " + line);
                    if (fields.Length > 1 && fields[1] == "SWEEP" && EndPendingSweep())
                        CompleteSweep(null, null, false);
                    break;
            }
        }

        private void UpdateStatus(MhStatus status, Version mhVersion)
        {
            MhVersion = mhVersion;
            CurrentMhStatus = status;
            if ((status & MhStatus.MeasurementHardwareConnected) == 0 && UnitConversionFactorsRecord != null)
                UnitConversionFactorsRecord = null;
        }

        private bool EndPendingSweep()
        {
            lock (_measurementDataLock)
            {
                bool pending = _sweepPending;
                _sweepPending = false;
                return pending;
            }
        }

        /// <summary>
        /// Ends a sweep with the record turned into points by the factors of its
        /// ranges, or as failed when either is missing; then raises MeasurementFinished. The
        /// factors of a loaded sweep become the current ones; any other sweep drops them.
        /// </summary>
        private void CompleteSweep(ConversionFactorsMhDongleRecord factors, MeasurementMhDongleRecord record, bool loaded)
        {
            lock (_measurementDataLock)
            {
                _loadedConversionFactorsRecord = loaded ? factors : null;
                IsLoaded = loaded;
                CurrentMeasurementRecord = factors == null ? null : record;
                _points = factors == null || record == null ? null : ToPoints(factors, record);
            }
            DebugLogger.Write(_points == null ? "Sweep failed" : "Sweep done: " + _points.Length + " points");
            OnPropertyChanged("CurrentConversionFactorsRecord");
            OnPropertyChanged("Points");
            var handler = MeasurementFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private static MeasurementPoint[] ToPoints(ConversionFactorsMhDongleRecord f, MeasurementMhDongleRecord record)
        {
            double iAlpha = record.IsHiCurrentRange ? f.HighCurrentAlpha : f.LowCurrentAlpha;
            double iBeta = record.IsHiCurrentRange ? f.HighCurrentBeta : f.LowCurrentBeta;
            double vAlpha = record.IsHiVoltageRange ? f.HighVoltageAlpha : f.LowVoltageAlpha;
            double vBeta = record.IsHiVoltageRange ? f.HighVoltageBeta : f.LowVoltageBeta;
            return record.I.Zip(record.V, (i, v) => new MeasurementPoint { I = iAlpha * i + iBeta, V = vAlpha * v + vBeta })
                .ToArray();
        }

        private void OnPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
