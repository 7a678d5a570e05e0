namespace PVA.Windows
{
    using Controls;
    using KivaCore.Physics;
    using Lanlevio.SchemaUtils;
    using Project.ViewModels;
    using Utils;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using Syncfusion.Windows.Chart;
    using PVA.Converters;
    using PVA.Properties;

    /// <summary>
    /// Interaction logic for MainWindowTracesTab.xaml
    /// </summary>
    public partial class MainWindowTracesTab : UserControl
    {
        private EnvInputPanel _envPanel;
        private MainWindowTracesViewModel _viewModel = new MainWindowTracesViewModel();
        private bool firstTimeLoaded = true;
        private Window _parentWindow;

        public MainWindowTracesTab()
        {
            // Initialize default range values for fields Vmax and Pmax.  
            var exactDoublesToRangeConverter = ((DoublesToRangeConverter)App.Current.Resources["exactDoublesToRangeConverter"]);
            var doubleRangeConverter = ((DoublesToRangeConverter)App.Current.Resources["doublesToRangeConverter"]);
            exactDoublesToRangeConverter.SetDefault("TraceVmax", 600.0);
            doubleRangeConverter.SetDefault("TracePmax", 12000.0);
            doubleRangeConverter.SetDefault("TraceImax", 20.0);
            // Keeps the current axis upper bound at no less than 1.0, even when the range computed
            // for Imax is smaller.
            doubleRangeConverter.SetMinUpperValue("TraceImax", 1.0);

            InitializeComponent();

            // Don't like so much wiring of child viewmodel to parent viewmodel, but need to have this notification
            // for changes in application because it's set much later after this window is created
            App.Current.Controller.PropertyChanged += ControllerPropertyChanged;
        }

        /// <summary>
        /// Must be called before the second Loaded event and before any controller change, because
        /// OnLoaded, the button handler and ControllerPropertyChanged all dereference _envPanel
        /// without a null check.
        /// </summary>
        public void Init(EnvInputPanel envPanel, MainWindowTracesViewModel vm)
        {
            _envPanel = envPanel;
            _viewModel = vm;
            firstTimeLoaded = false;
        }
        
        /// <summary>
        /// Collapses the environment input panel when the project falls back to the template model
        /// or has no active measurement. Both property names share one handler.
        /// </summary>
        void ControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // only want to reverse if model becomes degradation
            // env panel will already be gone if model is template
            switch(e.PropertyName)
            {
                case "SystemSettings":
                case "PerformanceModel":
                {
                        // The project or its settings can be null while files are being closed, so
                        // nothing is done then.
                        if (PVA.App.Current.Controller.PvaPcProjectZip == null ||
                            PVA.App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting == null)
                        {
                            return; // can occur when files are closed
                        }
                        if (PVA.App.Current.Controller.PvaPcProjectZip.PvaPcProjectSetting.MeasureModel == PerformanceModel.Model.Template 
                            || App.Current.Controller.PvaPcProjectZip.MeasureManager == null
                            || App.Current.Controller.PvaPcProjectZip.MeasureManager.ActiveMeasurement == null)
                        {
                            _envPanel.InvokeReverseEnvInputsStoryboard();
                        }
                    }
                    break;
            }
        }

        private Window ParentWindow
        {
            get { return _parentWindow ?? (_parentWindow = (Window)this.FindVisualParent(typeof(Window))); }
        }

        /// <summary>
        /// A Loaded event before Init is skipped. The panel is attached and the DataContext is set
        /// only on loads after Init has supplied the panel and view model.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (firstTimeLoaded)
            {
                firstTimeLoaded = false;
                return;
            }

            // The panel is added to the grid on each load and removed on each unload, so it lives
            // in only one parent at a time.
            _envPanel.SetValue(Grid.RowProperty, 3);
            this.ui_mainGrid.Children.Add(_envPanel);
            DataContext = _viewModel;

            // Syncfusion chart by default clips its Series area so they never go beyond the axis.
            // This causes problems with the Control point on the traces tab.  Its easier to just 
            // turn off clipping than to get around it because it occurs automatically when Axis x minimum is 0 or chart.PrimaryXAxis.IsInversed is true
            var seriesContainer = chart.FindVisualChildByName<FrameworkElement>("PART_SeriesContainer");
            // The part lookup can fail if the chart template changes, so clipping is only turned
            // off when the container is found.
            if (seriesContainer != null)
                seriesContainer.ClipToBounds = false;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.ui_mainGrid.Children.Remove(_envPanel);
        }

        /// <summary>
        /// Toggles the panel: it collapses if the view model reports it as displayed, and expands
        /// otherwise.
        /// </summary>
        private void EnvInputDisplayBtnClick(object sender, RoutedEventArgs e)
        {
            if(_viewModel.EnvInputAreaDisplayed)
                _envPanel.InvokeReverseEnvInputsStoryboard();
            else
                _envPanel.InvokeEnvInputsStoryboard();
        }
    }
}
