/*
 * A tool window owned by the project wizard window kept in OwnerWindowService, which also
 * registers itself there so that other code can reach the open instance. OK closes it with a
 * positive dialog result; the close command closes it without one.
 */
using System.Windows;
using PVA.Controls;
using System.Windows.Input;
using System.Windows.Controls;
using PVA.Project.ViewModels;

namespace PVA.Project.Views
{
    /// <summary>
    /// Interaction logic for AutoFillTreeWindow.xaml
    /// </summary>
    public partial class AutoFillTreeWindow: ToolWindow
    {
        public AutoFillTreeWindow()
        {
            InitializeComponent();
            // Ownership keeps the tool window above the wizard and minimizes it along with the
            // wizard.
            Owner = OwnerWindowService.ProjectWizardWindow;
            OwnerWindowService.AutoFillTreeWindow = this;
        }

        /// <summary>
        /// Close tool window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseCommandHandler(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // WPF allows DialogResult to be set only on a window opened with ShowDialog; otherwise
            // this throws InvalidOperationException.
            this.DialogResult = true;
            Close();
        }
    }

  
}
