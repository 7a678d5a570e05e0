using System.Windows;
using System.Windows.Media.Animation;
using PVA.Project.ViewModels;

namespace PVA.Controls
{
	/// <summary>
	/// Interaction logic for EnvInputPanel.xaml
	/// </summary>
	public partial class EnvInputPanel
	{
		// These hard coded values correspond with the value in App.xaml for the Height property 
		// of the Envinputpanel inside the panel controlling its animation.
		private static double _envPanelHeight = 90;

		#region Animation fields

		/// <summary>
		/// Built lazily on first use and then reused.
		/// </summary>
		private Storyboard _showEnvInputsStoryboard;
		private Storyboard _reverseShowEnvInputsStoryboard;
		private DoubleAnimation _showEnvInputsAnimation;
		private DoubleAnimation _reverseShowEnvInputsAnimation;

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="EnvInputPanel"/> class.
		/// </summary>
		public EnvInputPanel()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Invokes the env inputs storyboard.
		/// </summary>
		public void InvokeEnvInputsStoryboard()
		{
			// Check if the method has already been invoked, to avoid
			// invoking the same animation multiple times.
			var dataContext = DataContext as MainWindowTracesViewModel;
			// The EnvInputAreaDisplayed flag on the view model is the guard, so a repeated call
			// does nothing.
			if (dataContext == null || dataContext.EnvInputAreaDisplayed)
			{
				return;
			}

			if (_showEnvInputsStoryboard == null)
			{
				// Animates Height from 0 to the 90 set above over 0.25 s; both values must match
				// the height the panel is given in App.xaml.
				_showEnvInputsAnimation = new DoubleAnimation
				{
					From = 0.0,
					To = _envPanelHeight,
					Duration = new Duration(System.TimeSpan.FromSeconds(0.25))
				};
				Storyboard.SetTarget(_showEnvInputsAnimation, this);
				Storyboard.SetTargetProperty(_showEnvInputsAnimation, new PropertyPath(HeightProperty));

				_showEnvInputsStoryboard = new Storyboard();
				_showEnvInputsStoryboard.Children.Add(_showEnvInputsAnimation);
			}

			_showEnvInputsStoryboard.Begin();
			// The flag is set right after Begin, not when the animation ends.
			dataContext.EnvInputAreaDisplayed = true;
		}

		/// <summary>
		/// Invokes the reverse env inputs storyboard.
		/// </summary>
		public void InvokeReverseEnvInputsStoryboard()
		{
			// Check if the method has already been invoked, to avoid
			// invoking the same animation multiple times.
			var dataContext = DataContext as MainWindowTracesViewModel;
			if (dataContext == null || !dataContext.EnvInputAreaDisplayed)
			{
				return;
			}

			if (_reverseShowEnvInputsStoryboard == null)
			{
				_reverseShowEnvInputsAnimation = new DoubleAnimation
				{
					From = _envPanelHeight,
					To = 0.0,
					Duration = new Duration(System.TimeSpan.FromSeconds(0.25))
				};
				Storyboard.SetTarget(_reverseShowEnvInputsAnimation, this);
				Storyboard.SetTargetProperty(_reverseShowEnvInputsAnimation, new PropertyPath(HeightProperty));

				_reverseShowEnvInputsStoryboard = new Storyboard();
				_reverseShowEnvInputsStoryboard.Children.Add(_reverseShowEnvInputsAnimation);
			}

			_reverseShowEnvInputsStoryboard.Begin();
			dataContext.EnvInputAreaDisplayed = false;
		}

		private void MeasurementCalBtnClick(object sender, RoutedEventArgs e)
		{
			var viewModel = DataContext as MainWindowTracesViewModel;
			// Throws if the DataContext is not a MainWindowTracesViewModel.
			var measurementCalWindow = new Windows.MeasurementCalWindow(viewModel.IrradianceCalibrationFactor, viewModel.CellTOffset);
			
			measurementCalWindow.Owner = App.Current.MainWindow;
			var dialogResult = measurementCalWindow.ShowDialog();

			// ShowDialog returns null or false on cancel; only an explicit true applies the
			// values.
			if (dialogResult != null && (bool)dialogResult)
			{
				// Saving as global defaults is optional; the current view model is updated either
				// way.
				if (Windows.MessageBox.Show(ManagedLocale.Locale.LoadString("PVA:Resources:IDS_ApplyCalUpdatesToGlobal"), ManagedLocale.Locale.LoadString("PVA:Resources:IDS_AdjustSensorsCal"), Windows.MessageBox.ButtonStyle.YesNo))
				{
					Properties.Settings.Default.IrradianceSensorCalibrationFactor = measurementCalWindow.IrradianceCalibrationFactor;
					Properties.Settings.Default.TemperatureSensorOffset = measurementCalWindow.CellTOffset;
					Properties.Settings.Default.Save();
				}

				viewModel.UpdateSensorCalInputs(measurementCalWindow.IrradianceCalibrationFactor, measurementCalWindow.CellTOffset);
			}
		}
	}	
}
