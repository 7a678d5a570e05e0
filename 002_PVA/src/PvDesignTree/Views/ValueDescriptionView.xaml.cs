/*
 * Shows a window titled with the localized string found under the key passed to the constructor;
 * its click handler only closes the window.
 */
using System.Windows;
using System.Xml.Serialization;
using ManagedLocale;
using Lanlevio.SchemaUtils;
using PVA.Controls;
using PVA.ViewModels.SchemaViewModels;
using System.Drawing.Printing;
using System.Windows.Controls;

namespace PVA.PvDesignTree.Views
{
	/// <summary>
	/// Interaction logic for ValueDescriptionView.xaml
	/// </summary>
	public partial class ValueDescriptionView : FrameWindow
	{
		public ValueDescriptionView(string titleKey)
		{
			InitializeComponent();
			Title = Locale.LoadString(titleKey);
		}

		private void CloseClick(object sender, RoutedEventArgs e)
		{
			Close();
		}
	}
}
