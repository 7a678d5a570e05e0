using ManagedLocale;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.SchemaUtils;
using PVA.PvDesignTree.Views;
using PVA.Project;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;
using PVA.Windows;

namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// The inverter twin of LoadModuleViewModel: picks an inverter definition from the catalogue
    /// (factory mode) or from a custom ".inverter" file (custom mode), and creates and edits custom
    /// inverters.
    /// </summary>
    public class LoadInverterViewModel : KivaCore.ViewModel.ViewModelBase
    {
        private InverterManufacturerViewModel _selectedManufacturer;
        private PvInverterDefinitionViewModel _pvDefaultInverterDefinitionViewModel;
        private ManufacturerModeType _manufacturerMode;
        private PvInverterDefinitionViewModel _selectedCustomDefinition;

        public static ObservableCollection<InverterManufacturerViewModel> Manufacturers { get; private set; }

        public static void Initialize()
        {
            Inverters inverters = new Inverters();
            inverters.Read();

            InvertersViewModelLoader loader = new InvertersViewModelLoader(inverters);
            Manufacturers = loader.InverterManufacturers;
        }

        public LoadInverterViewModel()
        {
            SaveAsCustomCommand = new DelegateCommand(SaveInverterAsCustom, x => _selectedManufacturer != null);
            NewCommand = new DelegateCommand(NewInverter, x => true);
            SelectCommand = new DelegateCommand(SelectInverter, x => true);
            EditCommand = new DelegateCommand(Edit, x => _selectedCustomDefinition != null);
        }

        public ManufacturerModeType ManufacturerMode
        {
            get { return _manufacturerMode; }
            set
            {
                _manufacturerMode = value;
                OnPropertyChanged("ManufacturerMode");
            }
        }

        /// <summary>
        /// The custom inverter read from a file, with its file name as CustomFileNameAttribute.
        /// </summary>
        public PvInverterDefinitionViewModel SelectedCustomDefinition
        {
            get { return _selectedCustomDefinition; }
            set
            {
                _selectedCustomDefinition = value;
                OnPropertyChanged("SelectedCustomDefinition");
                OnPropertyChanged("SelectedCustomInverterName");
                OnPropertyChanged("ValueDescription");

                UpdateCommand();
            }
        }

        public List<ValueDescription> ValueDescription
        {
            get { return PvDesignTree.ValueDescription.CreateDescription(SelectedCustomDefinition); }
        }

        public string SelectedCustomInverterName
        {
            get
            {
                if (_selectedCustomDefinition != null)
                    return _selectedCustomDefinition.Model;
                return Locale.LoadString("PVA:Resources:IDS_NoCustomInverterLoaded");
            }
        }

        public string ToolName { get { return Locale.LoadString("PVA:Resources:IDS_SelectInverter", "PVA:Resources:IDS_Colon"); } }

        #region Commands

        public ICommand SaveAsCustomCommand { get; set; }
        public ICommand NewCommand { get; set; }
        public ICommand SelectCommand { get; set; }
        public ICommand EditCommand { get; set; }

        #endregion

        /// <summary>
        /// The definition new inverters get: the one picked last, or the design's last one.
        /// </summary>
        public PvInverterDefinitionViewModel DefaultInverterDefinition
        {
            get { return _pvDefaultInverterDefinitionViewModel; }
            set
            {
                _pvDefaultInverterDefinitionViewModel = value;
                OnPropertyChanged("DefaultInverterDefinition");
            }
        }

        public InverterManufacturerViewModel SelectedManufacturer
        {
            get { return _selectedManufacturer; }
            set
            {
                _selectedManufacturer = value;
                if (_selectedManufacturer != null)
                {
                    _selectedManufacturer.SelectedModel = _selectedManufacturer.Models.FirstOrDefault();
                }

                OnPropertyChanged("SelectedManufacturer");
                UpdateCommand();
            }
        }

        /// <summary>
        /// The catalogue model selected in factory mode, the custom inverter in custom mode; null
        /// when that mode has no selection.
        /// </summary>
        public PvInverterDefinitionViewModel GetCurrentInverterDefinition()
        {
            if (ManufacturerMode == ManufacturerModeType.Factory)
            {
                if (SelectedManufacturer == null || SelectedManufacturer.SelectedModel == null)
                    return null;
                return SelectedManufacturer.SelectedModel.InverterDefinition;
            }

            return SelectedCustomDefinition;
        }

        public PvInverterDefinitionViewModel GetFirstInverterDefinition()
        {
            InverterManufacturerViewModel firstManufacturer = Manufacturers.FirstOrDefault();
            if (firstManufacturer != null)
            {
                InverterModelViewModel firstModel = firstManufacturer.Models.FirstOrDefault();
                if (firstModel != null)
                {
                    return firstModel.InverterDefinition;
                }
            }

            return null;
        }

        /// <summary>
        /// Opens the picker on the given definition: a custom one in custom mode, a catalogue one
        /// on its manufacturer and model (by name), none on the first manufacturer. A definition
        /// the catalogue doesn't hold leaves the selection as it was.
        /// </summary>
        public void Select(PvInverterDefinitionViewModel inverterDefinition)
        {
            if (inverterDefinition == null)
            {
                SelectedManufacturer = Manufacturers.FirstOrDefault();
                ManufacturerMode = ManufacturerModeType.Factory;
                return;
            }

            if (inverterDefinition.Manufacturer == CustomInverterViewModel.CustomInverterManufacturer)
            {
                if (SelectedManufacturer == null)
                {
                    SelectedManufacturer = Manufacturers.FirstOrDefault();
                }

                ManufacturerMode = ManufacturerModeType.Custom;
                SelectedCustomDefinition = inverterDefinition;
            }
            else
            {
                InverterManufacturerViewModel matchingManufacturer = Manufacturers.FirstOrDefault(x => x.Name == inverterDefinition.Manufacturer);
                InverterModelViewModel matchingModel = matchingManufacturer == null ? null : matchingManufacturer.Models.FirstOrDefault(x => x.Name == inverterDefinition.Model);

                if (matchingModel != null)
                {
                    SelectedManufacturer = matchingManufacturer;
                    SelectedManufacturer.SelectedModel = matchingModel;
                    ManufacturerMode = ManufacturerModeType.Factory;
                }
            }
        }

        /// <summary>
        /// Definitions are told apart by id: a catalogue model keeps its id, a custom inverter gets
        /// a new one each time it is saved.
        /// </summary>
        public bool IsNewInverterSelected(string newId, string currentId)
        {
            return newId != currentId;
        }

        #region Private Methods

        private void UpdateCommand()
        {
            SaveAsCustomCommand.CanExecute(null);
            EditCommand.CanExecute(null);
        }

        /// <summary>
        /// Lets the user choose a custom inverter file in the custom equipment folder. A file that
        /// can't be read is reported and changes nothing.
        /// </summary>
        private void SelectInverter(object obj)
        {
            string filterText = Locale.LoadString("PVA:Resources:IDS_CustomInverterFilter");
            string dialogTitle = Locale.LoadString("PVA:Resources:IDS_SelectCustomInverter", "PVA:Resources:IDS_Colon");
            string fileName;

            if (FilePaths.GetOpenFilename(dialogTitle, filterText, out fileName, string.Empty, FilePaths.GetCustomEquipmentDirectory()))
            {
                try
                {
                    LoadInverter(fileName);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_ErrorReadingFileMessage", fileName, ex.Message),
                                    Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
                }
            }
        }

        private void SaveInverterAsCustom(object obj)
        {
            CustomInverterViewModel viewModel = new CustomInverterViewModel(_selectedManufacturer.SelectedModel.InverterDefinition);
            if (ShowCustomInverterWindow(viewModel))
            {
                if (MessageBox.Show(Locale.LoadString("PVA:Resources:IDS_WouldYouLikeToSelectTheCustomInverterNow"), MessageBox.ButtonStyle.YesNo))
                {
                    ManufacturerMode = ManufacturerModeType.Custom;
                    LoadInverter(viewModel.SavedToFilePath);
                }
            }
        }

        private void Edit(object obj)
        {
            CustomInverterViewModel viewModel = new CustomInverterViewModel(_selectedCustomDefinition);
            if (ShowCustomInverterWindow(viewModel))
            {
                LoadInverter(viewModel.SavedToFilePath);
            }
        }

        /// <summary>
        /// Lets the user define a new custom inverter, which becomes the custom selection once saved.
        /// </summary>
        private void NewInverter(object obj)
        {
            CustomInverterViewModel viewModel = new CustomInverterViewModel(new PvInverterDefinitionViewModel(null, null, null));
            if (ShowCustomInverterWindow(viewModel))
            {
                LoadInverter(viewModel.SavedToFilePath);
            }
        }

        private static bool ShowCustomInverterWindow(CustomInverterViewModel viewModel)
        {
            CustomInverterWindow window = new CustomInverterWindow(viewModel);
            window.Owner = OwnerWindowService.LoadInverterWindow;
            return window.ShowDialog() == true;
        }

        /// <summary>
        /// Reads a custom inverter file (XML of PvInverterDefinitionType) and makes it the custom
        /// selection.
        /// </summary>
        private void LoadInverter(string fileName)
        {
            PvInverterDefinitionViewModel customInverterDefinition = new PvInverterDefinitionViewModel(XmlSerializeHelper.ReadFromXmlFile<PvInverterDefinitionType>(fileName));
            customInverterDefinition.CustomFileNameAttribute = System.IO.Path.GetFileNameWithoutExtension(fileName);
            SelectedCustomDefinition = customInverterDefinition;
        }

        #endregion
    }
}
