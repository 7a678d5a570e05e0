using System.Windows;
using PVA.Controls;

namespace PVA.Project.Views
{
    /// <summary>
    /// The naming setting of the array navigator (DataContext ArrayNavigatorSettingViewModel).
    /// </summary>
    public partial class ArrayNavigatorNamingWindow : ToolWindow
    {
        public ArrayNavigatorNamingWindow()
        {
            InitializeComponent();
            Owner = OwnerWindowService.ProjectWizardWindow;
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Only an accepted dialog changes the names.
            DialogResult = true;
        }
    }
}
