/*
 * A dialog view model for editing a custom inverter. It works on a deep clone of the chosen
 * inverter whose Manufacturer is set to "Custom". Save overwrites the existing file named by
 * CustomFileNameAttribute, and SaveAs finds a free default name and asks for a path through a save
 * dialog. Both write XML, record the path in SavedToFilePath and set DialogResult to true, while
 * Cancel sets it to false.
 */
using System;
using System.Windows.Input;
using PVA.Controls;
using PVA.Utils;
using ManagedLocale;
using PVA.ViewModels.SchemaViewModels;
using KivaCore.ViewModel;
using System.IO;
using System.Collections.Generic;

namespace PVA.PvDesignTree.Views
{
    public class CustomInverterViewModel:ViewModelBase
    {
        #region #Fields
        /// <summary>
        /// This is the copy being edited, so the inverter passed to the constructor is not changed
        /// by this dialog.
        /// </summary>
        private PvInverterDefinitionViewModel _customInverter;

        /// <summary>
        /// A public mutable static whose value is written into the Manufacturer of every copy this
        /// constructor makes.
        /// </summary>
        public static string CustomInverterManufacturer = "Custom";

        /// <summary>
        /// Stays null until Save, SaveAs or Cancel assigns it.
        /// </summary>
        private bool? _dialogResult;
        #endregion

        #region #Ctor and Overrides

        public CustomInverterViewModel(PvInverterDefinitionViewModel fromInverter)
        {
            _customInverter = fromInverter.DeepClone();
            // This runs after the clone, so only the copy is relabelled.
            _customInverter.Manufacturer = CustomInverterManufacturer;
            SaveAsCommand = new DelegateCommand(SaveAs, CanExecuteSaveAs);
            SaveCommand = new DelegateCommand(Save, CanExecuteSave);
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

        public PvInverterDefinitionViewModel CustomInverter 
        { 
            get => _customInverter; 
            set
            {
                _customInverter = value;
                OnPropertyChanged(nameof(CustomInverter));
            }
        }

        /// <summary>
        /// Name is the inverter's Model. Setting it re-runs UpdateCommand because both save
        /// predicates depend on Model being non-empty.
        /// </summary>
        public string Name 
        { 
            get => _customInverter.Model; 
            set
            {
                _customInverter.Model= value;
                UpdateCommand();
                OnPropertyChanged(nameof(Name));
            }
        }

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

        private bool CanExecuteSaveAs(object obj)
        {
            if (string.IsNullOrEmpty(_customInverter.Model))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Save is only offered for an existing custom file. Model and CustomFileNameAttribute must
        /// both be non-empty, and the file must already exist in the custom equipment directory.
        /// For example, an attribute "Inv1" requires "&lt;dir&gt;\Inv1.inverter" to exist.
        /// </summary>
        private bool CanExecuteSave(object obj)
        {
            if (string.IsNullOrEmpty(_customInverter.Model))
            {
                return false;
            }
            else if(string.IsNullOrEmpty(_customInverter.CustomFileNameAttribute))
            {
                return false;
            }
            return File.Exists(FilePaths.GetCustomInverterFilePath(_customInverter.CustomFileNameAttribute));
        }

        private void Save(object obj)
        {
            SaveCustomInverterToFile(FilePaths.GetCustomInverterFilePath(_customInverter.CustomFileNameAttribute));
            DialogResult = true;
        }

        /// <summary>
        /// SaveAs builds a default file name from Model and then lets the user choose the final
        /// path.
        /// </summary>
        private void SaveAs(object obj)
        {
            string defaultFileName = CustomInverter.Model;

            // Only the keys of the returned map are used. Each key character is removed from the
            // name, so "A/B" becomes "AB" if '/' is reported.
            Dictionary<char, char> convertChars = Utils.Utils.FindInvalidCharsInFileName(defaultFileName);
            if (convertChars.Count > 0)
            {
                foreach (char position in convertChars.Keys)
                {
                    defaultFileName = defaultFileName.Replace(position.ToString(), string.Empty);
                }
            }

            string initialDir = FilePaths.GetCustomEquipmentDirectory();

            string defaultFilePath = string.Format("{0}\\{1}.{2}", initialDir, defaultFileName, "inverter");
            // Counting starts at 1, and this loop probes names until one does not exist. If
            // "Inv.inverter" exists, it tries "Inv (1).inverter", then "Inv (2).inverter", and so
            // on.
            int fileNameCounter = 1;
            while (File.Exists(defaultFilePath))
            {
                defaultFilePath = string.Format("{0}\\{1} ({2}).{3}", initialDir, defaultFileName, fileNameCounter, "inverter");
                fileNameCounter++;
            }

            string fileFilter = Locale.LoadString("PVA:Resources:IDS_CustomInverterFilter");
            string title = Locale.LoadString("PVA:Resources:IDS_Save", "PVA:Resources:IDS_Colon");
            // This is cleared before the dialog, so it stays empty if the user cancels or
            // GetSaveFilename returns false.
            SavedToFilePath = string.Empty;
            string savedInverterFile;
            // The dialog receives only the name without its extension. When it returns false,
            // nothing is written and DialogResult keeps its value, so the dialog stays open.
            if (FilePaths.GetSaveFilename(title,
                    fileFilter,
                    out savedInverterFile,
                    Path.GetFileNameWithoutExtension(defaultFilePath),
                    initialDir))
            {
                 SaveCustomInverterToFile(savedInverterFile);
                 DialogResult = true;
            }
        }

        private void SaveCustomInverterToFile(string filePath)
        {
            // Every write assigns a new GUID Id, including a Save that overwrites an existing
            // file.
            CustomInverter.Id = Guid.NewGuid().ToString();
            var customInverterSchema = CustomInverter.ToPvInverterDefinitionType();
            SavedToFilePath = filePath;
            XmlSerializeHelper.WriteToXmlFile(SavedToFilePath, customInverterSchema);
        }

        #endregion
    }
}
