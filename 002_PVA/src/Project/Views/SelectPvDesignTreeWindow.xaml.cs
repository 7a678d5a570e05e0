/*
 * Window hosting a panel whose close button closes it; manualClose is passed on to the base
 * window.
 */
using PVA.Controls;

namespace PVA.Project.Views
{
    /// <summary>
    /// Interaction logic for SelectPvDesignTreeWindow.xaml
    /// </summary>
    public partial class SelectPvDesignTreeWindow : ManualCloseFrameWindow
    {
        public SelectPvDesignTreeWindow(bool manualClose)
            : base(manualClose)
        {
            InitializeComponent();
            ui_panel.ui_closeBtn.Click += (sender, e) => Close();
        }
    }
}
