/*
 * Runs the Controller end to end: tests create a project in a temporary folder, run sweeps through
 * DeviceStandIn on port names written into the user settings, and check how the active
 * measurement, the performance model, the project file and PropertyChanged notifications follow.
 * The constructor makes a directory for the test, and Dispose writes back the three settings
 * captured at construction, saves them and deletes that directory. WithController points the
 * settings at the device ports, starts measurement, waits for the first dongle records, sets the
 * calibration and the history handler, runs the test body and stops measurement even when the body
 * throws. Tests that need no device make a Controller directly.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using KivaCore.Equipment;
using KivaCore.Equipment.Mh.Emulation;
using KivaCore.Equipment.Sensors;
using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;
using KivaCore.TraceData;
using Lanlevio.SchemaUtils;
using PVA.Converters;
using PVA.Project;
using PVA.Project.ViewModels;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.Utils;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using Xunit;
using Settings = PVA.Properties.Settings;

namespace PVA.Tests
{
    /// <summary>
    /// The controller tests change the user settings and the models' shared suspend flag, so they
    /// run alone.
    /// </summary>
    [CollectionDefinition("Controller", DisableParallelization = true)]
    public class ControllerCollection
    {
    }

    /// <summary>
    /// The Controller as the main window drives it, with the device stand-in on the ports of the
    /// settings.
    /// </summary>
    [Collection("Controller")]
    public class ControllerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so a fresh GUID gives each test its own
        /// directory and no project file is shared between tests.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "PvaControllerTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read when the instance is made, before any test body changes the settings, so Dispose
        /// can put the original values back.
        /// </summary>
        private readonly StringCollection _recentProjects = Settings.Default.RecentProjects;
        private readonly string _mhPortName = Settings.Default.MhPortName;
        private readonly string _sensorPortName = Settings.Default.SensorPortName;

        public ControllerTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // xUnit calls Dispose after each test, failed or not, so the saved settings return to
            // what they were before the test.
            Settings.Default.RecentProjects = _recentProjects;
            Settings.Default.MhPortName = _mhPortName;
            Settings.Default.SensorPortName = _sensorPortName;
            Settings.Default.Save();
            // Recursive, so the project file and anything else written into the directory go with
            // it.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A new project through the controller: one inverter with two strings of four modules of
        /// a 270 W module, the simple model; the tree is built over it as the main window does.
        /// </summary>
        internal PvDesignTreeWizardViewModel CreateProject(Controller controller)
        {
            // The module id and name here match the ModuleDefinition below (same manufacturer and
            // model), so the tree and the module definition describe one module.
            PvDesignViewModel design = PvDesignTreeWizardViewModel.CreatePvDesignType(false, 1, 0, 2, 4,
                new PvModuleDefinitionViewModel(new PvModuleDefinitionType { id = "M1", Manufacturer = "Test", Model = "TM-270" }, null),
                new PvInverterDefinitionViewModel("Volta", "V5", "V5") { ParametricData = { NumberMppTrackers = 1, NumberInputsDc = 1 } });
            // VOcRef 38 and IScRef 9.5 give the STC values checked in the second test: four
            // modules in series give 4 × 38 = 152, two strings in parallel give 2 × 9.5 = 19.
            var module = new ModuleDefinition
            {
                Manufacturer = "Test", Model = "TM-270",
                SimpleDefinition = new ModuleDefinition.SimpleModuleDefinition { PMaxRef = 270, VOcRef = 38, IScRef = 9.5, GammaMpp = -0.4, BetaOc = -0.3, AlphaSc = 0.05 }
            };
            // The file lands in the test's own directory; MeasureModel Simple is what GetModelType
            // later reports for the controller's model.
            controller.CreateProject(new PvaPcProjectSetting
            {
                FileName = Path.Combine(_dir, "Site.pva"), Latitude = 45, Longitude = 10, Tilt = 30, Azimuth = 180,
                PvDesignTree = design.ToPvDesignType(), KivaModuleDefinition = module, MeasureModel = PerformanceModel.Model.Simple
            });
            PvaPcProjectSetting setting = controller.PvaPcProjectZip.PvaPcProjectSetting;
            // Built from the setting the controller now holds rather than from design, so node ids
            // read from this tree are the project's own.
            return new PvDesignTreeWizardViewModel(new PvDesignViewModel(setting.PvDesignTree, setting.KivaModuleDefinition), true, controller.PvaPcProjectZip.MeasureManager);
        }

        /// <summary>
        /// Both port settings are written before the Controller is made and started, so measurement
        /// runs on the ports of the DeviceStandIn passed in.
        /// </summary>
        internal static void WithController(DeviceStandIn devices, Action<Controller> test)
        {
            Settings.Default.MhPortName = devices.MhPort;
            Settings.Default.SensorPortName = devices.SensorPort;
            var controller = new Controller();
            controller.StartMeasurement();
            try
            {
                // Blocks until the MH dongle has sent its conversion factors and the sensor dongle
                // both an irradiance and a temperature record, so the test body never sweeps
                // before them.
                DeviceStandIn.WaitFor(() => controller.Measurement.MhMeasurement.CurrentConversionFactorsRecord != null &&
                                            controller.Measurement.SensorMeasurement.CurrentIrradianceSensorDongleRecord != null &&
                                            controller.Measurement.SensorMeasurement.CurrentTemperatureSensorDongleRecord != null);
                // MainWindow: the settings' calibration for the sweep, each finished sweep to the history
                controller.Measurement.SetIrradianceCalFactor(32);
                // The factor 32 equals the device's sensitivity=32, and the second test then reads
                // the configured g=800 back as Emeas; the offset 3 matches the DeltaT asserted
                // there.
                controller.Measurement.SetTemperatureOffset(3);
                // In these tests this handler is what hands each finished snapshot to
                // AddMeasuremenToHistory, as the main window's handler would.
                controller.Measurement.OnFinishedMeasurement += (sender, snapshot) => controller.AddMeasuremenToHistory(snapshot);
                test(controller);
            }
            finally
            {
                // Runs even when an assertion in the body fails, and before the caller's using
                // block disposes the devices.
                controller.StopMeasurement();
            }
        }

        [Fact]
        public void SweepBecomesTheActiveMeasurementOfTheOpenProjectOnThePortsOfTheSettings()
        {
            // modules=4 strings=2 match the project that CreateProject builds: two strings of four
            // modules.
            using (var devices = new DeviceStandIn("g=800 t=40 sensitivity=32 modules=4 strings=2"))
            {
                WithController(devices, controller =>
                {
                    // The settings window's lists: the links of the stand-in are offered, and the
                    // running dongles' ports answer without being opened again
                    Assert.Contains(devices.MhPort, controller.GetPossibleMhDonglePorts());
                    Assert.Contains(devices.MhPort, controller.GetProbedMhDonglePorts());
                    // Probing tells the dongle kinds apart: the sensor port is not reported among
                    // the MH ports.
                    Assert.DoesNotContain(devices.SensorPort, controller.GetProbedMhDonglePorts());
                    Assert.Contains(devices.SensorPort, controller.GetProbedSensorDonglePorts());

                    // Without a project a sweep stays the measurement's snapshot only
                    Measurement.MeasurementSnapshot first = MeasurementUnitTests.Sweep(controller.Measurement);
                    Assert.NotNull(first);
                    // The sweep above left a snapshot though no project exists yet.
                    Assert.Null(controller.PvaPcProjectZip);

                    var changes = new List<string>();
                    controller.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
                    CreateProject(controller);
                    // The new project is announced as PvaPcProjectZip before
                    // NewProjectCreatedOrLoaded is raised.
                    Assert.True(changes.IndexOf("PvaPcProjectZip") < changes.IndexOf("NewProjectCreatedOrLoaded"));
                    // Same instance, not an equal copy: a change through SystemSettings.Sensors is
                    // a change of the project setting.
                    Assert.Same(controller.PvaPcProjectZip.PvaPcProjectSetting.Sensors, controller.SystemSettings.Sensors);

                    Measurement.MeasurementSnapshot snapshot = MeasurementUnitTests.Sweep(controller.Measurement);
                    ActiveMeasurement active = controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement;
                    Assert.Equal(snapshot.MeasureDateTime, active.DateTime);
                    Assert.Equal(snapshot.Isc, active.TraceData.MeasuredIsc);
                    // The sweep is active in the project but neither assigned to a node nor
                    // written to the file.
                    Assert.False(active.IsAssigned() || active.IsSavedToProjectFile());

                    // Opened again, the project has no active measurement; closed, none is open
                    controller.OpenProject(controller.PvaPcProjectZip.PvaPcProjectSetting.FileName);
                    // Reopening from the file drops the unsaved active measurement.
                    Assert.Null(controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement);
                    controller.CloseProject();
                    Assert.Null(controller.PvaPcProjectZip);
                    // Closing raises PvaPcProjectZip as the last notification.
                    Assert.Equal("PvaPcProjectZip", changes.Last());
                });
            }
        }

        [Fact]
        public void ModelOfTheSelectedStringsFollowsTheSnapshotUntilReset()
        {
            using (var devices = new DeviceStandIn("g=800 t=40 sensitivity=32 modules=4 strings=2"))
            {
                WithController(devices, controller =>
                {
                    PvDesignTreeWizardViewModel tree = CreateProject(controller);
                    Measurement.MeasurementSnapshot snapshot = MeasurementUnitTests.Sweep(controller.Measurement);

                    // MainWindow: the sweep assigned to both strings (AssignAndSaveMeasurement),
                    // then ActiveMeasurementPropChanged feeds the design to the model
                    PvaMeasuresManager manager = controller.PvaPcProjectZip.MeasureManager;
                    // The children of the first node under the root are the two strings of the
                    // design.
                    List<INodePath> strings = tree.TreeRootElement.Children[0].Children.Cast<INodePath>().ToList();
                    controller.ActiveIrradianceCalibrationFactor = 32;
                    controller.ActiveTemperatureOffset = 3;
                    // Keeps the sweep's trace data but assigns it to both strings, which is what
                    // the counter below reads.
                    manager.ActiveMeasurement = new ActiveMeasurement(snapshot.MeasureDateTime, manager.ActiveMeasurement.TraceData, strings, "", false);
                    // Over two strings of four modules the counter must report 4 in the first
                    // string and 2 in parallel for the assertions further down.
                    PvDesignModelCounter counter = new PvDesignModelCounter().Run(manager.ActiveMeasurement.Nodes);
                    Assert.True(counter.IsValidForPerformanceModel());
                    controller.SystemSettings.Design.NumModulesInString = counter.NumModulesInFirstString;
                    controller.SystemSettings.Design.NumStringsInParallel = counter.NumStringsInParallel;
                    // The model is made only after the design numbers from the counter are in
                    // SystemSettings.
                    controller.CreatePerformanceModel();

                    PerformanceModel model = controller.PerformanceModel;
                    Assert.Equal(PerformanceModel.Model.Simple, PerformanceModel.GetModelType(model));
                    Assert.Equal(new[] { 4, 2 }, new[] { model.NumModulesInString, model.NumStringsInParallel });
                    Assert.Equal(snapshot.Isc, model.IscMeas);
                    Assert.Equal(snapshot.Voc, model.VocMeas);
                    MeasurementUnitTests.AssertNear(800, model.Emeas, 0.001);
                    // 313.15 K is the device's t=40 in degrees Celsius plus 273.15.
                    MeasurementUnitTests.AssertNear(313.15, model.TmMeas, 0.0001);
                    Assert.Equal(3, model.DeltaT);
                    // The performance ratio is the measured Pmax over the model's Pmax, so a model
                    // matching the sweep gives 1.
                    MeasurementUnitTests.AssertNear(snapshot.Pmax.Value / model.Pmax.Value, controller.PerformanceRatio, 1e-9);
                    // 19 = 2 strings × 9.5 and 152 = 4 modules × 38, the module's reference values
                    // scaled by the layout.
                    MeasurementUnitTests.AssertNear(19, controller.Stc.Isc, 1e-9);
                    MeasurementUnitTests.AssertNear(152, controller.Stc.Voc, 1e-9);

                    // The next sweep (in less light) and a manual temperature reach the same model
                    devices.Set("g=600");
                    // Waits for the irradiance reading to drop below 20 mV, showing the g=600
                    // setting has reached the dongle, before sweeping again.
                    DeviceStandIn.WaitFor(() => ((IrradianceSensorDongleRecord)controller.Measurement.SensorMeasurement.CurrentIrradianceSensorDongleRecord).Millivolts < 20);
                    snapshot = MeasurementUnitTests.Sweep(controller.Measurement);
                    controller.SystemSettings.Sensors.TemperatureSource = PerformanceModel.InputMethod.Manual;
                    controller.SystemSettings.Sensors.PvTemperature = 300;
                    // Refreshes the inputs of the model already made instead of making a new one,
                    // as the Same check below confirms.
                    controller.UpdateSettingsCaluclations();
                    Assert.Same(model, controller.PerformanceModel);
                    Assert.Equal(snapshot.Isc, model.IscMeas);
                    MeasurementUnitTests.AssertNear(600, model.Emeas, 0.001);
                    // A manual temperature is taken exactly as entered, with no offset or
                    // conversion applied.
                    Assert.Equal(300, model.TmMeas);

                    // A selection of other layouts resets the model
                    var changes = new List<string>();
                    controller.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
                    controller.ResetPerformanceModel(true);
                    Assert.Null(controller.PerformanceModel);
                    Assert.True(controller.PerformanceModelLayoutMismatch);
                    Assert.Null(controller.PerformanceRatio);
                    Assert.Null(controller.Stc.Isc);
                    // Exactly two notifications, Stc first; the ratio and the mismatch flag raise
                    // none of their own here.
                    Assert.Equal(new[] { "Stc", "PerformanceModel" }, changes);
                });
            }
        }

        [Fact]
        public void SavedMeasurementIsStoredAgainWithItsPredictionAndAdjustmentsButNotWhenLoaded()
        {
            using (var devices = new DeviceStandIn("g=800 t=40 sensitivity=32 modules=4 strings=2"))
            {
                WithController(devices, controller =>
                {
                    PvDesignTreeWizardViewModel tree = CreateProject(controller);
                    MeasurementUnitTests.Sweep(controller.Measurement);

                    // MainWindow: Assign & Save to the first string (AssignAndSaveMeasurement), then
                    // ActiveMeasurementPropChanged makes the string's model
                    PvaMeasuresManager manager = controller.PvaPcProjectZip.MeasureManager;
                    HierarchicalItemViewModel node = tree.TreeRootElement.Children[0].Children[0];
                    // The first string's node id keys its measurements in the file; file is the
                    // path the project was saved to.
                    string nodeId = ((IMeasureStore)node).NodeId, file = controller.PvaPcProjectZip.PvaPcProjectSetting.FileName;
                    TraceData td = Utils.Utils.GetTraceData(controller);
                    // A trace taken before any model exists carries no prediction.
                    Assert.Null(td.PredictedPmax);
                    manager.AddMeasurement(td, nodeId, node.Path);
                    // One string only, so the layout set below is four modules and a single
                    // string.
                    manager.ActiveMeasurement = new ActiveMeasurement(td.DateTime, td, new List<INodePath> { node }, "", true);
                    controller.SystemSettings.Design.NumModulesInString = 4;
                    controller.SystemSettings.Design.NumStringsInParallel = 1;
                    controller.CreatePerformanceModel();
                    // Opens the file afresh on each call, so assertions see what was written to
                    // disk, not the manager's memory.
                    Func<TraceData> stored = () => PvaPcProjectZip.Open(file).MeasureManager.MeasurementMap[nodeId].Measurements.Single().TraceData;
                    double? predicted = controller.PerformanceModel.Pmax;
                    // Making the model wrote its Pmax into the measurement stored for the node.
                    Assert.Equal(predicted, stored().PredictedPmax);

                    // The environment-input panel's calibration dialog
                    new MainWindowTracesViewModel(controller).UpdateSensorCalInputs(40, 2);
                    td = stored();
                    // Both calibration inputs from the dialog are stored with the measurement.
                    Assert.Equal(new double?[] { 40, 2 }, new[] { td.IrradianceCalFactor, td.TemperatureOffset });
                    Assert.Equal(controller.PerformanceModel.Pmax, td.PredictedPmax);
                    // Raising the calibration factor from 32 to 40 lowers the prediction, and the
                    // stored value follows the new model.
                    Assert.True(td.PredictedPmax < predicted);

                    // MainWindow.LoadMeasurementClick: the replay and its model leave the file as it is
                    DateTime written = File.GetLastWriteTimeUtc(file);
                    // Over a second, so any write in the steps below would leave a later write
                    // time than written.
                    Thread.Sleep(1100);
                    // Replays the stored trace through the MH measurement from records built by
                    // EmulationMh, as loading a measurement does.
                    controller.Measurement.MhMeasurement.LoadMeasure(EmulationMh.CreateConversionFactorsRecord(td), EmulationMh.CreateMeasurementRecord(td));
                    manager.ActiveMeasurement = new ActiveMeasurement(td.DateTime, td, new List<INodePath> { node }, "", true);
                    controller.CreatePerformanceModel();
                    // An unchanged write time shows that neither the replay nor its model stored
                    // anything.
                    Assert.Equal(written, File.GetLastWriteTimeUtc(file));
                });
            }
        }

        [Fact]
        public void EditedProjectKeepsTheMeasurementsOfTheNodesItStillHas()
        {
            // No device here: the edit works on the project alone, so WithController is not used.
            var controller = new Controller();
            PvDesignTreeWizardViewModel tree = CreateProject(controller);
            string file = controller.PvaPcProjectZip.PvaPcProjectSetting.FileName;
            string[] ids = tree.TreeRootElement.Children[0].Children.Select(x => ((IMeasureStore)x).NodeId).ToArray();
            for (int i = 0; i < 2; i++)
                controller.PvaPcProjectZip.MeasureManager.AddMeasurement(new TraceData { DateTime = new DateTime(2024, 5, 1, 9 + i, 0, 0) }, ids[i], "1-" + (i + 1));
            controller.OpenProject(file);
            // The serialized setting is the reference for checking that a cancelled edit changes
            // nothing.
            string opened = XmlSerializeHelper.SerializeToXml(controller.PvaPcProjectZip.PvaPcProjectSetting);
            var changes = new List<string>();
            controller.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);

            // Project > Edit Project: the first string (its measurement counted on the page) is
            // deleted past the warning, a string is added (AutoFillTreeViewModel's OK) and the manual
            // irradiance changed; cancelled, the project stays as it was
            bool finish = false;
            // The callback edits the wizard pages and its return value decides whether the edit is
            // finished or cancelled.
            Func<IProjectWizardItemViewModel[], bool> edit = pages =>
            {
                ((ProjectSensorsWizardItemViewModel)pages[0]).IrradianceManual = 900;
                PvDesignTreeWizardViewModel wizard = ((ProjectArrayNavigatorWizardItemViewModel)pages[1]).PvDesignTreeWizardViewModel;
                HierarchicalItemViewModel inverter = wizard.TreeRootElement.Children[0];
                // The "(1)" suffix is the count of measurements shown for the first string.
                Assert.EndsWith("(1)", inverter.Children[0].DisplayName);
                PvDesignTreeTests.Delete(wizard, inverter.Children[0], "DeleteString");
                wizard.SelectedItem = inverter;
                var input = (PvInverterDcInputTreeViewModel)wizard.GetSelectedContainer();
                // Adds a string of four modules of the wizard's default module to the selected
                // inverter input.
                PvDesignTreeWizardViewModel.AddPvString(input, 4, wizard.LoadModuleViewModel.DefaultModuleDefinition.Id, input.AggregatedViewModel);
                return finish;
            };
            // Cancelled: EditProject returns false, the setting serializes as before and no
            // property change is raised.
            Assert.False(ProjectSuperWizardManager.EditProject(controller, edit));
            Assert.Equal(opened, XmlSerializeHelper.SerializeToXml(controller.PvaPcProjectZip.PvaPcProjectSetting));
            Assert.Empty(changes);
            finish = true;
            Assert.True(ProjectSuperWizardManager.EditProject(controller, edit));
            // A finished edit resets the model first, then announces the project and the system
            // settings.
            Assert.Equal(new[] { "Stc", "PerformanceModel", "PvaPcProjectZip", "SystemSettings" }, changes);
            Assert.Same(controller.PvaPcProjectZip.PvaPcProjectSetting.Sensors, controller.SystemSettings.Sensors);

            // Reopened: the second string and the new one; the first string's measurement is gone
            controller.OpenProject(file);
            PvaPcProjectSetting setting = controller.PvaPcProjectZip.PvaPcProjectSetting;
            tree = new PvDesignTreeWizardViewModel(new PvDesignViewModel(setting.PvDesignTree, setting.KivaModuleDefinition), true, null);
            HierarchicalItemViewModel[] strings = tree.TreeRootElement.Children[0].Children.ToArray();
            // The deleted string is gone and the added one joins the remaining string.
            Assert.Equal(2, strings.Length);
            Assert.Equal(ids[1], ((IMeasureStore)strings[0]).NodeId);
            Assert.Equal(4, strings[1].Children.Count);
            // Only the kept string's measurements remain in the file.
            Assert.Equal(new[] { ids[1] }, controller.PvaPcProjectZip.MeasureManager.MeasurementMap.Keys);
            Assert.Equal(900, setting.Sensors.Irradiance);
        }

        [Fact]
        public void ServiceModeTurnsOnOnce()
        {
            var controller = new Controller();
            var changes = new List<string>();
            controller.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            controller.TurnOnServiceMode();
            controller.TurnOnServiceMode();
            Assert.True(controller.IsInServiceMode);
            // The second call raises nothing, so turning on service mode again has no effect.
            Assert.Equal(new[] { "IsInServiceMode" }, changes);
        }

        [Fact]
        public void IrradianceAndTemperatureBelowOneKeepTheirSignificantDigits()
        {
            // Zero keeps its three decimals for irradiance.
            Assert.Equal("0.000", PerformanceModelHelpers.IrradianceToString(0, false, true));
            // 273.15 K is 0 °C, printed with two decimals.
            Assert.Equal("0.00", PerformanceModelHelpers.TemperatureToString(273.15, false, true));
            // Values below one keep their significant digits, here four.
            Assert.Equal("0.5678", PerformanceModelHelpers.IrradianceToString(0.5678, false, true));
        }
    }
}
