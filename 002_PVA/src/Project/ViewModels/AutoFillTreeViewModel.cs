/*
 * Backs a dialog that either builds a whole PV design tree or adds one inverter, combiner or
 * string to the current design, depending on the Mode passed to the constructor. SetMode picks the
 * title, collapses the inputs that mode does not use and pins their counts to 1. The view binds to
 * the count, visibility and inverter properties. The OK command dispatches on the same mode to one
 * of four builders, which pass the counts and the wizard's default module definition to
 * PvDesignTreeWizardViewModel. SelectInverterCommand opens a modal inverter picker and may replace
 * both InverterDefinition and the picker's default.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ManagedLocale;
using KivaCore.ViewModel;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.PvDesignTree.Views;
using PVA.ViewModels;
using Lanlevio.SchemaUtils;

namespace PVA.Project.ViewModels
{
    internal class AutoFillTreeViewModel : ViewModelBase
    {
        /// <summary>
        /// Each count starts at 1 and is passed unchanged to whichever builder runs.
        /// </summary>
        private int _numberOfInverters = 1;
        private int _numberOfCombinersPerInverter = 1;
        private int _numberOfStringPerCombiner = 1;
        private int _numberOfModulesPerString = 1;
        /// <summary>
        /// Visibility fields start at Visible, the enum's zero value, so AutoFill mode leaves every
        /// input shown.
        /// </summary>
        private Visibility _numberOfInvertersVisibility;
        private Visibility _numberOfCombinersPerInverterVisibility;
        private Visibility _inverterSelectVisibility;
        private Visibility _useCombinerVisibility;
        private Visibility _numberOfStringPerCombinerVisisbility;
        /// <summary>
        /// While false, NumberOfStringText shows the per-inverter label.
        /// </summary>
        private bool _useCombiners = false;
        private Mode _mode;
        private PvDesignTreeWizardViewModel _pvDesignTreeWizardViewModel;
        private PvInverterDefinitionViewModel _inverterDefinition;
        /// <summary>
        /// Fixed once in the constructor; both SetMode and OkDialog branch on it.
        /// </summary>
        public enum Mode
        {
            AutoFill,
            Inverter,
            Combiner,
            String
        }

        public AutoFillTreeViewModel(Mode mode, PvDesignTreeWizardViewModel pvDesignTreeWizardViewModel)
        {
            _mode = mode;
            // SetMode only sets this object's own properties, so it can run before the wizard
            // reference is stored.
            this.SetMode(_mode);

            _pvDesignTreeWizardViewModel = pvDesignTreeWizardViewModel;

            // Both commands can always execute.
            this.SelectInverterCommand = new DelegateCommand(SelectInverter, x => { return true; });
            this.OkDialogCommand = new DelegateCommand(OkDialog, x => { return true; });
            // Starts from the wizard's default or first inverter definition, so AutoFill and
            // Inverter modes have an inverter even if the picker is never opened.
            this.InverterDefinition = _pvDesignTreeWizardViewModel.GetDefaultOrFirstInverterDefinition();
        }

        #region Bindings
        //### Required for binding
        public ICommand SelectInverterCommand { get; private set; }
        public ICommand OkDialogCommand { get; private set; }

        public string Title { get; private set; }

        public Visibility NumberOfInvertersVisibility
        {
            get { return _numberOfInvertersVisibility; }
            set
            {
                _numberOfInvertersVisibility = value;
                OnPropertyChanged("NumberOfInvertersVisibility");
            }
        }

        public Visibility NumberOfCombinersPerInverterVisibility
        {
            get { return _numberOfCombinersPerInverterVisibility; }
            set 
            { 
                _numberOfCombinersPerInverterVisibility = value;
                OnPropertyChanged("NumberOfCombinersPerInverterVisibility");
            }
        }

        public Visibility InverterSelectVisibility
        {
            get { return _inverterSelectVisibility; }
            set 
            {
                _inverterSelectVisibility = value;
                OnPropertyChanged("InverterSelectVisibility");
            }
        }

        public Visibility UseCombinerVisibility
        {
            get { return _useCombinerVisibility; }
            set
            {
                _useCombinerVisibility = value;
                OnPropertyChanged("UseCombinerVisibility");
            }
        }

        public Visibility NumberOfStringPerCombinerVisisbility
        {
            get { return _numberOfStringPerCombinerVisisbility; }
            set
            {
                _numberOfStringPerCombinerVisisbility = value;
                OnPropertyChanged("NumberOfStringPerCombinerVisisbility");
            }
        }

        /// <summary>
        /// The label is computed from UseCombiners and has no backing field.
        /// </summary>
        public string NumberOfStringText
        {
            get
            {
                if (UseCombiners == false)
                {
                    return Locale.LoadString("PVA:Resources:IDS_NumberOfStringsPerInverter", "PVA:Resources:IDS_Colon");
                }

                return Locale.LoadString("PVA:Resources:IDS_NumberOfStringsPerCombiner", "PVA:Resources:IDS_Colon");
            }
        }

        public int NumberOfInverters
        {
            get { return _numberOfInverters; }
            set
            {
                _numberOfInverters = value;
                OnPropertyChanged("NumberOfInverters");
            }
        }
        public int NumberOfCombinersPerInverter
        {
            get { return _numberOfCombinersPerInverter; }
            set
            {
                _numberOfCombinersPerInverter = value;
                OnPropertyChanged("NumberOfCombinersPerInverter");
            }
        }

        public int NumberOfStringPerCombiner
        {
            get { return _numberOfStringPerCombiner; }
            set
            {
                _numberOfStringPerCombiner = value;
                OnPropertyChanged("NumberOfStringPerCombiner");
            }
        }
        public int NumberOfModulesPerString
        {
            get { return _numberOfModulesPerString; }
            set
            {
                _numberOfModulesPerString = value;
                OnPropertyChanged("NumberOfModulesPerString");
            }
        }

        public PvInverterDefinitionViewModel InverterDefinition
        {
            get { return _inverterDefinition; }
            set
            {
                _inverterDefinition = value;
                OnPropertyChanged("InverterDefinition");
            }
        }

        public bool UseCombiners
        {
            get { return _useCombiners; }
            set
            {
                _useCombiners = value;
                OnPropertyChanged("UseCombiners");
                // NumberOfStringText depends on UseCombiners, so its binding must be told it
                // changed as well.
                OnPropertyChanged("NumberOfStringText");
            }
        }
        #endregion

        /// <summary>
        /// Waits for equipment loading, then shows the wizard's shared inverter picker modally over
        /// the project wizard window, with the current inverter preselected.
        /// </summary>
        private void SelectInverter(object obj)
        {
            App.WaitEquipmentLoading();

            LoadInverterView loadInverterView = new LoadInverterView() { Height = 550.0, Title = Locale.LoadString("PVA:Resources:IDS_ChangeInverter")};
            OwnerWindowService.LoadInverterWindow = loadInverterView;
            loadInverterView.DataContext = _pvDesignTreeWizardViewModel.LoadInverterViewModel;
            loadInverterView.Owner = OwnerWindowService.ProjectWizardWindow;
            _pvDesignTreeWizardViewModel.LoadInverterViewModel.Select(InverterDefinition);

            // Cancelling or closing the picker leaves InverterDefinition unchanged.
            if (loadInverterView.ShowDialog() == true)
            {
                var newInverterDefinition = _pvDesignTreeWizardViewModel.LoadInverterViewModel.GetCurrentInverterDefinition();
                // Only an inverter with a different Id replaces the current one.
                if (_pvDesignTreeWizardViewModel.LoadInverterViewModel.IsNewInverterSelected(newInverterDefinition.Id, this.InverterDefinition.Id))
                {
                    this.InverterDefinition = newInverterDefinition;
                    // When clicking Okay button, the new inverter 
                    // will be the inverter that is applied to nodes under the selected node 
                    // only when it is different from the default one.
                    _pvDesignTreeWizardViewModel.LoadInverterViewModel.DefaultInverterDefinition = newInverterDefinition;

                }
            }
        }

        /// <summary>
        /// The mode chosen at construction selects exactly one builder; no other mode value has a
        /// branch.
        /// </summary>
        private void OkDialog(object obj)
        {
            if (_mode == Mode.AutoFill)
            {
                CreateNewDesign();
            }
            else if (_mode == Mode.Inverter)
            {
                AddInverterToCurrentDesign();
            }
            else if (_mode == Mode.Combiner)
            {
                AddCombinerToCurrentDesign();
            }
            else if (_mode == Mode.String)
            {
                AddStringToDcSource();
            }
        }

        /// <summary>
        /// The selected container must be a combiner or an inverter DC input. Its aggregated view
        /// model is the system node for the new string, and any other container throws. The string
        /// gets NumberOfModulesPerString modules of the wizard's default module.
        /// </summary>
        private void AddStringToDcSource()
        {
            var selectedContainer = _pvDesignTreeWizardViewModel.GetSelectedContainer();
            ISystemNodeViewModel systemNode = null;

            if (selectedContainer is PvCombinerTreeViewModel)
            { systemNode = ((PvCombinerTreeViewModel)selectedContainer).AggregatedViewModel; }
            else if (selectedContainer is PvInverterDcInputTreeViewModel)
            { systemNode = ((PvInverterDcInputTreeViewModel)selectedContainer).AggregatedViewModel; }
            else { throw new Exception(); }

            PvDesignTreeWizardViewModel.AddPvString(selectedContainer, NumberOfModulesPerString, _pvDesignTreeWizardViewModel.LoadModuleViewModel.DefaultModuleDefinition.Id, systemNode);
        }

        /// <summary>
        /// Uses the same container check as AddStringToDcSource. The new combiner receives
        /// NumberOfStringPerCombiner strings, each with NumberOfModulesPerString default modules.
        /// </summary>
        private void AddCombinerToCurrentDesign()
        {
            var selectedContainer = _pvDesignTreeWizardViewModel.GetSelectedContainer();
            ISystemNodeViewModel systemNode = null;

            if (selectedContainer is PvCombinerTreeViewModel)
            { systemNode = ((PvCombinerTreeViewModel)selectedContainer).AggregatedViewModel; }
            else if (selectedContainer is PvInverterDcInputTreeViewModel)
            { systemNode = ((PvInverterDcInputTreeViewModel)selectedContainer).AggregatedViewModel; }
            else { throw new Exception(); }

            PvDesignTreeWizardViewModel.AddPvCombiner(selectedContainer, NumberOfStringPerCombiner, NumberOfModulesPerString,
                            _pvDesignTreeWizardViewModel.LoadModuleViewModel.DefaultModuleDefinition.Id, systemNode);
        }

        /// <summary>
        /// The wizard creates the inverter from InverterDefinition. FillPvInverter then gets
        /// UseCombiners and all three lower counts, so the fill depends on whether combiners are
        /// enabled.
        /// </summary>
        private void AddInverterToCurrentDesign()
        {
            // Add a new inverter to current design.
            PvInverterViewModel pvInverterViewModel = _pvDesignTreeWizardViewModel.AddNewInverter(InverterDefinition);

            PvDesignTreeWizardViewModel.FillPvInverter(pvInverterViewModel, UseCombiners, NumberOfCombinersPerInverter,
                    NumberOfStringPerCombiner, NumberOfModulesPerString,
                    _pvDesignTreeWizardViewModel.LoadModuleViewModel.DefaultModuleDefinition.Id);
        }

        /// <summary>
        /// Builds a complete design from every count, the default module definition and the current
        /// inverter definition. The result is then passed to the wizard, which installs it as the
        /// new design.
        /// </summary>
        private void CreateNewDesign()
        {
            PvDesignViewModel pvDesignViewModel = PvDesignTreeWizardViewModel.CreatePvDesignType(UseCombiners, NumberOfInverters,
                    NumberOfCombinersPerInverter, NumberOfStringPerCombiner,
                    NumberOfModulesPerString, _pvDesignTreeWizardViewModel.LoadModuleViewModel.DefaultModuleDefinition, InverterDefinition);

            _pvDesignTreeWizardViewModel.CreateNewDesign(pvDesignViewModel);
        }

        private void SetMode(Mode mode)
        {
            // AutoFill changes only the title. Each other mode collapses the inputs above its own
            // level and pins those counts to 1.
            switch (mode)
            {
                case Mode.AutoFill:
                    this.Title = Locale.LoadString("PVA:Resources:IDS_AutofillTree");
                    break;
                case Mode.Inverter:
                    this.Title = Locale.LoadString("PVA:Resources:IDS_AddInverter");
                    this.NumberOfInvertersVisibility = Visibility.Collapsed;
                    this.NumberOfInverters = 1;
                    break;
                case Mode.Combiner:
                    this.Title = Locale.LoadString("PVA:Resources:IDS_AddCombiner");
                    // Forces combiners on and hides the toggle, so the string count label always
                    // reads per combiner in this mode.
                    this.UseCombiners = true;
                    this.NumberOfInvertersVisibility = Visibility.Collapsed;
                    this.NumberOfCombinersPerInverterVisibility = Visibility.Collapsed;
                    this.InverterSelectVisibility = Visibility.Collapsed;
                    this.UseCombinerVisibility = Visibility.Collapsed;
                    this.NumberOfCombinersPerInverter = 1;
                    break;
                case Mode.String:
                    this.Title = Locale.LoadString("PVA:Resources:IDS_AddString");
                    // In String mode only the modules-per-string input stays visible.
                    this.NumberOfInvertersVisibility = Visibility.Collapsed;
                    this.NumberOfCombinersPerInverterVisibility = Visibility.Collapsed;
                    this.NumberOfStringPerCombinerVisisbility = Visibility.Collapsed;
                    this.InverterSelectVisibility = Visibility.Collapsed;
                    this.UseCombinerVisibility = Visibility.Collapsed;
                    this.NumberOfStringPerCombiner = 1;
                    break;
            }
        }

    }
}
