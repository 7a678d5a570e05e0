using System.ComponentModel;
using System.Linq;
using KivaCore.Equipment;
using KivaCore.Equipment.Mh;
using KivaCore.Physics;
using KivaCore.ViewModel;
using PVA.Converters;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// The traces and table tabs and their environment-input panel: the last sweep, the open
    /// project's active measurement, the prediction of the performance model and the values taken
    /// to STC, as the controller has them; and the sensor inputs and calibration the prediction
    /// takes. A change of the controller, of the sweep or of the active measurement is passed on
    /// as a change of every property.
    /// </summary>
    public class MainWindowTracesViewModel : ViewModelBase
    {
        private readonly Controller _controller;
        private PvaMeasuresManager _measureManager;
        private bool _envInputAreaDisplayed;

        public MainWindowTracesViewModel()
            : this(App.Current.Controller)
        {
        }

        internal MainWindowTracesViewModel(Controller controller)
        {
            _controller = controller;
            _controller.PropertyChanged += ControllerPropertyChanged;
            _controller.Measurement.PropertyChanged += ChildPropertyChanged;
            FollowMeasureManager();
        }

        /// <summary>
        /// True while the environment-input panel is open; the panel sets it.
        /// </summary>
        public bool EnvInputAreaDisplayed
        {
            get { return _envInputAreaDisplayed; }
            set
            {
                _envInputAreaDisplayed = value;
                OnPropertyChanged("EnvInputAreaDisplayed");
            }
        }

        /// <summary>
        /// The last sweep (or the replayed one); null without one.
        /// </summary>
        public Measurement.MeasurementSnapshot Snapshot
        {
            get { return _controller.Measurement.CurrentMeasurementSnapshot; }
        }

        public MhMeasurement.MeasurementPoint[] MeasuredPoints
        {
            get { return _controller.Measurement.MhMeasurement.Points; }
        }

        /// <summary>
        /// Null when no project is open or it has no active measurement.
        /// </summary>
        public ActiveMeasurement ActiveMeasurement
        {
            get { return _measureManager == null ? null : _measureManager.ActiveMeasurement; }
        }

        /// <summary>
        /// The prediction for the active measurement's nodes; null without one.
        /// </summary>
        public PerformanceModel Predicted
        {
            get { return _controller.PerformanceModel; }
        }

        /// <summary>
        /// The predicted I-V curve through the points the model gives, from short circuit to open
        /// circuit; empty without a prediction.
        /// </summary>
        public MhMeasurement.MeasurementPoint[] PredictedPoints
        {
            get
            {
                PerformanceModel model = Predicted;
                if (model == null)
                    return new MhMeasurement.MeasurementPoint[0];
                return new[] { new[] { model.Vsc, model.Isc }, new[] { model.Vx, model.Ix }, new[] { model.Vmp, model.Imp },
                               new[] { model.Vxx, model.Ixx }, new[] { model.Voc, model.Ioc } }
                    .Where(x => x[0].HasValue && x[1].HasValue)
                    .Select(x => new MhMeasurement.MeasurementPoint { V = x[0].Value, I = x[1].Value }).ToArray();
            }
        }

        public Controller.StcValues Stc
        {
            get { return _controller.Stc; }
        }

        /// <summary>
        /// The irradiance the prediction takes; without a prediction, the sweep's reading.
        /// </summary>
        public string IrradianceText
        {
            get { return PerformanceModelHelpers.IrradianceToString(Predicted != null ? Predicted.Emeas : Snapshot == null ? null : Snapshot.Irradiance, true, true); }
        }

        /// <summary>
        /// The module (back side) temperature the prediction takes; without one, the sweep's.
        /// </summary>
        public string TbackText
        {
            get { return PerformanceModelHelpers.TemperatureToString(Predicted != null ? Predicted.TmMeas : Snapshot == null ? null : Snapshot.Tpv, true, true); }
        }

        /// <summary>
        /// The cell temperature the prediction is for; without one, the sweep's module temperature
        /// and offset.
        /// </summary>
        public string TcellText
        {
            get { return PerformanceModelHelpers.TemperatureToString(Predicted != null ? Predicted.Teff : Snapshot == null ? null : Snapshot.Tpv + (Snapshot.TemperatureOffset ?? 0), true, true); }
        }

        #region environment inputs (the open project's sensor settings)
        public bool IsManualIrradiance
        {
            get { return _controller.SystemSettings.Sensors.IrradianceSource == PerformanceModel.InputMethod.Manual; }
            set
            {
                _controller.SystemSettings.Sensors.IrradianceSource = value ? PerformanceModel.InputMethod.Manual : PerformanceModel.InputMethod.Measured;
                UpdateCalculations();
            }
        }

        /// <summary>
        /// W/m2.
        /// </summary>
        public double ManualIrradiance
        {
            get { return _controller.SystemSettings.Sensors.Irradiance; }
            set
            {
                _controller.SystemSettings.Sensors.Irradiance = value;
                UpdateCalculations();
            }
        }

        public bool IsManualTemperature
        {
            get { return _controller.SystemSettings.Sensors.TemperatureSource == PerformanceModel.InputMethod.Manual; }
            set
            {
                _controller.SystemSettings.Sensors.TemperatureSource = value ? PerformanceModel.InputMethod.Manual : PerformanceModel.InputMethod.Measured;
                UpdateCalculations();
            }
        }

        /// <summary>
        /// Module temperature in degC (the settings hold kelvin).
        /// </summary>
        public double ManualTemperature
        {
            get { return PhysicsConverter.KelvinToCelcius(_controller.SystemSettings.Sensors.PvTemperature); }
            set
            {
                _controller.SystemSettings.Sensors.PvTemperature = value + PhysicsConverter.ZeroCelsiusInKelvin;
                UpdateCalculations();
            }
        }

        /// <summary>
        /// The irradiance sensor's factor (mV per 1000 W/m2) the prediction takes.
        /// </summary>
        public double IrradianceCalibrationFactor
        {
            get { return _controller.ActiveIrradianceCalibrationFactor; }
        }

        /// <summary>
        /// Cell over module temperature (K) the prediction takes.
        /// </summary>
        public double CellTOffset
        {
            get { return _controller.ActiveTemperatureOffset; }
        }

        /// <summary>
        /// The calibration chosen in the sensor calibration dialog becomes the prediction's and the
        /// current sweep's.
        /// </summary>
        public void UpdateSensorCalInputs(double irradianceCalibrationFactor, double cellTOffset)
        {
            _controller.ActiveIrradianceCalibrationFactor = irradianceCalibrationFactor;
            _controller.ActiveTemperatureOffset = cellTOffset;
            _controller.Measurement.RecalibrateSnapshot(irradianceCalibrationFactor, cellTOffset);
            UpdateCalculations();
        }

        /// <summary>
        /// The prediction follows the panel's inputs, and a saved active measurement is stored
        /// again with them.
        /// </summary>
        private void UpdateCalculations()
        {
            _controller.UpdateSettingsCaluclations();
            if (_measureManager != null && _measureManager.IsActiveMeasurementSaved())
                Utils.Utils.ResaveActiveMeasurementTraceData(_controller);
        }
        #endregion

        private void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PvaPcProjectZip")
                FollowMeasureManager();
            OnPropertyChanged(string.Empty);
        }

        private void ChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Listens to the open project's measurements only.
        /// </summary>
        private void FollowMeasureManager()
        {
            if (_measureManager != null)
                _measureManager.PropertyChanged -= ChildPropertyChanged;
            _measureManager = _controller.PvaPcProjectZip == null ? null : _controller.PvaPcProjectZip.MeasureManager;
            if (_measureManager != null)
                _measureManager.PropertyChanged += ChildPropertyChanged;
        }
    }
}
