using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ManagedLocale;
using PVA.Project.ViewModels;
using PVA.PvDesignTree.ViewModels;

namespace PVA.Project.Views
{
    /// <summary>
    /// Interaction logic for SelectPvDesignTreePanel.xaml: the design tree, the note and the
    /// buttons that assign the active measurement. DataContext is a SelectPvDesignTreeViewModel.
    /// </summary>
    public partial class SelectPvDesignTreePanel : UserControl
    {
        /// <summary>
        /// What Assign &amp; Save does: save the new measurement, or move a saved one to other nodes.
        /// </summary>
        public enum Mode
        {
            SaveMeasurement,
            ReassignMeasurement
        }

        private Mode _activeMode;

        public SelectPvDesignTreePanel()
        {
            InitializeComponent();
            ActiveMode = Mode.SaveMeasurement;
        }

        /// <summary>
        /// Sets the title and the Assign &amp; Save text; a saved measurement can't be assigned only.
        /// </summary>
        public Mode ActiveMode
        {
            get { return _activeMode; }
            set
            {
                _activeMode = value;
                bool reassign = value == Mode.ReassignMeasurement;
                ui_title.Text = Locale.LoadString(reassign ? "PVA:Resources:IDS_ReassignMeasurement" : "PVA:Resources:IDS_SaveMeasurement");
                ui_assignAnSaveBtn.Content = Locale.LoadString(reassign ? "PVA:Resources:IDS_Reassign" : "PVA:Resources:IDS_AssignAndSave");
                ui_assignOnlyBtn.Visibility = reassign ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// A click on a node selects or deselects it in the view model, which decides what else
        /// stays selected.
        /// </summary>
        private void TreeItemClick(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as SelectPvDesignTreeViewModel;
            var item = ((FrameworkElement)sender).DataContext as HierarchicalItemViewModel;
            if (viewModel != null && item != null)
            {
                viewModel.SelectedItemChangedHandler(item);
                e.Handled = true;
            }
        }
    }
}
