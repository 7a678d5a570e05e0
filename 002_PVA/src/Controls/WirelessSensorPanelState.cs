/*
 * Turns one wireless sensor reading (temperature or irradiance) from the shared sensor measurement
 * into display state for binding: value text, units, signal level and an LED brush. The
 * constructor subscribes to the measurement's PropertyChanged. When the property for this sensor
 * kind changes, the current record is read and passed to the dispatcher captured at construction.
 * There it is range-checked, formatted and published through INotifyPropertyChanged. Each non-null
 * record lights the LED and restarts a one-second timer whose tick turns it off, so the LED stays
 * on only while records keep arriving.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Media;
using KivaCore.Equipment.Sensors;
using ManagedLocale;
using KivaCore.Physics;

namespace PVA.Controls {
    /// <summary>
    /// These classes are the tedious result of trying to be clever with a 'GrandChildDataContext' in XAML.
    /// Instead of using Binding on WirelessSensorPanel.DataContext we spin-through to the 'measurement' object
    /// directly in the WirelessSensorPanelState object.
    /// WirelessSensorPanelState is a 2-component class: 1st component provides state, 2nd component drives the UI.
    /// </summary>
    class WirelessSensorPanelState:INotifyPropertyChanged {

        /// <summary>
        /// Shown before any record arrives, for a null record, and for a value outside the min/max
        /// bounds.
        /// </summary>
        const string NoDataText = "- - -";
        public enum SensorKind { Temperature, Irradiance }

        static readonly Brush LedOnBrush = new SolidColorBrush(Color.FromArgb(255, 100, 240, 100));
        static readonly Brush LedOffBrush = new SolidColorBrush(Color.FromArgb(255, 197, 197, 197));

        #region fields for state
        SensorKind _sensor;
        SensorMeasurement _measurement;
        Dispatcher _dispatcher;
        Brush _ledBrush;
        string _sensorData;
        string _sensorUnits;
        int _signalLevel;
        /// <summary>
        /// Inclusive bounds in display units (Celsius for temperature). They are set in the
        /// constructor and checked for each record.
        /// </summary>
        double _maxValue, _minValue;
        #endregion
        #region lookups
        readonly Dictionary<SensorKind, string> _unitText = new Dictionary<SensorKind, string> {
            {SensorKind.Irradiance, Locale.LoadString("PVA:Resources:IDS_WM2")}, 
            {SensorKind.Temperature, Locale.LoadString("PVA:Resources:IDS_C")}
        };
        readonly Dictionary<SensorKind, string> _parameterText = new Dictionary<SensorKind, string> {
            {SensorKind.Irradiance, Locale.LoadString("PVA:Resources:IDS_Irradiance")}, 
            {SensorKind.Temperature, Locale.LoadString("PVA:Resources:IDS_Tbackside")}
        };
        /// <summary>
        /// Compared with PropertyChangedEventArgs.PropertyName, so these strings must match the
        /// measurement properties that GetDongleRecord reads.
        /// </summary>
        readonly Dictionary<SensorKind, string> _measurementPropertyName = new Dictionary<SensorKind, string> {
            {SensorKind.Irradiance, "CurrentIrradianceSensorDongleRecord"}, 
            {SensorKind.Temperature, "CurrentTemperatureSensorDongleRecord"}
        };
        /// <summary>
        /// Numeric format strings: irradiance 812.4 shows as "812", temperature 23.46 as "23.5".
        /// </summary>
        readonly Dictionary<SensorKind, string> _stringFormat = new Dictionary<SensorKind, string> {
            {SensorKind.Irradiance, "F0"}, 
            {SensorKind.Temperature, "F1"}
        };
        readonly string _percentText = Locale.LoadString("PVA:Resources:IDS_Percent");
        /// <summary>
        /// A DispatcherTimer made in a field initializer belongs to the dispatcher of the thread
        /// running the constructor, so the object should be created on the UI thread.
        /// </summary>
        readonly DispatcherTimer _receivingTimeoutTimer = new DispatcherTimer();
        #endregion

        #region cstor
        public WirelessSensorPanelState( SensorKind sensor ) {
            _sensor = sensor;
            SensorData = NoDataText;
            SensorUnits = _unitText[_sensor];
            // Captured so that measurement events raised on other threads can be marshalled back
            // to this thread.
            _dispatcher = Dispatcher.CurrentDispatcher;

            _measurement = App.Current.Controller.Measurement.SensorMeasurement;
            _measurement.PropertyChanged += MeasurementPropertyChangedEventHandler;
            _receivingTimeoutTimer.Tick += OnReceivingTimer;
            _receivingTimeoutTimer.Interval = TimeSpan.FromSeconds( 1);
            LedColor = LedOffBrush;

            // With these bounds, 173 K and 573 K are converted to Celsius, so a temperature
            // reading is compared in Celsius.
            switch( _sensor ) {
                case SensorKind.Temperature:
                    _minValue = PhysicsConverter.KelvinToCelcius( 173);    // -100
                    _maxValue = PhysicsConverter.KelvinToCelcius( 573);     // +300
                    break;
                case SensorKind.Irradiance:
                    _minValue = 0;
                    _maxValue = 1500;
                    break;
            }
        }
        #endregion

        #region public properties
        public string SensorName {
            get { return _sensor.ToString(); }
        }

        public string SensorData {
            get { return _sensorData; }
            private set {
                _sensorData = value; OnPropertyChanged( "SensorData");
            }
        }

        public string SensorUnits {
            get { return _sensorUnits; }
            private set {
                _sensorUnits = value; OnPropertyChanged( "SensorUnits");
            }
        }

        /// <summary>
        /// Unlike the other properties, this setter is public, so outside code can also change the
        /// shown signal level.
        /// </summary>
        public int SignalLevel {
            get { return _signalLevel; }
            set {
                _signalLevel = value; OnPropertyChanged("SignalLevel");
            }
        }

        public Brush LedColor {
            get { return _ledBrush; }
            private set {
                _ledBrush = value; OnPropertyChanged( "LedColor");
            }
        }

        public string ParameterName {
            get { return _parameterText[_sensor]; }
        }
        #endregion

        #region events
        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged( string name) { if( PropertyChanged != null) PropertyChanged( this, new PropertyChangedEventArgs( name)); }
        #endregion

        #region private helpers
        /// <summary>
        /// The record is fetched on the notifying thread and passed as the argument. Invoke is
        /// synchronous, so that thread blocks until the UI update has finished.
        /// </summary>
        void MeasurementPropertyChangedEventHandler( object sender, PropertyChangedEventArgs e) {
            if( e.PropertyName == _measurementPropertyName[_sensor]) {
                _dispatcher.Invoke( DispatcherPriority.Normal,
                    new Action<SensorDongleRecord>( OnSensorDongleRecordChanged),
                    GetDongleRecord());
            }
        }
        /// <summary>
        /// Stopping before starting resets the countdown, so the LED turns off one second after the
        /// most recent record rather than after the first.
        /// </summary>
        void StartReceiving() {
            LedColor = LedOnBrush;
            _receivingTimeoutTimer.Stop();
            _receivingTimeoutTimer.Start();
        }
        void OnReceivingTimer( object s, EventArgs a) {
            _receivingTimeoutTimer.Stop();
            LedColor = LedOffBrush;
        }
        /// <summary>
        /// A null record clears the value and the signal level but leaves the LED as it is; the
        /// pending timer tick turns it off. An out-of-range value still updates the signal level
        /// and lights the LED, because a record was received even though its value is not shown.
        /// </summary>
        void OnSensorDongleRecordChanged( SensorDongleRecord record) {
            if( record == null) {
                SensorData = NoDataText;
                SignalLevel = 0;
                return;
            }
            double val = GetDongleRecordData( record);
            if( val < _minValue || val > _maxValue) {
                SensorData = NoDataText;
            } else {
                // avoid silly "0.00012e-08" precision issue...
                if( System.Math.Abs( val) < 100000)
                    SensorData = val.ToString( _stringFormat[_sensor]);
                else
                    SensorData = val.ToString( "0.##e00");
            }
            SignalLevel = record.SignalLevel;
            StartReceiving();
        }
        /// <summary>
        /// Unhandled enum values fall through the switch to the exception.
        /// </summary>
        SensorDongleRecord GetDongleRecord() {
            switch( _sensor) {
                case SensorKind.Irradiance:
                    return _measurement.CurrentIrradianceSensorDongleRecord;
                case SensorKind.Temperature:
                    return _measurement.CurrentTemperatureSensorDongleRecord;
            }
            // compiler insist
            throw new InvalidEnumArgumentException();
        }

        /// <summary>
        /// The casts assume the record type matches the sensor kind; a mismatch throws
        /// InvalidCastException. The irradiance calibration factor is read from settings on every
        /// record, so a changed setting applies to the next reading.
        /// </summary>
        double GetDongleRecordData( SensorDongleRecord record) {
            switch( _sensor) {
                case SensorKind.Irradiance:
                    var recordIrrad = (IrradianceSensorDongleRecord)record;
                    return recordIrrad.GetIrradianceApplyCal( Properties.Settings.Default.IrradianceSensorCalibrationFactor);
                case SensorKind.Temperature:
                    return ((TemperatureSensorDongleRecord)record).ProcessTemperature;
            }
            // compiler insist
            throw new InvalidEnumArgumentException();
        }

        #endregion

    }

}
