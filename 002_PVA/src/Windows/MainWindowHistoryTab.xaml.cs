/*
 * Code-behind for the history tab: its buttons clear the last entry or all entries of the
 * controller's open project, or start the new-project wizard.
 */
using System.Windows;
using System.Windows.Controls;
using PVA.Project;
using PVA.Utils;

namespace PVA.Windows
{
	public partial class MainWindowHistoryTab : UserControl
	{
		public MainWindowHistoryTab()
		{
			InitializeComponent();
		}

		private void BtnClearLastClick(object sender, RoutedEventArgs e)
		{
			// With no project open, both clear buttons do nothing.
			if (App.Current.Controller.PvaPcProjectZip == null) return;
			App.Current.Controller.PvaPcProjectZip.ClearLast();
		}

		private void BtnClearAllClick(object sender, RoutedEventArgs e)
		{
			if (App.Current.Controller.PvaPcProjectZip == null) return;
			App.Current.Controller.PvaPcProjectZip.ClearAll();
		}

		private void NewProjectButtonClick(object sender, RoutedEventArgs e)
		{
			// The wizard is owned by the enclosing window, found by walking up the visual tree
			// from this control.
			var window = (Window)Utils.Utils.FindVisualParent(this, typeof(Window));
			ProjectSuperWizardManager.ShowNewProjectDialog(window, App.Current.DefaultValueService);
		}
	}

}
