/*
 * Modal dialog for editing an irradiance calibration factor and a cell temperature offset. The
 * constructor stores both starting values unchanged and copies them into two dependency properties
 * before InitializeComponent, so the XAML bindings start from them. After the dialog closes,
 * callers read IrradianceCalibrationFactor and CellTOffset. OK sets DialogResult to true, while
 * the close command closes without setting it. Two handlers set numeric ranges on the
 * DoubleTextBox controls.
 */
using System.Windows;
using PVA.Controls;

namespace PVA.Windows
{
    /// <summary>
    /// Interaction logic for MeasurementCalWindow.xaml
    /// </summary>
    public partial class MeasurementCalWindow : FrameWindow
    {
        public MeasurementCalWindow(double initialIrradianceCal, double initialTempoffset)
            : base(false)
        {
            this.InitialIrradianceCal = initialIrradianceCal;
            this.IrradianceCalibrationFactor = initialIrradianceCal;
            this.InitialTemperatureOffset = initialTempoffset;
            this.CellTOffset = initialTempoffset;
            this.InitializeComponent();
        }

        public double InitialIrradianceCal { get; internal set; }
        public double InitialTemperatureOffset { get; internal set; }

        #region Bindablable properties

        // Using a DependencyProperty as the backing store for IrradianceCalibrationFactor.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty IrradianceCalibrationFactorProperty =
            DependencyProperty.Register("IrradianceCalibrationFactor", typeof(double),
            typeof(MeasurementCalWindow), new FrameworkPropertyMetadata(double.NaN));

        /// <summary>
        /// Reads as NaN until the constructor assigns the starting value.
        /// </summary>
        public double IrradianceCalibrationFactor
        {
            get { return (double)GetValue(IrradianceCalibrationFactorProperty); }
            set { SetValue(IrradianceCalibrationFactorProperty, value); }
        }

        // Using a DependencyProperty as the backing store for CellTOffset.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty CellTOffsetProperty =
            DependencyProperty.Register("CellTOffset", typeof(double),
            typeof(MeasurementCalWindow), new FrameworkPropertyMetadata(double.NaN));

        public double CellTOffset
        {
            get { return (double)GetValue(CellTOffsetProperty); }
            set { SetValue(CellTOffsetProperty, value); }
        }
        #endregion

        #region Xaml Event handler methods

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Closing without setting DialogResult makes ShowDialog return false.
        /// </summary>
        private void CloseCommandHandler(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // A true result tells the caller to read the edited values.
            this.DialogResult = true;

            this.Close();
        }

        private void IrradianceSetMinMaxFixDoubleTextBoxBug(object sender, RoutedEventArgs e)
        {
            // The sender must be a DoubleTextBox; any other sender leaves ux null.
            Syncfusion.Windows.Shared.DoubleTextBox ux = sender as Syncfusion.Windows.Shared.DoubleTextBox;
            // Allows 100 to 1500 on this box.
            ux.MinValue = 100.0;
            ux.MaxValue = 1500.0;
        }

        private void IrradianceCalibrationFactorSetMinMaxFixDoubleTextBoxBug(object sender, RoutedEventArgs e)
        {
            Syncfusion.Windows.Shared.DoubleTextBox ux = sender as Syncfusion.Windows.Shared.DoubleTextBox;
            // Allows 20 to 40 on this box.
            ux.MinValue = 20.0;
            ux.MaxValue = 40.0;
        }

        #endregion

    }
}
