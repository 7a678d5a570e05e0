using System.Threading.Tasks;
using System.Windows;
using PVA.PvDesignTree.ViewModels;
using PVA.Windows;

namespace PVA
{
    /// <summary>
    /// The start's loading of the module and inverter catalogues, which the pickers wait for.
    /// </summary>
    public partial class App
    {
        private static Task _equipmentLoading;

        /// <summary>
        /// Starts loading both catalogues in the background.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            _equipmentLoading = Task.WhenAll(Task.Run(() => LoadModuleViewModel.Initialize()), Task.Run(() => LoadInverterViewModel.Initialize()));
        }

        /// <summary>
        /// Returns once both catalogues are loaded, showing the wait window until then; throws the
        /// error of a load that failed.
        /// </summary>
        public static void WaitEquipmentLoading()
        {
            if (!_equipmentLoading.IsCompleted)
            {
                WaitEquipmentLoadingWindow window = new WaitEquipmentLoadingWindow();
                // Runs on this thread once the dialog's loop is running, so it can't come before ShowDialog.
                _equipmentLoading.ContinueWith(task => window.Close(), TaskScheduler.FromCurrentSynchronizationContext());
                window.ShowDialog();
            }
            _equipmentLoading.GetAwaiter().GetResult();
        }
    }
}
