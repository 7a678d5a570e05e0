/*
 * Code-behind for a resource dictionary of wizard page templates; it passes a tree view's
 * selection on to the tree's view model.
 */
using System.Windows;
using System.Windows.Controls;
using PVA.Project.ViewModels;
using PVA.PvDesignTree.ViewModels;

namespace PVA.Project.Views
{
    /// <summary>
    /// The sensors and array navigator pages of the project wizard.
    /// </summary>
    public partial class ProjectWizardPages : ResourceDictionary
    {
        public ProjectWizardPages()
        {
            InitializeComponent();
        }

        private void TreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The sender's DataContext must be a PvDesignTreeWizardViewModel or the cast throws; a
            // non-hierarchical new value sets SelectedItem to null.
            var treeView = (TreeView)sender;
            ((PvDesignTreeWizardViewModel)treeView.DataContext).SelectedItem = e.NewValue as HierarchicalItemViewModel;
        }
    }
}
