using PVA.Controls;

namespace PVA.PvDesignTree.Views
{
    /// <summary>
    /// The custom inverter editor (DataContext CustomInverterViewModel); the twin of
    /// CustomModuleWindow.
    /// </summary>
    public partial class CustomInverterWindow : ToolWindow
    {
        public CustomInverterWindow(object dataContext)
        {
            DataContext = dataContext;

            InitializeComponent();
        }
    }
}
