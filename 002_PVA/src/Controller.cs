using System;
using System.ComponentModel;
using System.Linq;
using KivaCore.Equipment;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Ports;
using KivaCore.Equipment.Sensors;
using KivaCore.Physics;
using KivaCore.TraceData;
using Lanlevio.SchemaUtils;
using PVA.Properties;

namespace PVA
{
    /// <summary>
    /// The program below its windows: the live measurement on the ports of the settings, the
    /// open project, the performance model of the active measurement with what it is fed from
    /// (SystemSettings, SolPos, the calibration), the sensor monitor and the service mode.
    /// PropertyChanged names "PvaPcProjectZip", "SystemSettings", "NewProjectCreatedOrLoaded",
    /// "Stc", "PerformanceModel" and "IsInServiceMode".
    /// </summary>
    public class Controller : INotifyPropertyChanged
    {
        /// <summary>
        /// The array's short-circuit current and open-circuit voltage at standard test conditions
        /// (1000 W/m2, 25 degC), the measured maximum power point taken to them as the traces tab
        /// takes the measured points (current by Isc over the measured Isc, voltage by Voc over
        /// the measured Voc), and the array's maximum power there (the target); null while there
        /// is no performance model. A new instance after each calculation ("Stc").
        /// </summary>
        public class StcValues
        {
            public double? Isc { get; internal set; }
            public double? Voc { get; internal set; }
            public double? Imp { get; internal set; }
            public double? Vmp { get; internal set; }
            public double? Pmax { get; internal set; }
            public double? TargetPmax { get; internal set; }
        }

        private const double StcIrradiance = 1000;
        private const double StcTemperature = 298.15;

        public Controller()
        {
            Measurement = new Measurement();
            Monitor = new KivaCore.Monitor.Monitor(Measurement.SensorMeasurement);
            SystemSettings = new SystemSettings();
            SolPos = new SolPos();
            Stc = new StcValues();
            ActiveIrradianceCalibrationFactor = Settings.Default.IrradianceSensorCalibrationFactor;
            ActiveTemperatureOffset = Settings.Default.TemperatureSensorOffset;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Measurement Measurement { get; private set; }

        public KivaCore.Monitor.Monitor Monitor { get; private set; }

        /// <summary>
        /// The open project; null when none is.
        /// </summary>
        public PvaPcProjectZip PvaPcProjectZip { get; private set; }

        public SystemSettings SystemSettings { get; private set; }

        /// <summary>
        /// The sun at the project's site, for the model's angle of incidence and air mass.
        /// </summary>
        public SolPos SolPos { get; private set; }

        /// <summary>
        /// The prediction for the active measurement's nodes; null when it has none.
        /// </summary>
        public PerformanceModel PerformanceModel { get; private set; }

        public StcValues Stc { get; private set; }

        /// <summary>
        /// The measured maximum power over the predicted one (0.9 is 90 %); null without both.
        /// </summary>
        public double? PerformanceRatio { get; private set; }

        /// <summary>
        /// True when the model was reset because the active measurement's nodes differ in their
        /// layout (strings, wires), so no single model stands for them.
        /// </summary>
        public bool PerformanceModelLayoutMismatch { get; private set; }

        /// <summary>
        /// The inverter of the active measurement's nodes; null when it is not assigned.
        /// </summary>
        public PvInverterDefinitionType ActiveInverter { get; set; }

        /// <summary>
        /// The irradiance sensor's factor (mV per 1000 W/m2) the model takes the active
        /// measurement's irradiance with.
        /// </summary>
        public double ActiveIrradianceCalibrationFactor { get; set; }

        /// <summary>
        /// Cell over module temperature (K) the model takes for the active measurement.
        /// </summary>
        public double ActiveTemperatureOffset { get; set; }

        public bool IsInServiceMode { get; private set; }

        /// <summary>
        /// Starts the measurement unit and the sensors on the ports of the settings (the settings
        /// window chooses them); a running measurement is restarted.
        /// </summary>
        public void StartMeasurement()
        {
            StopMeasurement();
            Measurement.Start(Settings.Default.MhPortName, Settings.Default.SensorPortName);
        }

        public void StopMeasurement()
        {
            Measurement.Stop();
        }

        #region ports
        /// <summary>
        /// The machine's serial ports and the port of the settings (a port the machine doesn't
        /// list, e.g. a link to a device, can still be chosen again).
        /// </summary>
        public string[] GetPossibleMhDonglePorts()
        {
            return GetPossiblePorts(Settings.Default.MhPortName);
        }

        /// <summary>
        /// The possible ports where a measurement unit dongle answers.
        /// </summary>
        public string[] GetProbedMhDonglePorts()
        {
            return GetProbedPorts(GetPossibleMhDonglePorts(), Measurement.MhMeasurement.Dongle, MhMeasurement.ProbePort);
        }

        public string[] GetPossibleSensorDonglePorts()
        {
            return GetPossiblePorts(Settings.Default.SensorPortName);
        }

        public string[] GetProbedSensorDonglePorts()
        {
            return GetProbedPorts(GetPossibleSensorDonglePorts(), Measurement.SensorMeasurement.Dongle, SensorMeasurement.ProbePort);
        }

        private static string[] GetPossiblePorts(string configuredPort)
        {
            string[] ports = new SerialPortsEnumerator().GetPortNames();
            return string.IsNullOrEmpty(configuredPort) || ports.Contains(configuredPort) ? ports : ports.Concat(new[] { configuredPort }).ToArray();
        }

        /// <summary>
        /// A port one of the program's dongles holds is not opened a second time: it answers when
        /// it is this dongle's and the dongle is there.
        /// </summary>
        private string[] GetProbedPorts(string[] ports, Dongle dongle, Func<string, bool> probe)
        {
            Dongle[] running = { Measurement.MhMeasurement.Dongle, Measurement.SensorMeasurement.Dongle };
            return ports.Where(port => port == dongle.PortName ? dongle.IsPresent : running.All(x => x.PortName != port) && probe(port)).ToArray();
        }
        #endregion

        #region project
        /// <summary>
        /// Writes a new project at the setting's FileName and opens it.
        /// </summary>
        public void CreateProject(PvaPcProjectSetting setting)
        {
            SetProject(PvaPcProjectZip.Create(setting));
        }

        /// <summary>
        /// Opens a project file; throws when it can't be read, leaving the open project as it was.
        /// </summary>
        public void OpenProject(string fileName)
        {
            SetProject(PvaPcProjectZip.Open(fileName));
        }

        /// <summary>
        /// Writes the open project's settings to its file.
        /// </summary>
        public void SaveProject()
        {
            if (PvaPcProjectZip != null)
                PvaPcProjectZip.Save();
        }

        /// <summary>
        /// Writes the open project's edited settings (sensors, design, module) to its file; they
        /// become the model's as when it was opened.
        /// </summary>
        public void SaveEditedProject()
        {
            SaveProject();
            SetProject(PvaPcProjectZip, false);
        }

        public void CloseProject()
        {
            PvaPcProjectZip = null;
            ActiveInverter = null;
            ResetPerformanceModel(false);
            OnPropertyChanged("PvaPcProjectZip");
        }

        /// <summary>
        /// The project's sensor inputs, module and site become the model's; "NewProjectCreatedOrLoaded"
        /// tells a project opened or created.
        /// </summary>
        private void SetProject(PvaPcProjectZip project, bool opened = true)
        {
            PvaPcProjectSetting setting = project.PvaPcProjectSetting;
            PvaPcProjectZip = project;
            ActiveInverter = null;
            SystemSettings.Sensors = setting.Sensors;
            SystemSettings.Design.Module = setting.KivaModuleDefinition;
            SolPos.Latitude = setting.Latitude ?? 0;
            SolPos.Longitude = setting.Longitude ?? 0;
            SolPos.TimeZone = setting.TimeZone.BaseUtcOffset.TotalHours;
            SolPos.Tilt = (float)(setting.Tilt ?? 0);
            SolPos.Azimuth = (float)(setting.Azimuth ?? 0);
            ResetPerformanceModel(false);
            OnPropertyChanged("PvaPcProjectZip");
            OnPropertyChanged("SystemSettings");
            if (opened)
                OnPropertyChanged("NewProjectCreatedOrLoaded");
        }
        #endregion

        /// <summary>
        /// A finished sweep becomes the open project's active measurement, assigned to no node
        /// yet; without a project it stays the measurement's current snapshot only.
        /// </summary>
        public void AddMeasuremenToHistory(Measurement.MeasurementSnapshot snapshot)
        {
            if (PvaPcProjectZip != null)
                PvaPcProjectZip.SaveSnapshot(snapshot);
        }

        #region performance model
        /// <summary>
        /// The project's model for the layout in SystemSettings.Design, fed from the current
        /// measurement. A saved active measurement of a sweep is stored again with its prediction;
        /// a loaded one stays as it is stored.
        /// </summary>
        public void CreatePerformanceModel()
        {
            PerformanceModel = PerformanceModel.Create(PvaPcProjectZip.PvaPcProjectSetting.MeasureModel);
            PerformanceModelLayoutMismatch = false;
            UpdateCurrentMeasurement();
            if (!Measurement.MhMeasurement.IsLoaded && PvaPcProjectZip.MeasureManager.IsActiveMeasurementSaved())
                Utils.Utils.ResaveActiveMeasurementTraceData(this);
        }

        /// <summary>
        /// Drops the model: layoutMismatch is true when the active measurement's nodes differ in
        /// layout, false when there is no module or no assignment.
        /// </summary>
        public void ResetPerformanceModel(bool layoutMismatch)
        {
            PerformanceModel = null;
            PerformanceModelLayoutMismatch = layoutMismatch;
            PerformanceRatio = null;
            Stc = new StcValues();
            OnPropertyChanged("Stc");
            OnPropertyChanged("PerformanceModel");
        }

        /// <summary>
        /// Feeds the model from the current measurement (the last or replayed sweep), the sensor
        /// settings, the active calibration, the layout and the sun as a stored trace feeds it
        /// (Utils.GetTraceData, Utils.SetModelInputs), then works out the ratio and the STC values.
        /// </summary>
        public void UpdateCurrentMeasurement()
        {
            Measurement.MeasurementSnapshot snapshot = Measurement.CurrentMeasurementSnapshot;
            PerformanceRatio = null;
            Stc = new StcValues();
            if (PerformanceModel != null && snapshot != null)
            {
                DesignSettings design = SystemSettings.Design;
                TraceData traceData = Utils.Utils.GetTraceData(this);
                traceData.IrradianceCalFactor = ActiveIrradianceCalibrationFactor;
                traceData.TemperatureOffset = ActiveTemperatureOffset;
                traceData.PvSystemModulesInString = design.NumModulesInString;
                traceData.PvSystemStringsInParallel = design.NumStringsInParallel;
                traceData.PvSystemArraySlope = PvaPcProjectZip.PvaPcProjectSetting.Tilt;
                Utils.Utils.SetModelInputs(PerformanceModel, traceData, design.WireGauge, design.WireLength, this);
                PerformanceRatio = snapshot.Pmax / PerformanceModel.Pmax;

                PerformanceModel stc = PerformanceModel.Create(PerformanceModel.GetModelType(PerformanceModel));
                stc.Module = design.Module;
                stc.NumModulesInString = design.NumModulesInString;
                stc.NumStringsInParallel = design.NumStringsInParallel;
                stc.IrradianceInputMethod = PerformanceModel.InputMethod.Manual;
                stc.Emeas = StcIrradiance;
                stc.TemperatureInputMethod = PerformanceModel.InputMethod.Manual;
                stc.TmMeas = StcTemperature;
                Stc.Isc = stc.Isc;
                Stc.Voc = stc.Voc;
                Stc.Imp = snapshot.Imp * stc.Isc / snapshot.Isc;
                Stc.Vmp = snapshot.Vmp * stc.Voc / snapshot.Voc;
                Stc.Pmax = Stc.Imp * Stc.Vmp;
                Stc.TargetPmax = stc.Pmax;
            }
            OnPropertyChanged("Stc");
            OnPropertyChanged("PerformanceModel");
        }

        /// <summary>
        /// The model follows changed sensor settings or calibration: the same feed as a new
        /// measurement.
        /// </summary>
        public void UpdateSettingsCaluclations()
        {
            UpdateCurrentMeasurement();
        }
        #endregion

        /// <summary>
        /// Service mode opens the debug window (App) for the rest of the session.
        /// </summary>
        public void TurnOnServiceMode()
        {
            if (IsInServiceMode) return;
            IsInServiceMode = true;
            OnPropertyChanged("IsInServiceMode");
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
