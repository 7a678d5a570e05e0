/*
 * Frame window that passes false to FrameWindow's constructor, then loads its XAML-defined
 * content.
 */
using PVA.Controls;

namespace PVA.Windows
{
    /// <summary>
    /// Interaction logic for WirelessSensorsWindow.xaml
    /// </summary>
    public partial class WirelessSensorsWindow : FrameWindow
    {
        public WirelessSensorsWindow()
            : base(false)
        {
            InitializeComponent();
        }
    }
}
