/*
 * Holds one string configuration entry, pairing a fixed load module view model with an editable
 * module count that starts at zero.
 */
namespace PVA.PvDesignTree.ViewModels
{
    using KivaCore.ViewModel;
    using Project.ViewModels;
    using PVA.ViewModels.SchemaViewModels;

    public class StringConfigViewModel : ViewModelBase
    {
        private readonly LoadModuleViewModel _loadModuleViewModel;
        private int _numberOfModules;

        public StringConfigViewModel(LoadModuleViewModel loadModuleViewModel)
        {
            _loadModuleViewModel = loadModuleViewModel;

            _numberOfModules = 0;
        }

        public LoadModuleViewModel LoadModuleViewModel
        {
            get { return _loadModuleViewModel; }
        }

        public int NumberOfModules
        {
            get { return _numberOfModules; }
            // No range check is applied; any int is stored as given, and the view is notified.
            set { _numberOfModules = value; OnPropertyChanged("NumberOfModules"); }
        }
    }
}
