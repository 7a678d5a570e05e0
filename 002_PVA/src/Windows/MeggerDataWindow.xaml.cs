using KivaCore.Equipment.Megger;
using PVA.Controls;

namespace PVA.Windows
{
    /// <summary>
    /// Lists the tests of a Megger download; the opener of MeggerDownloadWindow shows it with
    /// GetMeggerData() once the download is done.
    /// </summary>
    public partial class MeggerDataWindow : ToolWindow
    {
        public MeggerDataWindow(MeggerData data)
        {
            InitializeComponent();
            DataContext = data;
        }
    }
}
