using System.Threading.Tasks;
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
        /// Starts loading both catalogues in the background; once they are loaded, checks on this
        /// (the dispatcher's) thread whether the server has newer ones.
        /// </summary>
        private static void StartEquipmentLoading()
        {
            _equipmentLoading = Task.WhenAll(Task.Run(() => LoadModuleViewModel.Initialize()), Task.Run(() => LoadInverterViewModel.Initialize()));
            _equipmentLoading.ContinueWith(task => TryUpdateEquipment(), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Offers the server's module and inverter catalogues when they are newer than the local
        /// ones. Runs on the dispatcher's thread, where the downloads report their progress and end.
        /// </summary>
        private static void TryUpdateEquipment()
        {
            new EquipmentDatabaseUpdater(EquipmentDatabaseUpdater.EquipmentDatabaseMode.Modules).TryUpdate();
            new EquipmentDatabaseUpdater(EquipmentDatabaseUpdater.EquipmentDatabaseMode.Inverters).TryUpdate();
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
