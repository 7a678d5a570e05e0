/*
 * Backs a module picker with two modes. In factory mode the user picks a manufacturer and model
 * from a catalogue held in a static list. In custom mode the definition is read from a binary
 * file. Initialize must run before any instance touches Manufacturers, since Select and
 * GetFirstModuleDefinition enumerate it. Select restores the picker from an existing definition,
 * and GetCurrentModuleDefinition returns whatever the active mode points at. Loading a custom
 * module, whether picked from a file, newly created or edited, ends in LoadModule, which sets
 * SelectedCustomDefinition and with it the bound name, colour and parameter tables.
 */
using ManagedLocale;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;
using KivaCore.PvEquipmentDatabase;
using PVA.PvDesignTree.Views;
using PVA.Project;
using PVA.Properties;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;
using PVA.Windows;

namespace PVA.PvDesignTree.ViewModels
{
    public class LoadModuleViewModel : KivaCore.ViewModel.ViewModelBase, ICustomModel
    {
        private ModuleManufacturerViewModel _selectedManufacturer;
        private PvModuleDefinitionViewModel _pvDefaultModuleDefinitionViewModel;
        private ManufacturerModeType _manufacturerMode;
        private ModuleDefinition _selectedCustomDefinition;

        /// <summary>
        /// This list is shared by all instances and stays null until Initialize runs. Replacing it
        /// raises no change notification.
        /// </summary>
        public static ObservableCollection<ModuleManufacturerViewModel> Manufacturers { get; private set; }

        /// <summary>
        /// Reads the whole equipment catalogue and builds the manufacturer view models in one pass.
        /// Calling it again swaps in a new list.
        /// </summary>
        public static void Initialize()
        {
            Modules modules = new Modules();
            modules.Read();

            ModulesViewModelLoader loader = new ModulesViewModelLoader(modules);
            Manufacturers = loader.ModuleManufacturers;
        }

        /// <summary>
        /// SaveAsCustom requires a selected manufacturer, since it copies that manufacturer's
        /// selected model, and Edit requires a loaded custom definition. New and Select are always
        /// enabled.
        /// </summary>
        public LoadModuleViewModel()
        {
            SaveAsCustomCommand = new DelegateCommand(SaveModuleAsCustom, x => _selectedManufacturer != null);
            NewCommand = new DelegateCommand(NewInverter, x=> true);
            SelectCommand = new DelegateCommand(SelectModule, x => true);
            EditCommand = new DelegateCommand(Edit, x => _selectedCustomDefinition!= null);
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
        #region ICustomModel Interface

        /// <summary>
        /// Property to satisfy the ICustomModel interface
        /// </summary>
        public ModuleDefinition SelectedCustomDefinition
        {
            get { return _selectedCustomDefinition; }
            // Besides its own notification, the setter raises every derived property that reads
            // this field, so labels, colour and parameter tables refresh, and then re-queries the
            // commands. The names passed must match the property names exactly, including
            // SelectedCustomModuleForehround.
            set
            {
                _selectedCustomDefinition = value;
                OnPropertyChanged("SelectedCustomDefinition");
                OnPropertyChanged("SelectedCustomModuleName");
                OnPropertyChanged("SelectedCustomModuleForehround");
                OnPropertyChanged("FiveParameterValueDescription");
                OnPropertyChanged("SimpleParameterValueDescription");
                OnPropertyChanged("SandiaParameterValueDescription");

                UpdateCommand();
            }
        }

        #endregion

        /// <summary>
        /// Each read builds a new list from SelectedCustomDefinition, which is null when no custom
        /// module is loaded.
        /// </summary>
        public List<ValueDescription> FiveParameterValueDescription
        {
            get { return ValueDescription.CreateFiveParamDescription(SelectedCustomDefinition); }
        }

        public List<ValueDescription> SimpleParameterValueDescription
        {
            get { return ValueDescription.CreateSimpleParamDescription(SelectedCustomDefinition); }
        }

        public List<ValueDescription> SandiaParameterValueDescription
        {
            get { return ValueDescription.CreateSandiaParamDescription(SelectedCustomDefinition); }
        }

        /// <summary>
        /// Falls back to a localized placeholder when no custom module is loaded. The foreground
        /// below turns red in that same case.
        /// </summary>
        public string SelectedCustomModuleName
        {
            get
            {
                if (_selectedCustomDefinition!=null)
                    return _selectedCustomDefinition.Model;
                return Locale.LoadString("PVA:Resources:IDS_NoCustomModuleLoaded");
            }
        }

        public Brush SelectedCustomModuleForehround
        {
            get
            {
                if (_selectedCustomDefinition != null)
                    return Brushes.Black;
                return Brushes.Red;
            }
        }

        public string ToolName { get { return Locale.LoadString("PVA:Resources:IDS_SelectModule", "PVA:Resources:IDS_Colon"); } }

        #region Commands

        public ICommand SaveAsCustomCommand { get; set; }
        public ICommand NewCommand { get; set; }
        public ICommand SelectCommand { get; set; }
        public ICommand EditCommand { get; set; }

        #endregion

        public PvModuleDefinitionViewModel DefaultModuleDefinition
        {
            get
            {
                return _pvDefaultModuleDefinitionViewModel;
            }
            set
            {
                _pvDefaultModuleDefinitionViewModel = value;
                OnPropertyChanged("DefaultModuleDefinition");
            }
        }

        public ModuleManufacturerViewModel SelectedManufacturer
        {
            get
            {
                return _selectedManufacturer;
            }
            set
            {
                // Choosing a manufacturer always resets its model to the first in its list, or to
                // null if it has none, overwriting any model chosen earlier.
                // DefaultModuleDefinition is re-announced here even though its field does not
                // change.
                _selectedManufacturer = value;
                if(_selectedManufacturer != null)
                {
                    _selectedManufacturer.SelectedModel = _selectedManufacturer.Models.FirstOrDefault();
                }

                this.OnPropertyChanged("SelectedManufacturer");
                UpdateCommand();

                OnPropertyChanged("DefaultModuleDefinition");
            }
        }

        /// <summary>
        /// Factory mode returns the catalogue's own view model. Custom mode builds a new wrapper on
        /// every call whose schema part carries only manufacturer, id and model, alongside the full
        /// definition. Returns null when the active mode has nothing selected, whatever the other
        /// mode holds.
        /// </summary>
        public PvModuleDefinitionViewModel GetCurrentModuleDefinition()
        {
            if(ManufacturerMode == ManufacturerModeType.Factory)
            {
                if (SelectedManufacturer == null || SelectedManufacturer.SelectedModel == null)
                    return null;
                return SelectedManufacturer.SelectedModel.ModuleDefinition;
            }

            if (SelectedCustomDefinition == null)
                return null;
            return new PvModuleDefinitionViewModel(
                    new Lanlevio.SchemaUtils.PvModuleDefinitionType
                    {
                        Manufacturer = SelectedCustomDefinition.Manufacturer,
                        id = SelectedCustomDefinition.Id,
                        Model = SelectedCustomDefinition.Model,
                    }, SelectedCustomDefinition);
        }

        public PvModuleDefinitionViewModel GetFirstModuleDefinition()
        {
            // Ignores the current selection. Returns null when the catalogue is empty or its first
            // manufacturer has no models.
            ModuleManufacturerViewModel firstManufacturer = LoadModuleViewModel.Manufacturers.FirstOrDefault();
            if (firstManufacturer != null)
            {
                ModuleModelViewModel firstModel = firstManufacturer.Models.FirstOrDefault();
                if (firstModel != null)
                {
                    return firstModel.ModuleDefinition;
                }
            }

            return null;
        }

        public void Select(PvModuleDefinitionViewModel moduleDefinition)
        {
            // With nothing to restore, it falls back to the first manufacturer, which also picks
            // that manufacturer's first model, in factory mode.
            if (moduleDefinition == null)
            {
                SelectedManufacturer = Manufacturers.FirstOrDefault();
                ManufacturerMode = ManufacturerModeType.Factory;
                return;
            }

            // A custom definition is recognized by its manufacturer name alone. A manufacturer is
            // still selected if none is, which also enables SaveAsCustomCommand.
            if (moduleDefinition.Manufacturer == CustomModuleViewModel.CustomModuleManufacturer)
            {
                if (SelectedManufacturer == null)
                {
                    SelectedManufacturer = Manufacturers.FirstOrDefault();
                }

                ManufacturerMode = ManufacturerModeType.Custom;
                SelectedCustomDefinition = moduleDefinition.KivaModuleDefinition;
            }
            else
            {
                // Manufacturer and model are matched by exact name, and the first manufacturer
                // with that name wins. If no model matches, nothing is assigned, so the previous
                // selection and mode stay as they were.
                ModuleModelViewModel matchingModel = null;
                ModuleManufacturerViewModel matchingManufacturer = Manufacturers.FirstOrDefault((manufacturer) =>
                {
                    return manufacturer.Name == moduleDefinition.Manufacturer;
                });

                if (matchingManufacturer != null && matchingManufacturer.Models != null)
                    foreach (ModuleModelViewModel model in matchingManufacturer.Models)
                    {
                        if (model.Name == moduleDefinition.Model)
                        {
                            matchingModel = model;
                            break;
                        }
                    }

                if (matchingModel != null)
                {
                    // Order matters here. Setting SelectedManufacturer resets its model to the
                    // first one, so the match must be assigned afterwards. For example, with
                    // models M1 and M2 and M2 wanted, the setter picks M1 and the next line
                    // restores M2.
                    SelectedManufacturer = matchingManufacturer;
                    SelectedManufacturer.SelectedModel = matchingModel;
                    ManufacturerMode = ManufacturerModeType.Factory;
                }
            }
        }

        #region Private Methods

        private void UpdateCommand()
        {
            SaveAsCustomCommand.CanExecute(null);
            EditCommand.CanExecute(null);
        }

        /// <summary>
        /// Handle the case where the Select Custom Module button is pressed. Allows
        /// the selection of a custom module from the file system. A file that can't be read is
        /// reported and changes nothing.
        /// </summary>
        /// <param name="obj"></param>
        private void SelectModule(object obj)
        {
            string filterText = Locale.LoadString("PVA:Resources:IDS_CustomModuleFilter");
            string dialogTitle = Locale.LoadString("PVA:Resources:IDS_SelectCustomModule", "PVA:Resources:IDS_Colon");
            string fileName;

            string directoryPath = FilePaths.GetCustomEquipmentDirectory();

            // Nothing happens if the dialog is cancelled. ManufacturerMode is not touched here,
            // unlike after saving a copy as custom.
            if (FilePaths.GetOpenFilename(dialogTitle, filterText, out fileName, string.Empty, directoryPath))
            {
                try
                {
                    LoadModule(fileName);
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_ErrorReadingFileMessage", fileName, ex.Message),
                                    Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
                }
            }
        }

        private void SaveModuleAsCustom(object obj)
        {
            // The editor starts from the definition of the selected factory model.
            CustomModuleViewModel viewModel = new CustomModuleViewModel(_selectedManufacturer.SelectedModel.ModuleDefinition.KivaModuleDefinition);
            CustomModuleWindow window = new CustomModuleWindow(viewModel);
            window.Owner = OwnerWindowService.LoadModelWindow;

            bool? dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                var result = MessageBox.Show(Locale.LoadString("PVA:Resources:IDS_WouldYouLikeToSelectTheCustomModuleNow"), MessageBox.ButtonStyle.YesNo);
                // Only a yes answer switches the mode and loads the saved file. The mode changes
                // just before the definition is set.
                if (result)
                {
                    ManufacturerMode = ManufacturerModeType.Custom;
                    LoadModule(viewModel.SavedToFilePath);
                }
            }
        }

        private void Edit(object obj)
        {
            CustomModuleViewModel viewModel = new CustomModuleViewModel(_selectedCustomDefinition);
            CustomModuleWindow window = new CustomModuleWindow(viewModel);
            window.Owner = OwnerWindowService.LoadModelWindow;

            bool? dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                // The edited definition is assigned first. It is then replaced by the copy read
                // back from the saved file, which also carries CustomFileNameAttribute.
                this.SelectedCustomDefinition = viewModel.CustomModule;
                LoadModule(viewModel.SavedToFilePath);
            }
        }


        /// <summary>
        /// Handle the case when the New Module button is pressed and allow the user to define
        /// a new custom module.
        /// </summary>
        /// <param name="obj"></param>
        private void NewInverter(object obj)
        {
            // The editor starts from an empty definition, and ManufacturerMode is left as it is.
            CustomModuleViewModel viewModel = new CustomModuleViewModel(new ModuleDefinition());
            CustomModuleWindow window = new CustomModuleWindow(viewModel);
            window.Owner = OwnerWindowService.LoadModelWindow;

            bool? dialogResult = window.ShowDialog();
            if (dialogResult == true)
            {
                LoadModule(viewModel.SavedToFilePath);
            }
        }

        /// <summary>
        /// Take the file and attempt to read it as a custom module definition. If succeed, sets the
        /// properties of this view model.
        /// </summary>
        /// <param name="fileName"></param>
        private void LoadModule(string fileName)
        {
            // The file's name without its extension is stored on the definition; a path ending in
            // MyPanel.bin gives MyPanel. Assigning through the property rather than the field
            // raises the notifications and refreshes the commands.
            ModuleDefinition customModuleDefinition = KivaCore.Utils.Serializer.ReadFromBinFile<ModuleDefinition>(fileName);
            customModuleDefinition.CustomFileNameAttribute = System.IO.Path.GetFileNameWithoutExtension(fileName);
            this.SelectedCustomDefinition = customModuleDefinition;
        }

        #endregion
    }
}
