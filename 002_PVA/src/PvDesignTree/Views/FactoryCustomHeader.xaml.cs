using System.Windows;
using System.Windows.Controls;

namespace PVA.PvDesignTree.Views
{
    /// <summary>
    /// FactoryCustomHeader.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class FactoryCustomHeader : UserControl
    {
        /// <summary>
        /// Must stay parameterless so the markup can create this header.
        /// </summary>
        public FactoryCustomHeader()
        {
            // Loads the layout from the markup; child elements stay null until this runs.
            InitializeComponent();
        }
    }
}
