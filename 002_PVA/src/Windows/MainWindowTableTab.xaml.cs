using System;
using System.Windows;
using System.Windows.Controls;

using ManagedLocale;

using PVA.Controls;
using PVA.Project.ViewModels;

namespace PVA.Windows
{
    /// <summary>
    /// Interaction logic for MainWindowTableTab.xaml
    /// </summary>
    public partial class MainWindowTableTab : UserControl
    {
        // this user control is injected into MainWindowTableTab.xaml
        private EnvInputPanel _envPanel;
        /// <summary>
        /// Replaced by Init; this instance serves only until Init is called.
        /// </summary>
        private MainWindowTracesViewModel _viewModel = new MainWindowTracesViewModel();
        private Boolean _firstTimeLoaded = true;

        /// <summary>
        /// Constructor
        /// </summary>
        public MainWindowTableTab()
        {
            InitializeComponent();
            // Subscribed for the control's lifetime; nothing here unsubscribes.
            App.Current.Controller.PropertyChanged += ControllerPropertyChanged;
        }

        /// <summary>
        /// Sets main window table data context to the specific View Model, and sets up env/irradiance panel
        /// </summary>
        public void Init(EnvInputPanel envPanel, MainWindowTracesViewModel vm)
        {
            // Must run before the second Loaded event or a button click, since both use _envPanel
            // without a null check.
            _envPanel = envPanel;
            _viewModel = vm;
            _firstTimeLoaded = false;
        }

        /// <summary>
        /// Raised when the controller variable changes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControllerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only these two controller properties can change whether the environmental inputs may
            // stay open.
            if (e.PropertyName == "SystemSettings" || e.PropertyName == "PerformanceModel")
            {
                // Without a loaded project or its settings there is nothing to evaluate, so the
                // panel is left as it is.
                if (App.Current.Controller.PvaPcProjectZip == null || App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting == null)
                    return;

                // reverse the storyboard if needed
                if (App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting.MeasureModel == KivaCore.Physics.PerformanceModel.Model.None ||
                    App.Current.Controller.PvaPcProjectZip.MeasureManager == null ||
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement == null ||
                    !App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement.IsAssigned())
                {
                    // Collapses the inputs when no model is chosen or no assigned active
                    // measurement exists.
                    _envPanel.InvokeReverseEnvInputsStoryboard();
                }
            }
        }

        private void OnLoaded (Object sender, RoutedEventArgs e)
        {
            // A Loaded event before Init is skipped entirely: the panel is not injected and
            // DataContext stays unset until the next load.
            if (_firstTimeLoaded)
            {
                _firstTimeLoaded = false;
                return;
            }

            // inject env panel
            Grid.SetRow(_envPanel, 3);
            // The panel can have only one parent, so it is added on each load and removed again in
            // OnUnloaded.
            ui_mainGrid.Children.Add(_envPanel);

            // Data context hasn't been set if this is the first time we're here
            DataContext = _viewModel;
        }

        /// <summary>
        /// Removing the panel lets it be added again here or elsewhere after the tab reloads.
        /// </summary>
        private void OnUnloaded (Object sender, RoutedEventArgs e)
        {
            // remove env panel
            ui_mainGrid.Children.Remove(_envPanel);
        }

        private void EnvInputDisplayBtnClick (Object sender, RoutedEventArgs e)
        {
            // The view model's flag decides the direction, so the toggle follows its state rather
            // than tracking its own.
            if (_viewModel.EnvInputAreaDisplayed)
                _envPanel.InvokeReverseEnvInputsStoryboard();
            else
                _envPanel.InvokeEnvInputsStoryboard();
        }
    }
}
