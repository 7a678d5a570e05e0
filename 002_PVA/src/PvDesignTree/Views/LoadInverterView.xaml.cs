using System.Windows;
using PVA.Controls;

namespace PVA.PvDesignTree.Views
{
    /// <summary>
    /// The inverter picker (DataContext LoadInverterViewModel); the twin of LoadModelView.
    /// </summary>
    public partial class LoadInverterView : ToolWindow
    {
        public LoadInverterView()
        {
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Only an accepted dialog applies the chosen inverter.
            DialogResult = true;
        }
    }
}
