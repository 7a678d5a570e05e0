using System.Windows;
using System.Windows.Controls;
using PVA.Controls;
using KivaCore;

namespace PVA.PvDesignTree.Views
{
    /// <summary>
    /// Interaction logic for LoadModelView.xaml
    /// </summary>
    public partial class LoadModelView : ToolWindow
    {
        public LoadModelView()
        {
            // InitializeComponent loads the XAML markup; without it the window shows none of its
            // declared layout.
            InitializeComponent();
        }

        private void OkClick(object sender, RoutedEventArgs e)
        {
            // Only an accepted dialog applies the chosen module.
            DialogResult = true;
        }
    }

}
