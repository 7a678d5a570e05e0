/*
 * Code-behind for a WPF dialog where the OK button accepts the choice and the close command
 * dismisses it.
 */
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using Windows = System.Windows;

namespace PVA.Project.Views
{
	/// <summary>
	/// Interaction logic for SelectTimezoneWindow.xaml
	/// </summary>
	public partial class SelectTimezoneWindow
	{

		#region Constructor

		public SelectTimezoneWindow()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Event Handlers

		private void OkButtonClick(object sender, RoutedEventArgs e)
		{
			// Lets the caller's ShowDialog return true.
			DialogResult = true;
			Close();
		}

		private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
		{
			// Closes without setting DialogResult, so ShowDialog returns false.
			Close();
		}

		#endregion

	}
}
