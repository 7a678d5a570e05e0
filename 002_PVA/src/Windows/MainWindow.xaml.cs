/*
 * Handles the main window of an IV sweep tool and links each measured trace to nodes of a
 * project's PV design tree. A sweep starts in SweepButtonClick. Its finished snapshot comes back
 * through OnMeasurementFinished and is marshalled onto the UI dispatcher captured in the
 * constructor. MeasurementDone may warn about missing sensors, store the trace in history and open
 * the save panel. The slide-in tree panel ui_pvTreePanel serves the save, reassign and
 * note-editing flows, and its DataContext and ActiveMode decide what the assign buttons do.
 * Changes to the project's active measurement rebuild the performance model in
 * ActiveMeasurementPropChanged, and SyncEnvTraceDataWithSettings copies a trace's environment
 * inputs into system settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading;
using System.Windows.Media.Animation;
using ManagedLocale;
using SplashDemo;
using KivaCore;
using KivaCore.Equipment;
using KivaCore.Equipment.Mh;
using KivaCore.Equipment.Mh.Emulation;
using KivaCore.ViewModel;
using KivaCore.Physics;
using KivaCore.TraceData;
using PVA.Controls;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.Project;
using PVA.Project.ViewModels;
using PVA.Project.Views;
using PVA.Properties;
using PVA.Utils;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using Lanlevio.SchemaUtils;

namespace PVA.Windows
{
    public partial class MainWindow
    {
        /// <summary>
        /// Backs NoMeasurementProgress and is registered under that property name rather than the
        /// field's name, with a default of true, so the window starts idle. WPF resolves bindings
        /// and styles by the registered name.
        /// </summary>
        public static readonly DependencyProperty WaitingMeasurementFinishProperty = DependencyProperty.Register("NoMeasurementProgress",
            typeof(bool), typeof(MainWindow), new PropertyMetadata(true));

        /// <summary>
        /// Backs PvTreeSelectedPanelDisplayed. It has no explicit default and is also set to false
        /// in the constructor.
        /// </summary>
        public static readonly DependencyProperty PvTreeSelectedPanelDisplayedProperty = DependencyProperty.Register("PvTreeSelectedPanelDisplayed",
             typeof(bool), typeof(MainWindow));

        /// <summary>
        /// False from SweepButtonClick until MeasurementDone or the 10 second OnSweepTimeout sets
        /// it back to true.
        /// </summary>
        public bool NoMeasurementProgress
        {
            get { return (bool)GetValue(WaitingMeasurementFinishProperty); }
            set { SetValue(WaitingMeasurementFinishProperty, value); }
        }

        /// <summary>
        /// Guard shared by both storyboards. InvokePvTreeSelectStoryBoard returns early when it is
        /// true and InvokeReversePvTreeSelectStoryBoard returns early when it is false, so each
        /// animation only starts from the matching state and repeated open or close calls do
        /// nothing.
        /// </summary>
        public bool PvTreeSelectedPanelDisplayed
        {
            get { return (bool)GetValue(PvTreeSelectedPanelDisplayedProperty); }
            set { SetValue(PvTreeSelectedPanelDisplayedProperty, value); }
        }

        /// <summary>
        /// Tree view model rebuilt in ControllerPropertyChanged each time a project zip is set. The
        /// save, reassign and load view models all wrap this one instance. It is null until a
        /// project exists, so the methods that dereference it expect a project to be loaded.
        /// </summary>
        private PvDesignTreeWizardViewModel _sharedPvDesignTreeViewModel;

        private readonly SelectPvDesignTreeWindow _sharedSaveReassignWindow = new SelectPvDesignTreeWindow(true);
        /// <summary>
        /// One load dialog reused across LoadMeasurementClick calls. Its DataContext is set before
        /// each ShowDialog and cleared afterwards.
        /// </summary>
        private readonly LoadMeasurementWindow _loadMeasurementWindow = new LoadMeasurementWindow(true);
        /// <summary>
        /// Tree nodes last chosen when assigning, saving or loading. The next save or load panel
        /// uses them as its pre-selection, and they are reset to null when a project is created or
        /// loaded.
        /// </summary>
        private IEnumerable<INodePath> _lastLocation;
        /// <summary>
        /// Filled through the out parameter of the sensor warning box. Once it is true,
        /// MeasurementDone no longer shows that warning while this window lives.
        /// </summary>
        private bool _doNotWarnAgainForNoSensor = false;
        /// <summary>
        /// Dispatcher of the thread that constructed the window. OnMeasurementFinished uses it to
        /// run MeasurementDone on the UI thread.
        /// </summary>
        private Dispatcher _uiDispatcher;

        /// <summary>
        /// These animations and storyboards are created on first use and then reused. Each one
        /// animates ui_pvTreePanel's Width between 0 and 350 over 0.25 seconds.
        /// </summary>
        private DoubleAnimation _selectPanelAnimation;
        private Storyboard _selectPvTreeStoryboard;
        private DoubleAnimation _reverseSelectPanelAnimation;
        private Storyboard _reverseSelectPvTreeStoryboard;
        /// <summary>
        /// Set by SaveReassingMeasurementClick after it opens the panel. If the panel is then
        /// closed without an assign button, InvokeReversePvTreeSelectStoryBoard applies an edited
        /// note through UpdateActiveMeasurementNote. The assign-and-save handler clears it first.
        /// </summary>
        private bool _activeMeasurementtNoteUpdatePending;

        /// <summary>
        /// The localized texts below are read once, when the window instance is constructed, and
        /// are not reloaded afterwards.
        /// </summary>
        private readonly string _textContinue = Locale.LoadString("PVA:Resources:IDS_Continue");

        private MessageWindow _sensorMissingMessageWindow = null;

        private readonly string _textIrradiance = Locale.LoadString("PVA:Resources:IDS_Irradiance");
        private readonly string _textTemperature = Locale.LoadString("PVA:Resources:IDS_Temperature");

        private readonly string _missedSensorReading = Locale.LoadString("PVA:Resources:IDS_MissedSensorReading");

        private readonly string _messageStatusNoDongle = Locale.LoadString("PVA:Resources:IDS_MessageStatusNoUsbWireless");

        /// <summary>
        /// Built from a resource template, with the localized Utility and Settings labels inserted
        /// as its format arguments.
        /// </summary>
        private readonly string _messageStatusNoDongleTip = Locale.FormatString("PVA:Resources:IDS_MessageStatusNoUsbWirelessTip", 
            Locale.LoadString("PVA:Resources:IDS_Utility"), Locale.LoadString("PVA:Resources:IDS_Settings")); 

        private readonly string _messageStatusNoMh = Locale.LoadString("PVA:Resources:IDS_MessageStatusNoIvUnit");

        private readonly string _messageStatusNoMhTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusNoIvUnitTip");

        private readonly string _messageUnsupportedDongleVersion = Locale.LoadString("PVA:Resources:IDS_UnsupportedDongleVersion");
        private readonly string _messageUnsupportedMhVersion = Locale.LoadString("PVA:Resources:IDS_UnsupportedMhVersion");
        private readonly string _messageUnequalVersions = Locale.LoadString("PVA:Resources:IDS_UnequalVersions");
        private readonly string _messageStatusBatteryVoltageNotUpdated = Locale.LoadString("PVA:Resources:IDS_MessageStatusBatteryVoltageNotUpdated");
        private readonly string _messageStatusBatteryVoltageNotUpdatedTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusBatteryVoltageNotUpdatedTip");
        private readonly string _messageStatusBatteryVoltageLevel = Locale.LoadString("PVA:Resources:IDS_MessageStatusBatteryVoltageLevel");
        private readonly string _messageStatusBatteryVoltageLevelTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusBatteryVoltageLevelTip");
        private readonly string _messageStatusBatteryVoltageLevelLowTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusBatteryVoltageLevelLowTip");
        private readonly string _messageStatusHot = Locale.LoadString("PVA:Resources:IDS_MessageStatusHot");
        private readonly string _messageStatusHotTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusHotTip");
        private readonly string _messageStatusOverload = Locale.LoadString("PVA:Resources:IDS_MessageStatusOverload");
        private readonly string _messageStatusOverloadTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusOverloadTip");
        private readonly string _messageStatusLowBattery = Locale.LoadString("PVA:Resources:IDS_MessageStatusLowBattery");
        private readonly string _messageStatusLowBatteryTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusLowBatteryTip");
        private readonly string _messageStatusVoltageExceeded = Locale.LoadString("PVA:Resources:IDS_MessageStatusVoltageExceeded");
        private readonly string _messageStatusVoltageExceededTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusVoltageExceededTip");
        private readonly string _messageStatusCurrentExceeded = Locale.LoadString("PVA:Resources:IDS_MessageStatusCurrentExceeded");
        private readonly string _messageStatusCurrentExceededTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusCurrentExceededTip");
        private readonly string _messageStatusPaused = Locale.LoadString("PVA:Resources:IDS_MessageStatusPaused");
        private readonly string _messageStatusPausedTip = Locale.LoadString("PVA:Resources:IDS_MessageStatusPausedTip");
        private readonly string _messageStatusReady = Locale.LoadString("PVA:Resources:IDS_MessageStatusReady");
        private readonly string _messageStatusReadyTip = Locale.FormatString("PVA:Resources:IDS_MessageStatusReadyTip", Locale.LoadString("PVA:Resources:IDS_SweepNow"));

        /// <summary>
        /// CreateStatusWindow appends this text after each overload, low battery, voltage, current
        /// and pause message.
        /// </summary>
        private readonly string _messageElectricalShockWarning = Locale.LoadString("PVA:Resources:IDS_ElectricalShockWarning");

        /// <summary>
        /// Measurement is assigned and observed before InitializeComponent, so it is already
        /// non-null when the XAML content is created. OwnerWindowService receives this window only
        /// after the visual tree exists.
        /// </summary>
        public MainWindow()
        {
            _uiDispatcher=Dispatcher.CurrentDispatcher;
            
            Measurement = App.Current.Controller.Measurement;
            Measurement.PropertyChanged += MeasurementPropertyChanged;

            App.Current.BindAppCommandsToWindow(this);
            InitializeComponent();

            OwnerWindowService.MainWindow = this;

            Loaded += MainWindow_Loaded;
            App.Current.Controller.PropertyChanged += ControllerPropertyChanged;
            // MeasurementDone is reached only through this subscription, via
            // OnMeasurementFinished.
            App.Current.Controller.Measurement.OnFinishedMeasurement += OnMeasurementFinished;
            PvTreeSelectedPanelDisplayed = false;

            // This timer is the fallback for a sweep that never reports back. After 10 seconds,
            // OnSweepTimeout restores the idle cursor and flag.
            _sweepTimeoutTimer = new DispatcherTimer();
            _sweepTimeoutTimer.Tick += OnSweepTimeout;
            _sweepTimeoutTimer.Interval = TimeSpan.FromSeconds(10);
        }

        public Measurement Measurement { get; private set; }

        /// <summary>
        /// Invoke is synchronous, so whoever raises the event waits until MeasurementDone has
        /// finished on the UI thread, including any warning dialog the user must answer.
        /// </summary>
        private void OnMeasurementFinished(Measurement sender, Measurement.MeasurementSnapshot snapshot)
        {
            _uiDispatcher.Invoke(new Action<Measurement.MeasurementSnapshot>(MeasurementDone), snapshot);
        }

        /// <summary>
        /// A null snapshot only clears the project's active measurement. With a project loaded, a
        /// non-null snapshot may trigger a missing-sensor warning whose answer decides whether the
        /// trace is kept or discarded. A kept trace goes to history, and the save panel opens if an
        /// active measurement is present afterwards. Without a project, a non-null snapshot is
        /// neither stored nor cleared here. Every path ends by stopping the timeout timer and
        /// leaving the busy state.
        /// </summary>
        private void MeasurementDone(Measurement.MeasurementSnapshot snapshot)
        {
            if (snapshot == null)
            {
                if (App.Current.Controller.PvaPcProjectZip != null)
                {
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement = null;
                }
            }
            else
            {
                if (App.Current.Controller.PvaPcProjectZip != null)
                {
                    // Clears the wait cursor set by SweepButtonClick before any modal warning can
                    // appear.
                    Mouse.OverrideCursor = null;
                    bool fContinue = true;
                    if (!_doNotWarnAgainForNoSensor)
                    {
                        // Example: irradiance present and temperature absent selects the
                        // temperature-only text. Both absent selects the combined text. Both
                        // present skips the warning and fContinue stays true.
                        if (!snapshot.IrradianceSensorPresent || !snapshot.TemperatureSensorPresent)
                        {
                            string sensorMissingText;
                            if (((!snapshot.IrradianceSensorPresent) && (!snapshot.TemperatureSensorPresent)))
                            {
                                sensorMissingText =
                                    Locale.LoadString("PVA:Resources:IDS_WirelessSensorKitNotAvail");
                            }
                            else if (!snapshot.IrradianceSensorPresent)
                            {
                                sensorMissingText =
                                    Locale.LoadString("PVA:Resources:IDS_WirelessSensorKitIrradianceNotAvail");
                            }
                            else
                            {
                                sensorMissingText =
                                    Locale.LoadString("PVA:Resources:IDS_WirelessSensorKitTemperatureNotAvail");
                            }
                            // The boolean result becomes fContinue. The two resource ids label the
                            // buttons, and the last argument writes the do-not-warn checkbox
                            // straight into _doNotWarnAgainForNoSensor.
                            fContinue = MessageBox.Show(sensorMissingText, Locale.LoadString("PVA:Resources:IDS_Warning"),
                                                        MessageBox.ButtonStyle.YesNo, MessageBox.MessageBoxIcon.Warning,                                                        
                                                        "PVA:Resources:IDS_StoreIvDataWithoutSensorData", "PVA:Resources:IDS_DiscardTrace", true,
                                                        Locale.LoadString("PVA:Resources:IDS_DoNotWarnAgainForSession"),
                                                        out _doNotWarnAgainForNoSensor);

                        }
                    }
                    if (fContinue)           
                    {
                        App.Current.Controller.AddMeasuremenToHistory(snapshot);
                        // History is updated first. The save panel opens only if the project holds
                        // an active measurement after that call.
                        if ((App.Current.Controller.PvaPcProjectZip != null) && (App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement != null))
                        {                                                
                            SaveMeasurementClick();
                        }                        
                    }
                    else
                    {
                        // Discarding clears the hardware measurement's stored trace, and nothing
                        // is added to history.
                        App.Current.Controller.Measurement.MhMeasurement.ClearMeasurement();
                    }
                }
            }
            // Runs for null and non-null snapshots alike, so the window always returns to the idle
            // cursor and flag once a sweep reports back.
            _sweepTimeoutTimer.Stop();
            Mouse.OverrideCursor = null;
            NoMeasurementProgress = true;
        }

        /// <summary>
        /// Reacts to three controller properties. Setting a project zip rebuilds the shared tree
        /// view model from that project's design tree and module definition. A SystemSettings
        /// change closes the tree panel and refreshes the active measurement.
        /// NewProjectCreatedOrLoaded subscribes to the project's measure manager and recomputes the
        /// model at once.
        /// </summary>
        private void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PvaPcProjectZip" && App.Current.Controller.PvaPcProjectZip != null)
            {
                var pvDesignViewModel = new PvDesignViewModel(App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting.PvDesignTree,
                    App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting.KivaModuleDefinition);

                _sharedPvDesignTreeViewModel = new PvDesignTreeWizardViewModel(pvDesignViewModel, true, App.Current.Controller.PvaPcProjectZip.MeasureManager);
                _sharedPvDesignTreeViewModel.CheckActiveMeasurement();
                 }
            if (e.PropertyName == "SystemSettings")
            {
                InvokeReversePvTreeSelectStoryBoard();
                // Dereferences PvaPcProjectZip without a check, so this branch requires a loaded
                // project whenever SystemSettings changes.
                App.Current.Controller.PvaPcProjectZip.MeasureManager.UpdateActiveMeasurement();
            }
            if (e.PropertyName == "NewProjectCreatedOrLoaded")
            {
                // Subscribes once for each creation or load event. The handler forwards only
                // ActiveMeasurement changes to ActiveMeasurementPropChanged.
                App.Current.Controller.PvaPcProjectZip.MeasureManager.PropertyChanged
                    += MeasureManager_PropertyChanged;
                // Runs once immediately, so the model matches whatever active measurement the new
                // project starts with.
                ActiveMeasurementPropChanged();
                // Drops the remembered nodes, so the next save or load panel opens without a
                // pre-selection carried over from an earlier project.
                _lastLocation = null;
            }
        }

        void MeasureManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveMeasurement")
            {
                ActiveMeasurementPropChanged();
            }
        }

        /// <summary>
        /// Rebuilds the performance model for the project's active measurement while
        /// SuspendAllModelCalculations is held true. For an assigned measurement, it locates the
        /// first node in the tree and makes that node's parent inverter the controller's active
        /// inverter. It builds a model only if the node set counts as a valid model, all nodes
        /// share one wire gauge and one wire length, and the module manufacturer is defined. Each
        /// failed check resets the model instead. An unassigned measurement resets the model and
        /// clears the active inverter.
        /// </summary>
        private void ActiveMeasurementPropChanged()
        {
            PerformanceModel.SuspendAllModelCalculations = true;
            if (App.Current.Controller.PvaPcProjectZip.MeasureManager.IsActiveMeasurementAssigned())
            {
                // Only the path of Nodes[0] is looked up, so the inverter of the first node serves
                // for the whole node set.
                var item = _sharedPvDesignTreeViewModel.FindHierarchicalItemFromPathViewModel(
                    _sharedPvDesignTreeViewModel.TreeElements,
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Nodes[0].Path);
                var parentInverter = _sharedPvDesignTreeViewModel.GetInverterDefinition(item.GetParentInverter().Id);

                App.Current.Controller.ActiveInverter = parentInverter.ToPvInverterDefinitionType();
                // PvDesignModelCounter derives the layout from the node set. Its
                // NumModulesInFirstString and NumStringsInParallel are copied into the design
                // settings further down.
                var modelCounter = new PvDesignModelCounter().Run(
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Nodes);
                // The early returns in this method skip UpdateCurrentMeasurement, which has no model
                // to feed after a reset; each clears SuspendAllModelCalculations first.
                if (!modelCounter.IsValidForPerformanceModel())
                {
                    // ResetPerformanceModel receives true on this path and for mismatched wiring,
                    // but false for an undefined manufacturer or an unassigned measurement.
                    App.Current.Controller.ResetPerformanceModel(true);
                    PerformanceModel.SuspendAllModelCalculations = false;
                    return;
                }
                
                var selectedTreeItems =
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Nodes
                        .Cast<HierarchicalItemViewModel>().ToList();
                // Every node is compared against the first one. Example: gauges 10, 10 and 12 make
                // allWireGaugesSame false and reset the model. A single selected node always
                // passes both checks.
                bool allWireGaugesSame = selectedTreeItems.All(x => x.SystemNodeViewModel.WireGauge == selectedTreeItems[0].SystemNodeViewModel.WireGauge);
                bool allWireLengthsSame =
                    selectedTreeItems.All(x => x.SystemNodeViewModel.WireLength == selectedTreeItems[0].SystemNodeViewModel.WireLength);
                if (!allWireGaugesSame || !allWireLengthsSame)
                {
                    App.Current.Controller.ResetPerformanceModel(true);
                    PerformanceModel.SuspendAllModelCalculations = false;
                    return;

                }


                // A project whose module definition still carries the wizard's
                // undefined-manufacturer marker gets no model.
                if (App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting.KivaModuleDefinition.Manufacturer ==
                    PvDesignTreeWizardViewModel.UndefinedModuleManufacturer)
                {
                    App.Current.Controller.ResetPerformanceModel(false);
                    PerformanceModel.SuspendAllModelCalculations = false;
                    return;
                }
                // The design settings are filled with the counted layout and the shared gauge and
                // length before CreatePerformanceModel runs.
                App.Current.Controller.SystemSettings.Design.NumModulesInString = modelCounter.NumModulesInFirstString;                    
                App.Current.Controller.SystemSettings.Design.NumStringsInParallel =
                    modelCounter.NumStringsInParallel;
                App.Current.Controller.SystemSettings.Design.WireGauge = selectedTreeItems[0].SystemNodeViewModel.WireGauge;
                App.Current.Controller.SystemSettings.Design.WireLength = selectedTreeItems[0].SystemNodeViewModel.WireLength;
                App.Current.Controller.CreatePerformanceModel();
                                
            }
            else
            {
                // No assigned nodes: the model is reset and the active inverter is cleared, and
                // execution still falls through to UpdateCurrentMeasurement.
                App.Current.Controller.ResetPerformanceModel(false);
                App.Current.Controller.ActiveInverter = null;
            }
            // Only the successful build and the unassigned path reach here. Calculations are
            // resumed before UpdateCurrentMeasurement runs.
            PerformanceModel.SuspendAllModelCalculations = false;
            App.Current.Controller.UpdateCurrentMeasurement();
        }

        /// <summary>
        /// Completes startup once the window has loaded. It closes the splash and stops right there
        /// if the installation check fails, which leaves the panel buttons unwired and the tabs
        /// uninitialized. Otherwise it selects the second tab, schedules loading a project passed
        /// on the command line, wires the tree panel buttons, and initializes the traces and table
        /// tabs.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Application.Current.MainWindow = this;
            Splasher.CloseSplash();
            if (!App.CheckInstallation())
            {
                return;
            }
            ui_mainTabCtrl.SelectedIndex = 1;

            //Loading file
            string[] args = Environment.GetCommandLineArgs();

            // GetCommandLineArgs puts the executable path at index 0, so index 1 is the first user
            // argument. Example: launching with a project path as the only argument loads that
            // file. A path that does not exist is ignored.
            if (args.Count() > 1)
            {
                string projectToLoad = args[1];
                if (System.IO.File.Exists(projectToLoad))
                {
                    // A one-shot 10 ms dispatcher timer defers loading until after Loaded has
                    // returned. The tick stops the timer before loading so it fires only once, and
                    // it clears the wait cursor that is set after the timer starts.
                    DispatcherTimer loadProjectTimer = new DispatcherTimer();

                    loadProjectTimer.Tick += (s, a) =>
                        {
                            loadProjectTimer.Stop();
                            MainWindowMenu.LoadProject(projectToLoad);                            
                            Mouse.OverrideCursor = null;
                        };
                    loadProjectTimer.Interval = TimeSpan.FromMilliseconds(10);
                    loadProjectTimer.Start();
                    Mouse.OverrideCursor = Cursors.Wait;
                }

            }

            ui_pvTreePanel.ui_closeBtn.Click += ui_closeBtn_Click;
            ui_pvTreePanel.ui_assignOnlyBtn.Click += ui_assignOnlyBtn_Click;
            ui_pvTreePanel.ui_assignAnSaveBtn.Click += ui_assignAnSaveBtn_Click;
            // One zero-height environment input panel and one traces view model are created here,
            // and both tabs receive the same instances.
            Controls.EnvInputPanel ttttu = new Controls.EnvInputPanel()
                                               {
                                                   Height =0,
                                                   HorizontalAlignment = HorizontalAlignment.Stretch,
                                                   VerticalAlignment = VerticalAlignment.Stretch,
                                                   Margin = new Thickness(0),
                                                   BorderThickness = new Thickness(0)
                                               };
            MainWindowTracesViewModel mainWindowTracesViewModel = new MainWindowTracesViewModel();
            ui_tracesTab.Init(ttttu, mainWindowTracesViewModel);
            ui_tableTab.Init(ttttu, mainWindowTracesViewModel);

        }


        /// <summary>
        /// Closes the debug window if it is open and stops any measurement. The UI thread blocks
        /// for 250 ms after each of these steps before the base closing logic runs. The base call
        /// can still cancel the close through e.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (App.Current.DebugWindow != null)
            {
                App.Current.DebugWindow.Close();
                Thread.Sleep(250);
            }
            // StopMeasurement is called whether or not a sweep is running.
            App.Current.Controller.StopMeasurement();
            Thread.Sleep(250);
            base.OnClosing(e);
        }

        private void StatusButtonClick(object sender, RoutedEventArgs e)
        {
            ShowStatusWindow();
        }

        /// <summary>
        /// Reads the dongle presence and version, the hardware status and version, and the last
        /// battery reading with its time. CreateStatusWindow returns null while measuring or when
        /// daylight is present, and in that case no window is shown.
        /// </summary>
        public void ShowStatusWindow()
        {
            var statusWindow = CreateStatusWindow( Measurement.MhMeasurement.Dongle.IsPresent, 
                Measurement.MhMeasurement.Dongle.Version, Measurement.MhMeasurement.CurrentMhStatus, Measurement.MhMeasurement.MhVersion,
                Measurement.MhMeasurement.LastBatteryVoltageReading, Measurement.MhMeasurement.LastBatteryVoltageReadingTime);
            if (statusWindow != null)
            {
                statusWindow.ShowDialog();
            }
        }

        /// <summary>
        /// Enters the busy state with a wait cursor and NoMeasurementProgress false, closes the
        /// tree panel and clears the project's active measurement. It applies the calibration
        /// factor and temperature offset from user settings and starts the sweep. The result
        /// arrives through OnMeasurementFinished, and the 10 second timer covers the case where it
        /// never does.
        /// </summary>
        private void SweepButtonClick(object sender, RoutedEventArgs e)
        {                        
            
                Mouse.OverrideCursor = Cursors.Wait;
                InvokeReversePvTreeSelectStoryBoard();
                NoMeasurementProgress = false;
                if (App.Current.Controller.PvaPcProjectZip != null)
                {
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement = null;
                }
                // Live sweeps take calibration from application settings, whereas
                // LoadMeasurementClick applies the values stored in the loaded trace.
                App.Current.Controller.Measurement.SetIrradianceCalFactor(Settings.Default.IrradianceSensorCalibrationFactor);
                App.Current.Controller.Measurement.SetTemperatureOffset(Settings.Default.TemperatureSensorOffset);
                Measurement.MhMeasurement.Measure();
                _sweepTimeoutTimer.Start(); 
            }

        DispatcherTimer _sweepTimeoutTimer = new DispatcherTimer();

        /// <summary>
        /// Only restores the idle cursor and flag. The measurement itself is untouched, so a late
        /// finished event still runs MeasurementDone normally.
        /// </summary>
        private void OnSweepTimeout(object s, EventArgs a)
        {
            _sweepTimeoutTimer.Stop();
            Mouse.OverrideCursor = null;
            NoMeasurementProgress = true;
        }
        /// <summary>
        /// The help button opens the same status window as the status button.
        /// </summary>
        private void HelpButtonClick(object sender, RoutedEventArgs e)
        {
            StatusButtonClick(sender, e);
        }

        /// <summary>
        /// Works as a toggle: an open panel is simply closed. With no project, no active
        /// measurement, or a measurement not yet saved to the project file, the save flow runs,
        /// which may first offer to create a project. A saved measurement goes to the reassign
        /// flow. The pending-note flag is set afterwards, so closing the panel later without
        /// assigning still applies an edited note.
        /// </summary>
        private void SaveReassingMeasurementClick(object sender, RoutedEventArgs e)
        {
            if (PvTreeSelectedPanelDisplayed)
            {
                InvokeReversePvTreeSelectStoryBoard();
                return;
            }

            if ((App.Current.Controller.PvaPcProjectZip == null) || (App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement == null) || (!App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.IsSavedToProjectFile()))
            {
                SaveMeasurementClick();
            }
            else
            {
                ReassignMeasurementClick();
            }
            _activeMeasurementtNoteUpdatePending = true;
        }

        /// <summary>
        /// Opens the panel in reassign mode, with the active measurement's note as the initial note
        /// and its nodes as the initial selection. It relies on SaveReassingMeasurementClick having
        /// confirmed that a project and a saved active measurement exist.
        /// </summary>
        private void ReassignMeasurementClick()
        {
            ui_pvTreePanel.ActiveMode = SelectPvDesignTreePanel.Mode.ReassignMeasurement;
            var selectPvDesignTreeViewModel =
                new SelectPvDesignTreeViewModel(_sharedPvDesignTreeViewModel, true, false,
                                                false);
            _sharedPvDesignTreeViewModel.UpdatePvDesignTreeNames();
            selectPvDesignTreeViewModel.InitialNote = App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Note;
            selectPvDesignTreeViewModel.SetInitialSelection(App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Nodes);
            ui_pvTreePanel.DataContext = selectPvDesignTreeViewModel;
            InvokePvTreeSelectStoryBoard();
        }

        /// <summary>
        /// Refuses to open while any hazard bit is set in the hardware status, using the same mask
        /// CreateStatusWindow treats as a warning state. It also refuses when the panel is already
        /// open. Either refusal leaves PvTreeSelectedPanelDisplayed unchanged.
        /// </summary>
        private void InvokePvTreeSelectStoryBoard()
        {
            if ((Measurement.MhMeasurement.CurrentMhStatus & (MhMeasurement.MhStatus.Hot | MhMeasurement.MhStatus.OverloadConditionDetected | MhMeasurement.MhStatus.BatteryLowDetected | MhMeasurement.MhStatus.CurrentExceeded | MhMeasurement.MhStatus.HardwareError | MhMeasurement.MhStatus.VoltageExceeded)) != 0) return;
            if (PvTreeSelectedPanelDisplayed) return;
            if (_selectPvTreeStoryboard == null)
            {
                // Example: Width goes from 0 to 350 over 0.25 seconds.
                _selectPanelAnimation = new DoubleAnimation
                {
                    From = 0,
                    To = 350,
                    Duration = new Duration(TimeSpan.FromSeconds(0.25))
                };
                Storyboard.SetTarget(_selectPanelAnimation, ui_pvTreePanel);
                Storyboard.SetTargetProperty(_selectPanelAnimation, new PropertyPath(WidthProperty));

                _selectPvTreeStoryboard = new Storyboard();
                _selectPvTreeStoryboard.Children.Add(_selectPanelAnimation);
            }
            _selectPvTreeStoryboard.Begin();

            PvTreeSelectedPanelDisplayed = true;
        }

        /// <summary>
        /// Width is set to 0 directly before the 350-to-0 storyboard begins. After the flag flips
        /// to closed, a pending note edit is applied through UpdateActiveMeasurementNote, which
        /// reads the panel's current view model.
        /// </summary>
        private void InvokeReversePvTreeSelectStoryBoard()
        {
            if (!PvTreeSelectedPanelDisplayed)
                return;

            ui_pvTreePanel.Width = 0;
            if (_reverseSelectPvTreeStoryboard == null)
            {
                _reverseSelectPanelAnimation = new DoubleAnimation
                {
                    To = 0,
                    From = 350,
                    Duration = new Duration(TimeSpan.FromSeconds(0.25))
                };
                Storyboard.SetTarget(_reverseSelectPanelAnimation, ui_pvTreePanel);
                Storyboard.SetTargetProperty(_reverseSelectPanelAnimation, new PropertyPath(WidthProperty));

                _reverseSelectPvTreeStoryboard = new Storyboard();
                _reverseSelectPvTreeStoryboard.Children.Add(_reverseSelectPanelAnimation);
            }
            _reverseSelectPvTreeStoryboard.Begin();
            PvTreeSelectedPanelDisplayed = false;
            if (_activeMeasurementtNoteUpdatePending)
            {
                UpdateActiveMeasurementNote();
            }
            // Cleared on every close, so a pending note is applied at most once for each opening
            // of the panel.
            _activeMeasurementtNoteUpdatePending = false;
        }
        /// <summary>
        /// With no project, it asks whether to create one, runs the new-project wizard and saves
        /// the current snapshot into the new project; refusing at either step aborts. With an
        /// active measurement, it then opens the panel in save mode, pre-selecting the last used
        /// location. A measurement assigned to nodes but not yet written to the project file also
        /// gets the save/reassign option and its own nodes as the initial selection.
        /// </summary>
        private void SaveMeasurementClick()
        {
            bool fCreateNewProject;
            if (App.Current.Controller.PvaPcProjectZip == null)
            {
                fCreateNewProject =
                    MessageBox.Show(Locale.LoadString("PVA:Resources:IDS_InOrderToSaveMeasurementProjectNeedsToBeCreatedWouldYouLike"), string.Empty, MessageBox.ButtonStyle.YesNo, MessageBox.MessageBoxIcon.Question);
                if (!fCreateNewProject)
                {
                    return;
                }
                fCreateNewProject = ProjectSuperWizardManager.ShowNewProjectDialog(this, App.Current.DefaultValueService);
                if (!fCreateNewProject)
                {
                    return;
                }
                // Assumes that ShowNewProjectDialog returning true leaves PvaPcProjectZip set.
                App.Current.Controller.PvaPcProjectZip.SaveSnapshot(App.Current.Controller.Measurement.CurrentMeasurementSnapshot);
            }
            if (App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement == null) return;

            // Example: a measurement that is assigned and unsaved gives true, while one already
            // saved, or one not assigned, gives false.
            bool saveReassignToProjectFile = App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.IsAssigned()
                                             && !App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.IsSavedToProjectFile();
            ui_pvTreePanel.ActiveMode = SelectPvDesignTreePanel.Mode.SaveMeasurement;
            var selectPvDesignTreeViewModel =
                new SelectPvDesignTreeViewModel(_sharedPvDesignTreeViewModel, true, false,
                                                saveReassignToProjectFile);
            _sharedPvDesignTreeViewModel.UpdatePvDesignTreeNames();
            
            selectPvDesignTreeViewModel.SetPreSelection(_lastLocation);
            ui_pvTreePanel.DataContext = selectPvDesignTreeViewModel;
            selectPvDesignTreeViewModel.InitialNote = App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Note;
            if (saveReassignToProjectFile)
            {
                selectPvDesignTreeViewModel.SetInitialSelection(App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Nodes);
            }
            InvokePvTreeSelectStoryBoard();
        }

        private void ui_closeBtn_Click(object sender, RoutedEventArgs e)
        {
            InvokeReversePvTreeSelectStoryBoard();
        }

        /// <summary>
        /// The panel's ActiveMode, set by the flow that opened it, picks the action. Reassign mode
        /// rewrites the saved node set, and save mode assigns the trace and writes it to the
        /// project file. The pending-note flag is cleared before closing, so the close does not
        /// apply the note again.
        /// </summary>
        private void ui_assignAnSaveBtn_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            // Casts the DataContext that the save or reassign flow assigned. The selected items
            // are remembered, so the next save or load panel pre-selects them.
            SelectPvDesignTreeViewModel vm = ui_pvTreePanel.DataContext as SelectPvDesignTreeViewModel;
            _lastLocation = vm.SelectedItems;
            if (ui_pvTreePanel.ActiveMode == SelectPvDesignTreePanel.Mode.ReassignMeasurement)
            {
                ReassignMeasurement(vm.SelectedItems, vm.Note);
            }
            else
            {
                AssignAndSaveMeasurement(vm.SelectedItems, vm.Note, true);
            }
            _activeMeasurementtNoteUpdatePending = false;
            Mouse.OverrideCursor = null;
            InvokeReversePvTreeSelectStoryBoard();
        }

        /// <summary>
        /// Assigns the current trace to the selected nodes with saveToProjectFile false, so nothing
        /// is added to the project file. It remembers the selection and then closes the panel.
        /// </summary>
        private void ui_assignOnlyBtn_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            SelectPvDesignTreeViewModel vm =
                ui_pvTreePanel.DataContext as SelectPvDesignTreeViewModel;
            _lastLocation = vm.SelectedItems;
            AssignAndSaveMeasurement(vm.SelectedItems, vm.Note, false);
            Mouse.OverrideCursor = null;
            InvokeReversePvTreeSelectStoryBoard();
        }

        /// <summary>
        /// Runs when the panel closes after SaveReassingMeasurementClick without an assign-and-save
        /// press. A note equal to the initial note changes nothing. A measurement saved to the file
        /// is rewritten through ReassignMeasurement, an assigned one is reassigned without saving,
        /// and an unassigned one only has its Note replaced.
        /// </summary>
        private void UpdateActiveMeasurementNote()
        {
            var vm = ui_pvTreePanel.DataContext as SelectPvDesignTreeViewModel;
            if (vm.InitialNote != vm.Note)
            {
                if (App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.IsSavedToProjectFile())
                {
                    ReassignMeasurement(vm.SelectedItems, vm.Note);
                    return;
                }
                if (App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.IsAssigned())
                {
                    AssignAndSaveMeasurement(vm.SelectedItems, vm.Note, false);
                    return;
                }
                App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Note = vm.Note;
            }

        }

        /// <summary>
        /// Loads a stored measurement back through the hardware measurement path. After the user
        /// confirms a choice, emulated dongle records are built from the stored trace data. Date,
        /// raw irradiance, temperature, calibration factor and offset are applied as overrides, and
        /// LoadMeasure feeds the records in. Environment settings are then synced from the trace
        /// and installed as the new active measurement. Cancelling changes only the panel state and
        /// the dialog's DataContext.
        /// </summary>
        private void LoadMeasurementClick(object sender, RoutedEventArgs e)
        {
            InvokeReversePvTreeSelectStoryBoard();
            if (App.Current.Controller.PvaPcProjectZip == null) return;
            var loadMeasurementViewModel =
                new LoadMeasurementViewModel(App.Current.Controller.PvaPcProjectZip.MeasureManager.MeasurementMap,
                                             _sharedPvDesignTreeViewModel);
            _sharedPvDesignTreeViewModel.UpdatePvDesignTreeNames();
            loadMeasurementViewModel.SetPreSelection(_lastLocation);

            _loadMeasurementWindow.DataContext = loadMeasurementViewModel;

            _loadMeasurementWindow.Owner = this;
            _loadMeasurementWindow.ShowDialog();
            if (_loadMeasurementWindow.IsOk)
            {
                Mouse.OverrideCursor = Cursors.Wait;
                var selectedMeasurement = loadMeasurementViewModel.SelectedMeasurement;
                // The loaded measurement's nodes become the remembered location for the next save
                // or load panel.
                _lastLocation = selectedMeasurement.Nodes;
                MeasurementMhDongleRecord measurementMhDongleRecord =
                    EmulationMh.CreateMeasurementRecord(selectedMeasurement.Measurement.TraceData);
                ConversionFactorsMhDongleRecord conversionFactorsMhDongleRecord =
                    EmulationMh.CreateConversionFactorsRecord(selectedMeasurement.Measurement.TraceData);
                MhMeasurement mhMeasurement =
                    App.Current.Controller.Measurement.MhMeasurement;

                App.Current.Controller.Measurement.SetDateTimeEmuOverride(selectedMeasurement.Measurement.MeasDate);
                // Irradiance is overridden with the uncalibrated stored value, while the stored
                // calibration factor is applied next to it.
                App.Current.Controller.Measurement.SetIrradianceEmuOverride(selectedMeasurement.Measurement.TraceData.MeasuredIrradianceNoCal);
                App.Current.Controller.Measurement.SetTemperatureEmuOverride(selectedMeasurement.Measurement.TraceData.MeasuredPvTemperature);
                App.Current.Controller.Measurement.SetIrradianceCalFactor(selectedMeasurement.Measurement.TraceData.IrradianceCalFactor);
                App.Current.Controller.Measurement.SetTemperatureOffset(selectedMeasurement.Measurement.TraceData.TemperatureOffset);
                mhMeasurement.LoadMeasure(conversionFactorsMhDongleRecord, measurementMhDongleRecord);
                App.Current.Controller.Measurement.SetDateTimeEmuOverride(null);
                // The date override is always cleared after LoadMeasure. The irradiance and
                // temperature overrides are cleared only when the trace holds a measured value, so
                // they stay in effect when it does not.
                if (selectedMeasurement.Measurement.TraceData.MeasuredIrradiance.HasValue)
                {
                    App.Current.Controller.Measurement.SetIrradianceEmuOverride(null);
                }
                if (selectedMeasurement.Measurement.TraceData.MeasuredPvTemperature.HasValue)
                {
                    App.Current.Controller.Measurement.SetTemperatureEmuOverride(null);
                }
                SyncEnvTraceDataWithSettings(selectedMeasurement.Measurement.TraceData);
                App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement = new
                   ActiveMeasurement(selectedMeasurement.Measurement.MeasDate, selectedMeasurement.Measurement.TraceData, selectedMeasurement.Nodes, selectedMeasurement.Measurement.TraceData.PvMeasurementNote, true);
                 Mouse.OverrideCursor = null;
               
            }
            // Cleared whether or not the user confirmed, so the reused dialog does not keep the
            // previous view model.
            _loadMeasurementWindow.DataContext = null;
        }

        /// <summary>
        /// Rewrites the active measurement's node assignment in the project. It gives the
        /// measurement fresh trace data from Utils.GetTraceData with the new note and the
        /// measurement's own timestamp, then deletes the stored entry for each node in toDelete and
        /// adds one for each node in toAdd. The active measurement is replaced by one that lists
        /// only the new nodes and passes true as its last argument.
        /// </summary>
        private void ReassignMeasurement(List<HierarchicalItemViewModel> after, string newNote)
        {

            List<HierarchicalItemViewModel> before =
                App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.Nodes.Cast<HierarchicalItemViewModel>().ToList();
            var measuresManager = App.Current.Controller.PvaPcProjectZip.MeasureManager;
            List<HierarchicalItemViewModel> maintained = new List<HierarchicalItemViewModel>();
            // The original DateTime is written into the new trace data, and the deletes below are
            // keyed by that same unchanged timestamp.
            measuresManager.ActiveMeasurement.TraceData = Utils.Utils.GetTraceData();
            measuresManager.ActiveMeasurement.Note = newNote;
            measuresManager.ActiveMeasurement.TraceData.PvMeasurementNote = newNote;
            measuresManager.ActiveMeasurement.TraceData.DateTime =
                    measuresManager.ActiveMeasurement.DateTime;
            // maintained is still empty when both differences are taken. Example: before {A, B}
            // and after {B, C} give toDelete {A, B} and toAdd {B, C}.
            List<HierarchicalItemViewModel> toDelete = before.Except(maintained).ToList();
            List<HierarchicalItemViewModel> toAdd = after.Except(maintained).ToList();


            foreach (HierarchicalItemViewModel item in toDelete)
            {
                var measureStore = item as IMeasureStore;
                App.Current.Controller.PvaPcProjectZip.MeasureManager.DeleteMeasurement(measuresManager.ActiveMeasurement.DateTime,
                                                              measureStore.NodeId);
            }
            foreach (HierarchicalItemViewModel item in toAdd)
            {
                var measureStore = item as IMeasureStore;

                App.Current.Controller.PvaPcProjectZip.MeasureManager.AddMeasurement(
                    measuresManager.ActiveMeasurement.TraceData, measureStore.NodeId, item.Path);

            }

            toAdd.ForEach(maintained.Add);
            measuresManager.ActiveMeasurement = new
               ActiveMeasurement(measuresManager.ActiveMeasurement.DateTime, measuresManager.ActiveMeasurement.TraceData, maintained.Cast<INodePath>().ToList(), measuresManager.ActiveMeasurement.TraceData.PvMeasurementNote, true);


        }

        /// <summary>
        /// Builds one trace carrying the note and, when saveToProjectFile is true, adds it to the
        /// project under each selected node's id. With at least one node selected, it syncs
        /// settings from the trace and installs a new active measurement listing the nodes ordered
        /// by Index1, flagged with saveToProjectFile. Any exception is shown in an error box
        /// instead of propagating, and the steps after the failure are skipped.
        /// </summary>
        private void AssignAndSaveMeasurement(List<HierarchicalItemViewModel> elementsToSave, string note, bool saveToProjectFile)
        {
            try
            {
                
                TraceData td = Utils.Utils.GetTraceData();
                td.PvMeasurementNote = note;
                string nodeId;
                
                foreach (HierarchicalItemViewModel element in elementsToSave)
                {
                    // The id comes from the aggregated view model behind a string, combiner or
                    // module tree item. Any other element type keeps an empty id.
                    nodeId = string.Empty;
                    if (element is PvStringTreeViewModel)
                    {
                        var stringTreeViewModel = element as PvStringTreeViewModel; 
                        nodeId = ((IMeasureStore)stringTreeViewModel.AggregatedViewModel).NodeId;
                    }

                    if (element is PvCombinerTreeViewModel)
                    {
                        var combinerViewModel = element as PvCombinerTreeViewModel;
                        nodeId = ((IMeasureStore)combinerViewModel.AggregatedViewModel).NodeId;
                    }

                    if (element is PvModuleTreeViewModel)
                    {
                        var moduleViewModel = element as PvModuleTreeViewModel;
                        nodeId = ((IMeasureStore)moduleViewModel.AggregatedViewModel).NodeId;
                    }
                    if (saveToProjectFile)
                    {
                        App.Current.Controller.PvaPcProjectZip.MeasureManager.AddMeasurement(
                        td,
                        nodeId, element.Path);
                    }


                }
                // An empty selection leaves the active measurement and settings unchanged.
                if (elementsToSave.Count > 0)
                {
                    SyncEnvTraceDataWithSettings(td);
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement = new ActiveMeasurement(
                        td.DateTime,
                        td,
                        elementsToSave.Select(x => x as INodePath).OrderBy(y => y.Index1).ToList<INodePath>(), td.PvMeasurementNote, saveToProjectFile);
                }
            }
            catch(Exception ex)
            {
                // The error box shows only the exception's message text.
                MessageBox.Show(ex.Message, Locale.FormatString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies a trace's environment inputs into system settings while model calculation is
        /// suspended. For both irradiance and temperature, the source falls back to Manual when the
        /// trace has no method, or when the method is Measured but no measured value is stored.
        /// Manual values, calibration factor and offset are copied only when present, and otherwise
        /// the existing settings stay.
        /// </summary>
        private void SyncEnvTraceDataWithSettings(TraceData td)
        {
            PerformanceModel.SuspendAllModelCalculations = true;

            PerformanceModel.InputMethod? irrMethod = td.PvSystemIrradianceMethod;
            // Example: method Measured with MeasuredIrradiance null selects Manual. Measured with
            // a stored value keeps Measured, and Manual stays Manual.
            if (!irrMethod.HasValue)
            {
                App.Current.Controller.SystemSettings.Sensors.IrradianceSource = PerformanceModel.InputMethod.Manual;
            }
            else if ((irrMethod == PerformanceModel.InputMethod.Measured) && (!td.MeasuredIrradiance.HasValue))
            {
                App.Current.Controller.SystemSettings.Sensors.IrradianceSource = PerformanceModel.InputMethod.Manual;
            }
            else
            {
                App.Current.Controller.SystemSettings.Sensors.IrradianceSource = irrMethod.Value;
            }

            double? manualIrradiance = td.ManualIrradiance;

            if (manualIrradiance.HasValue)
            {
                App.Current.Controller.SystemSettings.Sensors.Irradiance = td.ManualIrradiance.Value;
            }

            double? irradianceCalFactor = td.IrradianceCalFactor;
            if (irradianceCalFactor.HasValue)
            {
                App.Current.Controller.ActiveIrradianceCalibrationFactor = td.IrradianceCalFactor.Value;
            }

            double? temperatureOffset = td.TemperatureOffset;
            if (temperatureOffset.HasValue)
            {
                App.Current.Controller.ActiveTemperatureOffset = td.TemperatureOffset.Value;
            }

            PerformanceModel.InputMethod? tempMethod = td.PvSystemTemperatureMethod;
            if (!tempMethod.HasValue)
            {
                App.Current.Controller.SystemSettings.Sensors.TemperatureSource = PerformanceModel.InputMethod.Manual;
            }
            else if ((tempMethod == PerformanceModel.InputMethod.Measured) && (!td.MeasuredPvTemperature.HasValue))
            {
                App.Current.Controller.SystemSettings.Sensors.TemperatureSource = PerformanceModel.InputMethod.Manual;
            }
            else
            {
                App.Current.Controller.SystemSettings.Sensors.TemperatureSource = tempMethod.Value;
            }

            double? manualTemperature = td.ManualPvTemperature;
            if (manualTemperature.HasValue)
            {
                App.Current.Controller.SystemSettings.Sensors.PvTemperature = td.ManualPvTemperature.Value;
            }

            // All settings are written before UpdateSettingsCaluclations runs, and calculations
            // are resumed only afterwards.
            App.Current.Controller.UpdateSettingsCaluclations();
            PerformanceModel.SuspendAllModelCalculations = false;
        }

        private void MeasurementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "CurrentMeasurementSnapshot") return;


            KivaCore.Equipment.Measurement.MeasurementSnapshot snapshot = Measurement.CurrentMeasurementSnapshot;


            if (snapshot.Isc == null)
            {
                return;
            }
        }

        /// <summary>
        /// Reuses one message window while it exists and replaces its text with the list of missing
        /// readings. Example: both flags true give the localized irradiance and temperature names
        /// joined by ", " in the template. If the window is already visible or closed, only its
        /// text changes. Otherwise it is shown modally, and the field is cleared once it closes so
        /// the next call builds a new window.
        /// </summary>
        private void ShowSensorMissingMessage(bool isIrradianceMissing, bool isTemperatureMissing)
        {
            if (_sensorMissingMessageWindow == null)
            {   
                _sensorMissingMessageWindow = new MessageWindow(this)
                {
                                   CloseButtonText = _textContinue
                               };
            }
            MessageWindow message = _sensorMissingMessageWindow;            
            var missedSensors = new List<string>();

            if (isIrradianceMissing)
                missedSensors.Add(_textIrradiance);
            if (isTemperatureMissing)
                missedSensors.Add(_textTemperature);
            message.Clear();
            message.AddMessage(String.Format(_missedSensorReading, string.Join(", ", missedSensors.ToArray())));
            if (message.IsVisible || message.IsClosed) return;
            message.ShowDialog();
            _sensorMissingMessageWindow = null;
        }

        /// <summary>
        /// Closes the sensor message only while it is visible, and forgets it so the next show
        /// creates a new window.
        /// </summary>
        private void HideSensorMissingMessage()
        {
            MessageWindow message = _sensorMissingMessageWindow;
            if (message != null && message.IsVisible)
            {
                message.Close();
                _sensorMissingMessageWindow = null;
            }
        }      

        /// <summary>
        /// Returns null while measuring or when daylight is present. Otherwise the checks run in
        /// order, and the first failure returns a window with that single message: no dongle,
        /// incompatible dongle version, no hardware connected, incompatible hardware version, then
        /// mismatched versions. Any hazard bit adds its warnings and returns. Otherwise a battery
        /// line is added, followed by either a Paused line or a Ready line.
        /// </summary>
        private MessageWindow CreateStatusWindow(bool donglePresent, Version dongleVersion, MhMeasurement.MhStatus status, Version mhVersion, double? lastBatteryVoltageReading, DateTime? lastBatteryVoltageReadingTime)

        {
            // Readings older than five minutes count as stale. The Minutes component, 5, is
            // inserted into the stale-reading tip.
            var batteryUpdateTimeout = new TimeSpan(0, 0, 5, 0);
            if ((status & MhMeasurement.MhStatus.MeasurementInProgress) == MhMeasurement.MhStatus.MeasurementInProgress
                || (status & MhMeasurement.MhStatus.DaylightPresent) ==
                MhMeasurement.MhStatus.DaylightPresent)
            {
                return null;
            }
            MessageWindow messageWindow = new MessageWindow(this) { CloseButtonText = _textContinue };

            if (!donglePresent)
            {
                return messageWindow.AddMessage(IconicMessage.MessageLevel.Information, _messageStatusNoDongle,
                    _messageStatusNoDongleTip);
            }
            if (!VersionChecker.IsCompatibleDongleVersion(dongleVersion))
            {
                return messageWindow.AddMessage(IconicMessage.MessageLevel.Information,
                    string.Format(_messageUnsupportedDongleVersion, dongleVersion, VersionChecker.MinCompatibleVersion, VersionChecker.MaxCompatibleVersion), "");
            }

            if ((status & MhMeasurement.MhStatus.MeasurementHardwareConnected) == 0)
            {
                return messageWindow.AddMessage(IconicMessage.MessageLevel.Information, _messageStatusNoMh, _messageStatusNoMhTip);
            }
            if (!VersionChecker.IsCompatibleMhVersion(mhVersion))
            {
                return messageWindow.AddMessage(IconicMessage.MessageLevel.Information,
                    string.Format(_messageUnsupportedMhVersion, mhVersion, VersionChecker.MinCompatibleVersion, VersionChecker.MaxCompatibleVersion), "");
            }
            if (!VersionChecker.IsCompatibleVersions(dongleVersion, mhVersion))
            {
                return messageWindow.AddMessage(IconicMessage.MessageLevel.Information,
                    string.Format(_messageUnequalVersions, dongleVersion, mhVersion, VersionChecker.MinCompatibleVersion, VersionChecker.MaxCompatibleVersion), "");
            }

            // Each hazard bit that is set adds its own warning, and all except Hot also add the
            // shock warning, so several bits produce several pairs of lines in one window.
            if ((status & (MhMeasurement.MhStatus.Hot | MhMeasurement.MhStatus.OverloadConditionDetected | MhMeasurement.MhStatus.BatteryLowDetected | MhMeasurement.MhStatus.CurrentExceeded | MhMeasurement.MhStatus.HardwareError | MhMeasurement.MhStatus.VoltageExceeded)) != 0)
            {
                if ((status & MhMeasurement.MhStatus.Hot) == MhMeasurement.MhStatus.Hot)
                {
                    messageWindow.AddMessage(IconicMessage.MessageLevel.Warning, _messageStatusHot, _messageStatusHotTip);
                } 
                
                if ((status & MhMeasurement.MhStatus.OverloadConditionDetected) != 0)
                {
                    messageWindow.AddMessage(IconicMessage.MessageLevel.Warning, _messageStatusOverload, _messageStatusOverloadTip).
                        AddMessage(IconicMessage.MessageLevel.Warning, _messageElectricalShockWarning, "");
                }
                if ((status & MhMeasurement.MhStatus.BatteryLowDetected) != 0)
                {
                    messageWindow.AddMessage(IconicMessage.MessageLevel.Warning, _messageStatusLowBattery, _messageStatusLowBatteryTip).
                        AddMessage(IconicMessage.MessageLevel.Warning, _messageElectricalShockWarning, "");
                }
                if ((status & MhMeasurement.MhStatus.VoltageExceeded) != 0)
                {
                    messageWindow.AddMessage(IconicMessage.MessageLevel.Warning, _messageStatusVoltageExceeded, _messageStatusVoltageExceededTip).
                        AddMessage(IconicMessage.MessageLevel.Warning, _messageElectricalShockWarning, "");
                }
                if ((status & MhMeasurement.MhStatus.CurrentExceeded) != 0)
                {
                    messageWindow.AddMessage(IconicMessage.MessageLevel.Warning, _messageStatusCurrentExceeded, _messageStatusCurrentExceededTip).
                        AddMessage(IconicMessage.MessageLevel.Warning, _messageElectricalShockWarning, "");
                }
                return messageWindow;
            }            
            // Example: a missing reading, or one taken six minutes ago, gives the not-updated
            // line. A value of 2.95 taken one minute ago is below 2.971 and gives the low-level
            // line. A value of 3.1 gives the Ok line. Both level tips format the number 2.9.
            if (!lastBatteryVoltageReading.HasValue || !lastBatteryVoltageReadingTime.HasValue || ((DateTime.Now - lastBatteryVoltageReadingTime) > batteryUpdateTimeout))
            {
                messageWindow.AddMessage(IconicMessage.MessageLevel.Information, _messageStatusBatteryVoltageNotUpdated,
                                         String.Format(_messageStatusBatteryVoltageNotUpdatedTip, batteryUpdateTimeout.Minutes));
            }
            else if ((double) lastBatteryVoltageReading < 2.971 && lastBatteryVoltageReading!=null)
            {
                messageWindow.AddMessage(IconicMessage.MessageLevel.Information,
                                         String.Format(_messageStatusBatteryVoltageLevel, lastBatteryVoltageReading.Value), String.Format(_messageStatusBatteryVoltageLevelLowTip, 2.9));
            }
            else
            {
                messageWindow.AddMessage(IconicMessage.MessageLevel.Ok,
                                         String.Format(_messageStatusBatteryVoltageLevel, lastBatteryVoltageReading.Value), String.Format(_messageStatusBatteryVoltageLevelTip, 2.9));
            }
            // A Paused status adds the shock warning and returns before the Ready line, so Ready
            // appears only when the status is not paused.
            if ((status & MhMeasurement.MhStatus.Paused) == MhMeasurement.MhStatus.Paused)
            {
                messageWindow.AddMessage(IconicMessage.MessageLevel.Information, _messageStatusPaused,
                                         _messageStatusPausedTip).AddMessage(IconicMessage.MessageLevel.Warning,
                                                                             _messageElectricalShockWarning, "");
                return messageWindow;
            }            
            messageWindow.AddMessage(IconicMessage.MessageLevel.Ok, _messageStatusReady, _messageStatusReadyTip);
            return messageWindow;

        }

        /// <summary>
        /// Switching tabs closes the tree panel, which also applies any pending note edit through
        /// InvokeReversePvTreeSelectStoryBoard.
        /// </summary>
        private void ui_mainTabCtrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            InvokeReversePvTreeSelectStoryBoard();
        }
    }
}
