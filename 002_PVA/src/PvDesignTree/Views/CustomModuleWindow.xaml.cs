/*
 * A window that takes any object as its data context, and the view model used to edit a custom PV
 * module. The view model edits a copy of a module definition whose Manufacturer is set to
 * "Custom". It keeps quantities shared by the Simple, Sandia and five-parameter definitions in
 * step: setting any one of the linked properties writes the value into every definition that has
 * that quantity and raises change notifications for all of them. Save and SaveAs follow the
 * inverter dialog's flow but write a binary ".module" file.
 */
using System;
using System.Windows;
using PVA.Controls;
using PVA.Windows;
using PVA.Utils;
using ManagedLocale;
using KivaCore.PvEquipmentDatabase;
using System.IO;
using KivaCore.Utils;
using System.Collections.Generic;
using KivaCore.ViewModel;
using System.Windows.Input;

namespace PVA.PvDesignTree.Views
{
    /// <summary>
    /// Interaction logic for CustomModuleWindow.xaml
    /// </summary>
    public partial class CustomModuleWindow : ToolWindow
    {
        public CustomModuleWindow(object dataContext)
        {
            // The data context is assigned before InitializeComponent, so the XAML loads with the
            // passed object already as its context. Its type is not checked.
            DataContext = dataContext;
            
            InitializeComponent();
        }
    }

    /// <summary>
    /// Each group of Custom* properties shares one private setter, so the definitions only agree on
    /// values set through this view model. Values that differ in the source module keep differing
    /// until one of them is set.
    /// </summary>
    public class CustomModuleViewModel : ViewModelBase
    {
        #region #Fields
        /// <summary>
        /// A copy made in the constructor, so edits never reach the module passed in.
        /// </summary>
        private ModuleDefinition _customModule;

        public static string CustomModuleManufacturer = "Custom";

        private bool? _dialogResult;
        #endregion

        #region #Ctor and Overrides

        public CustomModuleViewModel(ModuleDefinition fromModule)
        {
            // Serializer.DeepClone supplies the copy, and the Manufacturer is overwritten only on
            // that copy.
            _customModule = Serializer.DeepClone(fromModule);
            _customModule.Manufacturer = CustomModuleManufacturer;
            // Missing sub-definitions are created here because every linked property below
            // dereferences all three of them without a null check. A module that lacks any of them
            // would otherwise fail on the first read or write.
            if(_customModule.FiveParameterDefinition == null)
            {
                _customModule.FiveParameterDefinition = new ModuleDefinition.FiveParameterModuleDefinition();
            }
            if(_customModule.SandiaDefinition == null)
            {
                _customModule.SandiaDefinition = new ModuleDefinition.SandiaModuleDefinition();
            }
            if (_customModule.SimpleDefinition == null)
            {
                _customModule.SimpleDefinition = new ModuleDefinition.SimpleModuleDefinition();
            }
             
            SaveAsCommand = new DelegateCommand(SaveAs, CanExecuteSaveAs);
            SaveCommand = new DelegateCommand(Save, CanExecuteSave);
            // Cancel can always run and closes the dialog with a false result.
            CancelCommand = new DelegateCommand(param => DialogResult = false, param => true);
        }

        #endregion

        #region #Properties

        public ICommand SaveAsCommand { get; private set; }
        public ICommand SaveCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public bool? DialogResult
        {
            get => _dialogResult;
            private set
            {
                _dialogResult = value;
                OnPropertyChanged(nameof(DialogResult));
            }
        }

        /// <summary>
        /// Replacing the module here notifies only CustomModule. The Custom* properties then read
        /// from the new object but raise no change of their own.
        /// </summary>
        public ModuleDefinition CustomModule
        {
            get => _customModule;
            set
            {
                _customModule = value;
                OnPropertyChanged(nameof(CustomModule));
            }
        }

        /// <summary>
        /// Area exists only in the Sandia definition (Area) and the five-parameter definition (Ac),
        /// so the Simple definition is untouched. Both properties are notified, so entering 1.6 in
        /// either field also shows 1.6 in the other.
        /// </summary>
        private void SetCustomArea(double? value)
        {
            _customModule.SandiaDefinition.Area = value;
            _customModule.FiveParameterDefinition.Ac = value;
            OnPropertyChanged(nameof(CustomSandiaArea));
            OnPropertyChanged(nameof(CustomFivaParameterArea));
        }

        /// <summary>
        /// The getter reads only the Sandia value. The setter writes both definitions through
        /// SetCustomArea.
        /// </summary>
        public double? CustomSandiaArea
        {
            get => _customModule.SandiaDefinition.Area;
            set
            {
                SetCustomArea(value);
            }
        }

        /// <summary>
        /// The five-parameter twin of CustomSandiaArea, reading Ac.
        /// </summary>
        public double? CustomFivaParameterArea
        {
            get => _customModule.FiveParameterDefinition.Ac;
            set
            {
                SetCustomArea(value);
            }
        }

        /// <summary>
        /// Open-circuit voltage is stored in all three definitions under different names: Simple
        /// VOcRef, Sandia Voco and five-parameter VOcRef. One setter keeps them equal, and all
        /// three properties are notified.
        /// </summary>
        private void SetCustomOpenCircuitVoltage(double? value)
        {
            _customModule.SimpleDefinition.VOcRef = value;
            _customModule.SandiaDefinition.Voco = value;
            _customModule.FiveParameterDefinition.VOcRef = value;
            OnPropertyChanged(nameof(CustomSimpleOpenCircuitVoltage));
            OnPropertyChanged(nameof(CustomSandiaOpenCircuitVoltage));
            OnPropertyChanged(nameof(CustomFivaParameterOpenCircuitVoltage));
        }

        /// <summary>
        /// Each open-circuit voltage property reads its own definition and writes through the
        /// shared setter.
        /// </summary>
        public double? CustomSimpleOpenCircuitVoltage
        {
            get => _customModule.SimpleDefinition.VOcRef;
            set
            {
                SetCustomOpenCircuitVoltage(value);
            }
        }

        public double? CustomSandiaOpenCircuitVoltage
        {
            get => _customModule.SandiaDefinition.Voco;
            set
            {
                SetCustomOpenCircuitVoltage(value);
            }
        }

        public double? CustomFivaParameterOpenCircuitVoltage
        {
            get => _customModule.FiveParameterDefinition.VOcRef;
            set
            {
                SetCustomOpenCircuitVoltage(value);
            }
        }

        /// <summary>
        /// Short-circuit current follows the same three-way pattern: Simple IScRef, Sandia Isco and
        /// five-parameter IScRef. A null value clears it in all three.
        /// </summary>
        private void SetCustomShortCircuitCurrent(double? value)
        {
            _customModule.SimpleDefinition.IScRef = value;
            _customModule.SandiaDefinition.Isco = value;
            _customModule.FiveParameterDefinition.IScRef = value;
            OnPropertyChanged(nameof(CustomSimpleShortCircuitCurrent));
            OnPropertyChanged(nameof(CustomSandiaShortCircuitCurrent));
            OnPropertyChanged(nameof(CustomFiveParameterShortCircuitCurrent));
        }

        /// <summary>
        /// The getters read only their own definition's field.
        /// </summary>
        public double? CustomSimpleShortCircuitCurrent
        {
            get => _customModule.SimpleDefinition.IScRef;
            set
            {
                SetCustomShortCircuitCurrent(value);
            }
        }

        public double? CustomSandiaShortCircuitCurrent
        {
            get => _customModule.SandiaDefinition.Isco;

            set
            {
                SetCustomShortCircuitCurrent(value);
            }
        }

        public double? CustomFiveParameterShortCircuitCurrent
        {
            get => _customModule.FiveParameterDefinition.IScRef;

            set
            {
                SetCustomShortCircuitCurrent(value);
            }
        }

        /// <summary>
        /// The open-circuit voltage temperature coefficient maps to BetaOc in Simple, BVoco in
        /// Sandia and BetaOc in five-parameter. The value is copied unchanged, with no unit
        /// conversion between models.
        /// </summary>
        private void SetCustomTemperatureCoefficientOpenCircuitVoltage(double? value)
        {
            _customModule.SimpleDefinition.BetaOc = value;
            _customModule.SandiaDefinition.BVoco = value;
            _customModule.FiveParameterDefinition.BetaOc = value;
            OnPropertyChanged(nameof(CustomSimpleTemperatureCoefficientOpenCircuitVoltage));
            OnPropertyChanged(nameof(CustomSandiaTemperatureCoefficientOpenCircuitVoltage));
            OnPropertyChanged(nameof(CustomFiveParameterTemperatureCoefficientOpenCircuitVoltage));
        }

        /// <summary>
        /// All three coefficient properties write through the setter above.
        /// </summary>
        public double? CustomSimpleTemperatureCoefficientOpenCircuitVoltage
        {
            get => _customModule.SimpleDefinition.BetaOc;

            set
            {
                SetCustomTemperatureCoefficientOpenCircuitVoltage(value);
            }
        }

        public double? CustomSandiaTemperatureCoefficientOpenCircuitVoltage
        {
            get => _customModule.SandiaDefinition.BVoco;

            set
            {
                SetCustomTemperatureCoefficientOpenCircuitVoltage(value);
            }
        }

        public double? CustomFiveParameterTemperatureCoefficientOpenCircuitVoltage
        {
            get => _customModule.FiveParameterDefinition.BetaOc;

            set
            {
                SetCustomTemperatureCoefficientOpenCircuitVoltage(value);
            }
        }

        /// <summary>
        /// The short-circuit current temperature coefficient goes to AlphaSc, AIsc and AlphaSc. The
        /// same number is stored in each definition exactly as entered.
        /// </summary>
        private void SetCustomAlphaIscPercent(double? value)
        {
            _customModule.SimpleDefinition.AlphaSc = value;
            _customModule.SandiaDefinition.AIsc = value;
            _customModule.FiveParameterDefinition.AlphaSc = value;
            OnPropertyChanged(nameof(CustomSimpleAlphaIscPercent));
            OnPropertyChanged(nameof(CustomSandiaAlphaIscPercent));
            OnPropertyChanged(nameof(CustomFiveParameterAlphaIscPercent));
        }

        /// <summary>
        /// These three properties differ only in which definition their getter reads.
        /// </summary>
        public double? CustomSimpleAlphaIscPercent
        {
            get => _customModule.SimpleDefinition.AlphaSc;

            set
            {
                SetCustomAlphaIscPercent(value);
            }
        }

        public double? CustomSandiaAlphaIscPercent
        {
            get => _customModule.SandiaDefinition.AIsc;

            set
            {
                SetCustomAlphaIscPercent(value);
            }
        }

        public double? CustomFiveParameterAlphaIscPercent
        {
            get => _customModule.FiveParameterDefinition.AlphaSc;

            set
            {
                SetCustomAlphaIscPercent(value);
            }
        }

        /// <summary>
        /// The series cell count exists only in Sandia (SeriesCells) and five-parameter (Ns). It is
        /// an int?, so a null entry clears both.
        /// </summary>
        private void SetCustomCellCount(int? value)
        {
            _customModule.SandiaDefinition.SeriesCells = value;
            _customModule.FiveParameterDefinition.Ns = value;
            OnPropertyChanged(nameof(CustomSandiaCellCount));
            OnPropertyChanged(nameof(CustomFiveParameterCellCount));
        }

        /// <summary>
        /// Both cell-count properties share SetCustomCellCount.
        /// </summary>
        public int? CustomSandiaCellCount
        {
            get => _customModule.SandiaDefinition.SeriesCells;

            set
            {
                SetCustomCellCount(value);
            }
        }

        public int? CustomFiveParameterCellCount
        {
            get => _customModule.FiveParameterDefinition.Ns;

            set
            {
                SetCustomCellCount(value);
            }
        }


        /// <summary>
        /// Current at the maximum power point maps to Sandia Impo and five-parameter IMpRef. Simple
        /// has no such field.
        /// </summary>
        private void SetCustomCurrentAtMPP(double? value)
        {
            _customModule.SandiaDefinition.Impo = value;
            _customModule.FiveParameterDefinition.IMpRef = value;
            OnPropertyChanged(nameof(CustomSandiaCurrentAtMPP));
            OnPropertyChanged(nameof(CustomFiveParameterCurrentAtMPP));
        }

        /// <summary>
        /// Both MPP current properties write both definitions.
        /// </summary>
        public double? CustomSandiaCurrentAtMPP
        {
            get => _customModule.SandiaDefinition.Impo;

            set
            {
                SetCustomCurrentAtMPP(value);
            }
        }

        public double? CustomFiveParameterCurrentAtMPP
        {
            get => _customModule.FiveParameterDefinition.IMpRef;

            set
            {
                SetCustomCurrentAtMPP(value);
            }
        }

        /// <summary>
        /// Voltage at the maximum power point maps to Sandia Vmpo and five-parameter VMpRef, and
        /// both properties are notified.
        /// </summary>
        private void SetCustomVoltageAtMPP(double? value)
        {
            _customModule.SandiaDefinition.Vmpo = value;
            _customModule.FiveParameterDefinition.VMpRef = value;
            OnPropertyChanged(nameof(CustomSandiaVoltageAtMPP));
            OnPropertyChanged(nameof(CustomFiveParameterVoltageAtMPP));
        }

        /// <summary>
        /// Both MPP voltage properties write both definitions.
        /// </summary>
        public double? CustomSandiaVoltageAtMPP
        {
            get => _customModule.SandiaDefinition.Vmpo;

            set
            {
                SetCustomVoltageAtMPP(value);
            }
        }

        public double? CustomFiveParameterVoltageAtMPP
        {
            get => _customModule.FiveParameterDefinition.VMpRef;

            set
            {
                SetCustomVoltageAtMPP(value);
            }
        }

        /// <summary>
        /// Name is the module's Model. Setting it re-runs UpdateCommand because both save
        /// predicates require a non-empty Model.
        /// </summary>
        public string Name
        {
            get => _customModule.Model;
            set
            {
                _customModule.Model = value;
                UpdateCommand();
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Holds the path of the last write. SaveAs clears it before showing its dialog.
        /// </summary>
        public string SavedToFilePath { get; set; }

        #endregion

        #region #Methods - Private

        /// <summary>
        /// Calls each command's CanExecute predicate; the returned values are not used here.
        /// </summary>
        private void UpdateCommand()
        {
            SaveAsCommand.CanExecute(null);
            SaveCommand.CanExecute(null);
        }

        /// <summary>
        /// SaveAs needs only a non-empty Model.
        /// </summary>
        private bool CanExecuteSaveAs(object obj)
        {
            if (string.IsNullOrEmpty(_customModule.Model))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save additionally needs a file name attribute and an existing
        /// "&lt;dir&gt;\&lt;attribute&gt;.module" file, so it only overwrites a module saved
        /// before.
        /// </summary>
        private bool CanExecuteSave(object obj)
        {
            if (string.IsNullOrEmpty(_customModule.Model))
            {
                return false;
            }
            else if (string.IsNullOrEmpty(CustomModule.CustomFileNameAttribute))
            {
                return false;
            }
            return File.Exists(FilePaths.GetCustomModuleFilePath(CustomModule.CustomFileNameAttribute));
        }

        /// <summary>
        /// Writes to the existing file without a dialog, then closes with a true result.
        /// </summary>
        private void Save(object obj)
        {
            SaveCustomModuleToFile(FilePaths.GetCustomModuleFilePath(CustomModule.CustomFileNameAttribute));
            DialogResult = true;
        }

        private void SaveAs(object obj)
        {
            string defaultFileName = CustomModule.Model;

            // Each character reported by FindInvalidCharsInFileName is removed from the default
            // name.
            Dictionary<char, char> convertChars = Utils.Utils.FindInvalidCharsInFileName(defaultFileName);
            if (convertChars.Count > 0)
            {
                foreach (char position in convertChars.Keys)
                {
                    defaultFileName = defaultFileName.Replace(position.ToString(), string.Empty);
                }
            }

            string initialDir = FilePaths.GetCustomEquipmentDirectory();

            // The counter probe works as for inverters, but with the ".module" extension:
            // "M.module" is followed by "M (1).module", "M (2).module" and so on.
            string defaultFilePath = string.Format("{0}\\{1}.{2}", initialDir, defaultFileName, "module");
            int fileNameCounter = 1;
            while (File.Exists(defaultFilePath))
            {
                defaultFilePath = string.Format("{0}\\{1} ({2}).{3}", initialDir, defaultFileName, fileNameCounter, "module");
                fileNameCounter++;
            }

            string fileFilter = Locale.LoadString("PVA:Resources:IDS_CustomModuleFilter");
            string title = Locale.LoadString("PVA:Resources:IDS_Save", "PVA:Resources:IDS_Colon");
            SavedToFilePath = string.Empty;
            string savedModuleFile;
            // On cancel, or when GetSaveFilename cannot delete an existing target, nothing is
            // written and DialogResult stays unchanged.
            if (FilePaths.GetSaveFilename(title,
                    fileFilter,
                    out savedModuleFile,
                    Path.GetFileNameWithoutExtension(defaultFilePath),
                    initialDir))
            {
                SaveCustomModuleToFile(savedModuleFile);
                DialogResult = true;
            }
        }

        /// <summary>
        /// The module is written as a binary file through Serializer. Unlike the inverter dialog,
        /// it assigns no new Id and makes no schema conversion.
        /// </summary>
        private void SaveCustomModuleToFile(string filePath)
        {
            SavedToFilePath = filePath;
            Serializer.WriteToBinFile(SavedToFilePath, CustomModule);
        }

        #endregion
    }


}
