using System.Linq;
using KivaCore.Equipment;
using KivaCore.Physics;
using PVA.Converters;
using PVA.Project.ViewModels;
using PVA.PvDesignTree.ViewModels;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// What the traces and table tabs and the environment-input panel show and change, through the
    /// controller as the main window drives it (ControllerTests' project and device stand-in).
    /// </summary>
    [Collection("Controller")]
    public class MainWindowTracesViewModelTests
    {
        [Fact]
        public void CurvesAndValuesFollowTheSweepTheActiveMeasurementAndTheModel()
        {
            using (var setup = new ControllerTests())
            using (var devices = new DeviceStandIn("g=800 t=40 sensitivity=32 modules=4 strings=2"))
            {
                ControllerTests.WithController(devices, controller =>
                {
                    var viewModel = new MainWindowTracesViewModel(controller);
                    int changes = 0;
                    viewModel.PropertyChanged += (sender, e) => changes += e.PropertyName == string.Empty ? 1 : 0;

                    // Without a project: the sweep's curve and readings, nothing predicted
                    Measurement.MeasurementSnapshot snapshot = MeasurementUnitTests.Sweep(controller.Measurement);
                    Assert.True(changes > 0);
                    Assert.Same(snapshot, viewModel.Snapshot);
                    Assert.Same(controller.Measurement.MhMeasurement.Points, viewModel.MeasuredPoints);
                    Assert.Null(viewModel.ActiveMeasurement);
                    Assert.Empty(viewModel.PredictedPoints);
                    Assert.Equal(PerformanceModelHelpers.TemperatureToString(snapshot.Tpv + snapshot.TemperatureOffset, true, true), viewModel.TcellText);

                    // A project: the next sweep is its active measurement; assigned to both
                    // strings, the model predicts and the values are taken to STC
                    PvDesignTreeWizardViewModel tree = setup.CreateProject(controller);
                    snapshot = MeasurementUnitTests.Sweep(controller.Measurement);
                    PvaMeasuresManager manager = controller.PvaPcProjectZip.MeasureManager;
                    Assert.Same(manager.ActiveMeasurement, viewModel.ActiveMeasurement);
                    manager.ActiveMeasurement = new ActiveMeasurement(snapshot.MeasureDateTime, manager.ActiveMeasurement.TraceData,
                        tree.TreeRootElement.Children[0].Children.Cast<INodePath>().ToList(), "", false);
                    Assert.True(viewModel.ActiveMeasurement.IsAssigned());
                    controller.SystemSettings.Design.NumModulesInString = 4;
                    controller.SystemSettings.Design.NumStringsInParallel = 2;
                    changes = 0;
                    controller.CreatePerformanceModel();
                    Assert.True(changes > 0);
                    PerformanceModel model = viewModel.Predicted;
                    Assert.Same(controller.PerformanceModel, model);
                    Assert.Equal(new[] { 0, model.Isc.Value, model.Voc.Value, 0 }, viewModel.PredictedPoints.SelectMany(x => new[] { x.V, x.I }));
                    double stcPmax = snapshot.Imp.Value * 19 / snapshot.Isc.Value * snapshot.Vmp.Value * 152 / snapshot.Voc.Value;
                    MeasurementUnitTests.AssertNear(stcPmax, viewModel.Stc.Pmax, 1e-9);
                    MeasurementUnitTests.AssertNear(8 * 270, viewModel.Stc.TargetPmax, 1e-9);

                    // The panel's inputs reach the model: a manual temperature in degC, then the
                    // calibration dialog's factor and offset
                    viewModel.IsManualTemperature = true;
                    viewModel.ManualTemperature = 30;
                    Assert.Equal(PerformanceModel.InputMethod.Manual, controller.SystemSettings.Sensors.TemperatureSource);
                    MeasurementUnitTests.AssertNear(303.15, model.TmMeas, 1e-9);
                    Assert.Equal(PerformanceModelHelpers.TemperatureToString(303.15, true, true), viewModel.TbackText);
                    viewModel.UpdateSensorCalInputs(40, 2);
                    MeasurementUnitTests.AssertNear(640, model.Emeas, 0.001);
                    Assert.Equal(2, model.DeltaT);
                    Assert.Equal(new[] { 40.0, 2 }, new[] { viewModel.IrradianceCalibrationFactor, viewModel.CellTOffset });
                    Assert.Equal(PerformanceModelHelpers.IrradianceToString(model.Emeas, true, true), viewModel.IrradianceText);

                    // Closed, the project leaves the sweep only, and its measurements no longer
                    // reach the view model
                    controller.CloseProject();
                    Assert.Null(viewModel.ActiveMeasurement);
                    Assert.Null(viewModel.Predicted);
                    Assert.Null(viewModel.Stc.Pmax);
                    changes = 0;
                    manager.UpdateActiveMeasurement();
                    Assert.Equal(0, changes);
                });
            }
        }
    }
}
