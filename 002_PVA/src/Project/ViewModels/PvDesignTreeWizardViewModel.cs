/*
 * Drives a wizard's editable PV design tree. It holds the current PvDesignViewModel, builds a
 * PvSystemTreeViewModel over it, and exposes commands that add inverters, strings and combiners
 * through AutoFillTreeWindow dialogs, swap module or inverter definitions through picker dialogs,
 * and delete nodes. SelectedItem and IsShowDcInputEnabled together decide which commands can run
 * and which container receives new strings or combiners. Most tree-changing operations finish by
 * calling UpdatePvDesignTreeNames so displayed names follow the naming updater. Static helpers
 * build whole designs of inverters, combiners, strings and modules in one pass, and
 * CheckActiveMeasurement prunes active-measurement nodes that no longer match the tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ManagedLocale;
using KivaCore;
using KivaCore.PvEquipmentDatabase;
using KivaCore.Utils;
using Lanlevio.SchemaUtils;
using PVA.Project.Views;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.PvDesignTree.Views;
using PVA.Utils;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using PVA.Windows;
using MessageBox = PVA.Windows.MessageBox;


namespace PVA.Project.ViewModels
{
    /// <summary>
    /// Passes this instance to the tree root, the name updater and each AutoFillTreeViewModel it
    /// opens, so those objects work against this wizard's current design and selection.
    /// </summary>
    public class PvDesignTreeWizardViewModel : KivaCore.ViewModel.ViewModelBase, IPvDesignTreeViewModel
    {
        /// <summary>
        /// The design the tree is built over. LoadNewPvDesignViewModel replaces it as a whole, and
        /// the tree root is then rebuilt to match.
        /// </summary>
        private PvDesignViewModel _pvDesignViewModel;

        /// <summary>
        /// Assigned directly in the constructor rather than through SelectedItem, because the
        /// setter runs UpdateCommands, and the commands do not exist yet at that point.
        /// </summary>
        private HierarchicalItemViewModel _selectedItem;

        /// <summary>
        /// Both picker view models live as long as the wizard and are reused by every change
        /// dialog, so their default definitions carry the last accepted choice forward.
        /// </summary>
        private LoadModuleViewModel _loadModuleViewModel;
        private LoadInverterViewModel _loadInverterViewModel;
                
        /// <summary>
        /// The root and the two collections derived from it change together, and only in the
        /// TreeRootElement setter.
        /// </summary>
        private PvSystemTreeViewModel _treeRootElement;
        private List<HierarchicalItemViewModel> _treeElements;
        private IEnumerable<HierarchicalItemViewModel> _treeElementsWithoutSystem;
        
        /// <summary>
        /// When false, trackers and inverters can take strings and combiners directly, and
        /// GetSelectedContainer resolves them to their first DC input.
        /// </summary>
        private bool _isShowDcInputEnabled;
        private bool _showModules;

        /// <summary>
        /// Recreated by LoadNewPvDesignViewModel whenever the design is replaced.
        /// </summary>
        private PvDesignTreeNameUpdater _pvDesignTreeNameUpdater;
        
        /// <summary>
        /// Manufacturer names given to the placeholder module and inverter definitions built by
        /// SetDefaultModuleDefinition and CreateUndefinedDesign.
        /// </summary>
        public static string UndefinedModuleManufacturer = "Undefined Module";
        public static string UndefinedInverterManufacturer = "Undefined Inverter";

        /// <summary>
        /// Order matters here. The picker view models must exist before SetDefaultModuleDefinition
        /// writes into them, and the design must be set before it is read. The tree root needs the
        /// design, and the name updater must exist before the first name update. The commands are
        /// created last, which is why the selection is set through the field and not the property.
        /// </summary>
        public PvDesignTreeWizardViewModel(PvDesignViewModel pvDesignViewModel, bool showModules,IMeasureManager measureManager)
        {
            _loadModuleViewModel = new LoadModuleViewModel();
            _loadInverterViewModel = new LoadInverterViewModel();
            
            _showModules = showModules;
            PvDesignViewModel = pvDesignViewModel;
            SetDefaultModuleDefinition();
            // The last inverter definition in the design becomes the picker's default. With no
            // definitions, the picker keeps whatever default it started with.
            if (PvDesignViewModel.InverterDefinitions.Count > 0)
            {
                PvInverterDefinitionViewModel inverterDefinition = PvDesignViewModel.InverterDefinitions.Last();
                _loadInverterViewModel.DefaultInverterDefinition = inverterDefinition;
            }

            TreeRootElement = new PvSystemTreeViewModel(this);
            _selectedItem = TreeRootElement;

            _pvDesignTreeNameUpdater = new PvDesignTreeNameUpdater(measureManager, this);
            UpdatePvDesignTreeNames();
            // Adding an inverter is always allowed, whatever is selected.
            NewInverterCommand = new DelegateCommand(x => NewInverter(), x => { return true; });
            NewStringCommand = new DelegateCommand(x => NewString(), CanExecuteNewString);
            NewCombinerCommand = new DelegateCommand(x => NewCombiner(), CanExecuteNewCombiner);

            ChangeInverterCommand = new DelegateCommand(x => ChangeInverterDefinition(), CanExecuteChangeInverter);
            DeleteCommand = new DelegateCommand(x => DeleteItem(), CanExecuteDeleteCommand);
 
            ModulePropertiesCommand = new DelegateCommand(x => ShowModuleProperties(), x => { return true; });
            ChangeModuleDefinitionCommand = new DelegateCommand(x => ChangeModuleDefinition(), x => { return true; });

            AutoConfigCommand = new DelegateCommand(x => ShowAutoConfigPage(), x => { return true; });

            SettingCommand = new DelegateCommand(x => ShowSetting(), x => { return true; });
        }

        /// <summary>
        /// Every accepted edit in this class funnels through here to refresh node names.
        /// </summary>
        public void UpdatePvDesignTreeNames()
        {
            _pvDesignTreeNameUpdater.Update();
        }

        /// <summary>
        /// Uses the measure manager of the currently open project zip.
        /// </summary>
        public void CheckActiveMeasurement()
        {
            CheckActiveMeasurement(App.Current.Controller.PvaPcProjectZip.MeasureManager);
        }

        /// <summary>
        /// Returns early when no active measurement is assigned. Each node in the measurement is
        /// kept only if its NodeId is still in the tree and, for a saved measurement, stored data
        /// also exists for that node at the measurement's timestamp. Kept entries are replaced by
        /// the matching tree item. Failed ones are collected and removed after the scan. For
        /// example, with 3 nodes and 1 missing, one is removed and UpdateActiveMeasurement runs
        /// once.
        /// </summary>
        internal void CheckActiveMeasurement(PvaMeasuresManager measureManager)
        {
            if (!measureManager.IsActiveMeasurementAssigned())
            {
                return;
            }

            List<INodePath> nodesToDelete = new List<INodePath>();
            bool dolistSave = false;
            List<INodePath> nodesPath = measureManager.ActiveMeasurement.Nodes;
            for (int i = 0; i < nodesPath.Count; i++)
            {
                // Each entry in the measurement's node list is expected to implement
                // IMeasureStore, since the cast result is read without a check.
                var nodeId = (nodesPath[i] as IMeasureStore).NodeId;
                bool active = false;
                // A saved measurement is checked against stored data by node id and timestamp and
                // against the tree; an unsaved one can only be checked against what is in the tree.
                if (measureManager.IsActiveMeasurementSaved())
                {
                    // Both checks must pass. A node with stored data that has left the tree, or
                    // one still in the tree with no data at this timestamp, is dropped.
                    active = measureManager.FindMeasurement(nodeId, measureManager.ActiveMeasurement.DateTime)
                             && FindHierarchicalItemViewModel(TreeElementsWithoutSystem, nodeId) != null;
                }
                else
                {      
                    var node=FindHierarchicalItemViewModel(TreeElementsWithoutSystem, (nodesPath[i] as IMeasureStore).NodeId);
                    active = (node !=  null);
                }
                if (!active)
                {
                    nodesToDelete.Add(nodesPath[i]);
                }
                else
                {
                    // Replaces the entry in place by index, so the list is only reassigned here
                    // and not shrunk until the loop ends.
                    nodesPath[i]=(INodePath)FindHierarchicalItemViewModel(TreeElementsWithoutSystem, nodeId);
                }
            }
            // Counts are compared before any removal. When every node failed (for example 2 of 2),
            // the measurement's save-to-project state is reset. An empty node list also meets this
            // test, since 0 equals 0.
            if (nodesToDelete.Count == nodesPath.Count)
            {
                measureManager.ActiveMeasurement.ResetSaveToProject();
            }
            // Removal waits until after the indexed scan, so the loop above sees the list
            // unchanged while it reads it.
            foreach (var dn in nodesToDelete)
            {
                // The flag becomes true only if at least one node is removed, so
                // UpdateActiveMeasurement is skipped when nothing changed.
                dolistSave = true;
                measureManager.ActiveMeasurement.Nodes.Remove(dn);
            }
            if (dolistSave)
            {
                measureManager.UpdateActiveMeasurement();
            }
        }

        /// <summary>
        /// A depth-first, pre-order search that returns the first item implementing IMeasureStore
        /// whose NodeId matches. Other items are not matched, but their children are still
        /// searched. A null source, such as a leaf with no Children, yields null.
        /// </summary>
        public HierarchicalItemViewModel FindHierarchicalItemViewModel(IEnumerable<HierarchicalItemViewModel> source, string nodeId)
        {
            if (source == null)
            {
                return null;
            }

            foreach (HierarchicalItemViewModel item in source)
            {
                var node = item as IMeasureStore;
                if (node!=null && node.NodeId == nodeId)
                {
                    return item;
                }
                var result = FindHierarchicalItemViewModel(item.Children, nodeId);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Works the same way as the NodeId search, but compares Path, and only on items that
        /// implement IMeasureStore.
        /// </summary>
        public HierarchicalItemViewModel FindHierarchicalItemFromPathViewModel(IEnumerable<HierarchicalItemViewModel> source, string path)
        {
            if (source == null)
            {
                return null;
            }

            foreach (HierarchicalItemViewModel item in source)
            {
                if (item is IMeasureStore && item.Path == path)
                {
                    return item;
                }
                var result = FindHierarchicalItemFromPathViewModel(item.Children, path);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        #region "wpf properties"

        /// <summary>
        /// The setter derives both collections from the new root and raises all three
        /// notifications. A binding to TreeElements starts at the system node, while one to
        /// TreeElementsWithoutSystem starts at its children.
        /// </summary>
        public PvSystemTreeViewModel TreeRootElement
        {
            get
            {
                return _treeRootElement;
            }
            set
            {
                _treeRootElement = value;
                _treeElements = new List<HierarchicalItemViewModel> { _treeRootElement };
                // Stores the reference that Children returns at this moment. No copy is made here.
                _treeElementsWithoutSystem = _treeRootElement.Children;
                OnPropertyChanged("TreeElementsWithoutSystem");
                OnPropertyChanged("TreeRootElement");
                OnPropertyChanged("TreeElements");
            }
        }

        public IEnumerable<HierarchicalItemViewModel> TreeElementsWithoutSystem
        {
            get
            {
                return _treeElementsWithoutSystem;
            }
        }

        public List<HierarchicalItemViewModel> TreeElements
        {
            get
            {
                return _treeElements;
            }
        }

        /// <summary>
        /// The new value is stored before OnIsShowDcInputChanged runs, so the inverters, the
        /// command checks and the name update all see the new state.
        /// </summary>
        public bool IsShowDcInputEnabled
        {
            get
            {
                return _isShowDcInputEnabled;
            }
            set
            {
                _isShowDcInputEnabled = value;
                OnIsShowDcInputChanged();
                OnPropertyChanged("IsShowDcInputEnabled");
            }
        }

        /// <summary>
        /// Refreshes the commands and prepares a selected string before notifying bindings. Null is
        /// accepted: every selection-based CanExecute uses type tests, which are false for null.
        /// </summary>
        public HierarchicalItemViewModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                UpdateCommands();
                UpdateContext();
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Replacing this view model also replaces where default module definitions are read from
        /// and written to.
        /// </summary>
        public LoadModuleViewModel LoadModuleViewModel
        {
            get
            {
                return _loadModuleViewModel;
            }
            set
            {
                _loadModuleViewModel = value;
                OnPropertyChanged("LoadModuleViewModel");
            }
        }

        /// <summary>
        /// Fixed by the constructor argument; there is no setter.
        /// </summary>
        public bool ShowModules
        {
            get { return _showModules; }
        }

        public LoadInverterViewModel LoadInverterViewModel
        {
            get
            {
                return _loadInverterViewModel;
            }
            set
            {
                _loadInverterViewModel = value;
                OnPropertyChanged("LoadInverterViewModel");
            }
        }

        #endregion

        #region Design-Time Tree Event Handlers

        public ICommand NewInverterCommand
        {
            get; private set;
        }

        public ICommand NewStringCommand
        {
            get; private set;
        }

        public ICommand NewCombinerCommand
        {
            get; private set;
        }

        

        public ICommand ChangeInverterCommand
        {
            get; private set;
        }

        public ICommand DeleteCommand
        {
            get; private set;
        }

        public ICommand ChangeModuleDefinitionCommand
        {
            get; private set;
        }

        public ICommand ModulePropertiesCommand
        {
            get;
            private set;
        }

        public ICommand AutoConfigCommand
        {
            get;
            private set;
        }

        public ICommand SettingCommand
        {
            get;
            private set;
        }

        #endregion
        
        /// <summary>
        /// Produces a design type from the current view model through ToPvDesignType, on every
        /// call.
        /// </summary>
        public PvDesignType GetPvDesignType()
        {
            PvDesignType pvDesignType = PvDesignViewModel.ToPvDesignType();
            return pvDesignType;
        }

        public PvInverterDefinitionViewModel GetInverterDefinition(string id)
        {
            return PvDesignViewModel.GetInverterDefinition(id);
        }

        public PvDesignViewModel PvDesignViewModel
        {
            get
            {
                return _pvDesignViewModel;
            }

            private set
            {
                _pvDesignViewModel = value;
                OnPropertyChanged("PvDesignViewModel");
            }
        }

        /// <summary>
        /// Prefers the last accepted or design-derived default. It falls back to the picker's first
        /// definition only when no default has been set.
        /// </summary>
        public PvInverterDefinitionViewModel GetDefaultOrFirstInverterDefinition()
        {
            PvInverterDefinitionViewModel inverterDefinition = LoadInverterViewModel.DefaultInverterDefinition;
            if (inverterDefinition == null)
            {
                inverterDefinition = LoadInverterViewModel.GetFirstInverterDefinition();
            }
            return inverterDefinition;
        }

        /// <summary>
        /// The naming convention is copied from the outgoing design into the incoming one, so the
        /// user's naming setting survives the swap. After the swap it repeats the constructor's
        /// default-definition setup, rebuilds the root, recreates the name updater without a
        /// measure manager, and clears the selection. It does not call UpdatePvDesignTreeNames. If
        /// the new design has no inverter definitions, the previous inverter default stays in
        /// place.
        /// </summary>
        public void LoadNewPvDesignViewModel(PvDesignViewModel newPvDesignViewModel)
        {
            ArrayNavigatorNamingConventionType arrayNavigatorNamingConvention = PvDesignViewModel.ArrayNavigatorNamingConvention;
            newPvDesignViewModel.ArrayNavigatorNamingConvention = arrayNavigatorNamingConvention;
            PvDesignViewModel = newPvDesignViewModel;
            SetDefaultModuleDefinition();
            if (PvDesignViewModel.InverterDefinitions.Count > 0)
            {
                PvInverterDefinitionViewModel inverterDefinition = PvDesignViewModel.InverterDefinitions.Last();
                _loadInverterViewModel.DefaultInverterDefinition = inverterDefinition;
            }

            TreeRootElement = new PvSystemTreeViewModel(this);
            _pvDesignTreeNameUpdater = new PvDesignTreeNameUpdater(null, this);
            // Goes through the property so the commands are re-evaluated and bindings learn that
            // nothing is selected.
            SelectedItem = null;
            OnPropertyChanged("TreeElements");
        }

        /// <summary>
        /// Sets the node's own IsSelected flag and then routes through SelectedItem, so commands
        /// and context update as they do for a user click.
        /// </summary>
        public void SelectTreeItem(HierarchicalItemViewModel hierarhicalItemViewModel)
        {
            hierarhicalItemViewModel.IsSelected = true;
            SelectedItem = hierarhicalItemViewModel;
        }

        /// <summary>
        /// Uses the design's module definition if it has one. Otherwise it builds a placeholder
        /// whose Sandia, five-parameter and simple sub-definitions are all freshly constructed,
        /// with UndefinedModuleManufacturer on both the type and the definition. Either way the
        /// chosen definition is written back to the design, so after this call the design's module
        /// definition is the picker's default.
        /// </summary>
        private void SetDefaultModuleDefinition()
        {
            if (PvDesignViewModel.ModuleDefinition != null)
            {
                PvModuleDefinitionViewModel pvModuleDefinitionViewModel = PvDesignViewModel.ModuleDefinition;

                _loadModuleViewModel.DefaultModuleDefinition = pvModuleDefinitionViewModel;
                
            }
            else
            {
                PvModuleDefinitionType pvModuleDefinitionType = new PvModuleDefinitionType();
                ModuleDefinition moduleDefinition = new ModuleDefinition();
                moduleDefinition.SandiaDefinition=new ModuleDefinition.SandiaModuleDefinition();
                moduleDefinition.FiveParameterDefinition=new ModuleDefinition.FiveParameterModuleDefinition();
                moduleDefinition.SimpleDefinition=new ModuleDefinition.SimpleModuleDefinition();
                
                pvModuleDefinitionType.Manufacturer = UndefinedModuleManufacturer;
                moduleDefinition.Manufacturer = UndefinedModuleManufacturer;

                PvModuleDefinitionViewModel pvModuleDefinitionViewModel = new PvModuleDefinitionViewModel(pvModuleDefinitionType, moduleDefinition);
                                
                _loadModuleViewModel.DefaultModuleDefinition = pvModuleDefinitionViewModel;                
            }
            PvDesignViewModel.ChangeModuleDefinition(_loadModuleViewModel.DefaultModuleDefinition);
        }

        #region Design-Time Tree Event Handlers

        private void ChangeModuleDefinition()
        {
            // Blocks until equipment loading finishes, so the picker opens with its data ready.
            App.WaitEquipmentLoading();

            LoadModelView loadModelView = new LoadModelView() 
            {
                Height = 600,
                Title = Locale.LoadString("PVA:Resources:IDS_ChangeModule")
            };
            loadModelView.DataContext = _loadModuleViewModel;
            // Preselects the current default, so the dialog opens on the module already in use.
            _loadModuleViewModel.Select(_loadModuleViewModel.DefaultModuleDefinition);
            
            loadModelView.Owner = OwnerWindowService.ProjectWizardWindow;
            // Registers the dialog globally so other code can find the open load window through
            // OwnerWindowService.
            OwnerWindowService.LoadModelWindow = loadModelView;
            var result = loadModelView.ShowDialog();
            // ShowDialog returns a nullable bool. Only true applies the choice; false or null
            // leave both the default and the design unchanged.
            if (result == true)
            {
                _loadModuleViewModel.DefaultModuleDefinition = _loadModuleViewModel.GetCurrentModuleDefinition();
                PvDesignViewModel.ChangeModuleDefinition(_loadModuleViewModel.DefaultModuleDefinition);
            }
        }

        /// <summary>
        /// Opens a modal, read-only description of the current default module definition.
        /// </summary>
        private void ShowModuleProperties()
        {
            new ValueDescriptionView("PVA:Resources:IDS_ModuleProperties")
            {
                DataContext = ValueDescription.CreateDescription(_loadModuleViewModel.DefaultModuleDefinition),
                Owner = OwnerWindowService.ProjectWizardWindow,
            }.
            ShowDialog();
        }
        
        /// <summary>
        /// Expects SelectedItem to be an inverter node, which CanExecuteChangeInverter ensures on
        /// the command path. The node's Id is used to preselect that inverter's current definition
        /// in the picker.
        /// </summary>
        public void ChangeInverterDefinition()
        {
            App.WaitEquipmentLoading();

            PvInverterTreeViewModel inverterTreeViewModel = SelectedItem as PvInverterTreeViewModel;

            LoadInverterView loadInverterView = new LoadInverterView()
            {
                Height = 550,
                Title = Locale.LoadString("PVA:Resources:IDS_ChangeInverter")
            };
            OwnerWindowService.LoadInverterWindow = loadInverterView;
            loadInverterView.DataContext = _loadInverterViewModel;
            _loadInverterViewModel.Select(PvDesignViewModel.GetInverterDefinition(inverterTreeViewModel.Id));
            
            loadInverterView.Owner = OwnerWindowService.ProjectWizardWindow;
            var result = loadInverterView.ShowDialog();
            if (result == true)
            {  
                var newInverterDefinition = _loadInverterViewModel.GetCurrentInverterDefinition();
                // An accepted dialog with no current selection changes nothing.
                if (newInverterDefinition == null)
                {
                    return;
                }
                // Acts only when the picked definition differs from the node's. The old Id is read
                // before the node switches, because the design-level change receives it after the
                // node has already changed.
                if (_loadInverterViewModel.IsNewInverterSelected(newInverterDefinition.Id, inverterTreeViewModel.Id))
                {
                    var oldInverterDefinitionId = inverterTreeViewModel.Id;
                    inverterTreeViewModel.ChangeInverterDefinition(newInverterDefinition);
                    
                    PvDesignViewModel.ChangeInverterDefinition(newInverterDefinition, oldInverterDefinitionId);
                    // The new choice becomes the default for inverters added later.
                    _loadInverterViewModel.DefaultInverterDefinition = newInverterDefinition;
                    UpdateCommands();

                    UpdatePvDesignTreeNames();
                }
            }
        }

        /// <summary>
        /// A string can go under any DC source container, under a tracker when DC inputs are hidden,
        /// or directly under an inverter when both trackers and DC inputs are hidden.
        /// GetSelectedContainer resolves the matching container for each of these cases.
        /// </summary>
        private bool CanExecuteNewString(object obj)
        {
            // With DC inputs shown, only containers qualify. With them hidden, a tracker
            // qualifies, and an inverter qualifies only while its trackers are also hidden.
            if ((SelectedItem is IDcSourceContainer)
                || (SelectedItem is PvPowerPointTrackerTreeViewModel && !IsShowDcInputEnabled)
                || (SelectedItem is PvInverterTreeViewModel && !IsShowDcInputEnabled && !(SelectedItem as PvInverterTreeViewModel).IsShowPowerPointTracker))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Uses the same test as CanExecuteNewString, so the string and combiner commands are
        /// always enabled together.
        /// </summary>
        private bool CanExecuteNewCombiner(object obj)
        {
            if ((SelectedItem is IDcSourceContainer)
                || (SelectedItem is PvPowerPointTrackerTreeViewModel && !IsShowDcInputEnabled)
                || (SelectedItem is PvInverterTreeViewModel && !IsShowDcInputEnabled && !(SelectedItem as PvInverterTreeViewModel).IsShowPowerPointTracker))
            {
                return true;
            }

            return false;
        }

        public bool CanExecuteChangeInverter(object obj)
        {
            return (SelectedItem is PvInverterTreeViewModel);
        }

        private bool CanExecuteDeleteInveter(object obj)
        {            
            return (SelectedItem is PvInverterTreeViewModel);
        }

        private bool CanExecuteDeleteString(object obj)
        {
            return (SelectedItem is PvStringTreeViewModel);
        }

        private bool CanExecuteDeleteCombiner(object obj)
        {
            return (SelectedItem is PvCombinerTreeViewModel);
        }

        /// <summary>
        /// Delete is enabled only for inverter, string or combiner nodes. Trackers, DC inputs, the
        /// root and a null selection are excluded.
        /// </summary>
        private bool CanExecuteDeleteCommand(object obj)
        {
            return CanExecuteDeleteInveter(obj) || CanExecuteDeleteString(obj) || CanExecuteDeleteCombiner(obj);
        }

        /// <summary>
        /// Only string nodes get a pre-selection hook; other node types need nothing here.
        /// </summary>
        private void UpdateContext()
        {
            if (SelectedItem is PvStringTreeViewModel)
            {
                (SelectedItem as PvStringTreeViewModel).BeforeSelection();
            }
        }

        /// <summary>
        /// Each command's CanExecute is evaluated with a null parameter. The returned values are
        /// not used here.
        /// </summary>
        private void UpdateCommands()
        {
            NewInverterCommand.CanExecute(null);
            NewStringCommand.CanExecute(null);
            NewCombinerCommand.CanExecute(null);
            ChangeInverterCommand.CanExecute(null);
            DeleteCommand.CanExecute(null);
        }

        /// <summary>
        /// Opens the auto-fill dialog in Inverter mode, bound to this wizard. Names are refreshed
        /// only when the dialog is accepted.
        /// </summary>
        private void NewInverter()
        {
            AutoFillTreeWindow win = new AutoFillTreeWindow();
            win.DataContext = new AutoFillTreeViewModel(AutoFillTreeViewModel.Mode.Inverter, this);
            bool? dlgResult = win.ShowDialog();
            if (dlgResult == true)
            {
                UpdatePvDesignTreeNames();
            }
        }

        /// <summary>
        /// Same flow in String mode. The string's target container is resolved by
        /// GetSelectedContainer from the current selection.
        /// </summary>
        private void NewString()
        {
            AutoFillTreeWindow win = new AutoFillTreeWindow();
            win.DataContext = new AutoFillTreeViewModel(AutoFillTreeViewModel.Mode.String, this);
            bool? dlgResult = win.ShowDialog();
            if (dlgResult == true)
            {
                UpdatePvDesignTreeNames();
            }
        }

        private void NewCombiner()
        {
            AutoFillTreeWindow win = new AutoFillTreeWindow();
            win.DataContext = new AutoFillTreeViewModel(AutoFillTreeViewModel.Mode.Combiner, this);
            bool? dlgResult = win.ShowDialog();
            if (dlgResult == true)
            {
                UpdatePvDesignTreeNames();
            }
        }

        /// <summary>
        /// Removes the inverter from the design by its underlying view model, not from the tree
        /// directly.
        /// </summary>
        private void DeleteInverter()
        {
            PvInverterTreeViewModel inverterTreeViewModel = SelectedItem as PvInverterTreeViewModel;
            PvDesignViewModel.DeleteInverter(inverterTreeViewModel.AggregatedViewModel);
        }

        /// <summary>
        /// The string is removed from its parent container's sources. The parent must implement
        /// IDcSourceContainer, as every valid string parent does under CanExecuteNewString.
        /// </summary>
        private void DeleteString()
        {
            PvStringTreeViewModel stringTreeViewModel = SelectedItem as PvStringTreeViewModel;
            IDcSourceContainer parentStringContainer = stringTreeViewModel.Parent as IDcSourceContainer;
            parentStringContainer.Remove(stringTreeViewModel.AggregatedViewModel);
        }

        /// <summary>
        /// Same removal path as strings, applied to the combiner and everything under it.
        /// </summary>
        private void DeleteCombiner()
        {
            PvCombinerTreeViewModel combinerTreeViewModel = SelectedItem as PvCombinerTreeViewModel;
            IDcSourceContainer parentCombinerContainer = combinerTreeViewModel.Parent as IDcSourceContainer;
            parentCombinerContainer.Remove(combinerTreeViewModel.AggregatedViewModel);
        }

        /// <summary>
        /// If the node has measurements, the user must confirm with OK; Cancel aborts before
        /// anything is deleted. Only one branch runs, matching the node types that enable
        /// DeleteCommand, and each deletion is followed by a name refresh.
        /// </summary>
        private void DeleteItem()
        {
            if (_pvDesignTreeNameUpdater.GetMeasurementCount(SelectedItem) > 0)
            {
                bool yesAnswer = MessageBox.Show(Locale.LoadString("PVA:Resources:IDS_IfYouContinueAllAssociatedMeasurementsWillBeDeleted"), Locale.LoadString("PVA:Resources:IDS_Warning"), MessageBox.ButtonStyle.OkCancel);                
                if (!yesAnswer)
                {
                    return;
                }
            }
            
            if (SelectedItem is PvInverterTreeViewModel)
            {
                DeleteInverter();
                UpdatePvDesignTreeNames();
            }
            else if (SelectedItem is PvStringTreeViewModel)
            {
                DeleteString();
                UpdatePvDesignTreeNames();
            }
            else if (SelectedItem is PvCombinerTreeViewModel)
            {
                DeleteCombiner();
                UpdatePvDesignTreeNames();
            }
        }

        /// <summary>
        /// Worked cases: a selected DC input returns itself. An inverter with DC inputs and
        /// trackers both hidden returns its first tracker's first DC input. An inverter with
        /// trackers shown returns null. A tracker with DC inputs hidden returns its first DC input.
        /// With DC inputs shown, any non-container returns null. The else branch expects a tracker,
        /// which the CanExecute checks ensure.
        /// </summary>
        public IDcSourceContainer GetSelectedContainer()
        {
            IDcSourceContainer dcSourceContainer = SelectedItem as IDcSourceContainer;
            if (dcSourceContainer == null)
            {
                if (!IsShowDcInputEnabled && SelectedItem is PvInverterTreeViewModel)
                {
                    PvInverterTreeViewModel inverterTreeViewModel = SelectedItem as PvInverterTreeViewModel;
                    if (!inverterTreeViewModel.IsShowPowerPointTracker)
                    {
                        dcSourceContainer = inverterTreeViewModel.GetFirstPowerPointTracker().GetFirstDcInput();
                    }
                }
                else if (!IsShowDcInputEnabled)
                {
                    PvPowerPointTrackerTreeViewModel powerPointTrackerTreeViewModel = SelectedItem as PvPowerPointTrackerTreeViewModel;
                    dcSourceContainer = powerPointTrackerTreeViewModel.GetFirstDcInput();
                }
            }

            return dcSourceContainer;
        }

        /// <summary>
        /// Opens the auto-fill dialog in AutoFill mode. Names are refreshed only on an accepted
        /// dialog.
        /// </summary>
        private void ShowAutoConfigPage()
        {
            AutoFillTreeWindow win = new AutoFillTreeWindow();
            win.DataContext = new AutoFillTreeViewModel(AutoFillTreeViewModel.Mode.AutoFill, this);
            bool? dlgResult = win.ShowDialog();
            if (dlgResult == true)
            {
                UpdatePvDesignTreeNames();
            }
        }

        /// <summary>
        /// Edits go to a separate settings view model. The design's naming convention changes only
        /// when the dialog returns true, and the names are then rebuilt.
        /// </summary>
        private void ShowSetting()
        {
            ArrayNavigatorNamingWindow win = new ArrayNavigatorNamingWindow();
            ArrayNavigatorSettingViewModel vm = new ArrayNavigatorSettingViewModel(PvDesignViewModel.ArrayNavigatorNamingConvention);
            win.DataContext = vm;
            bool? dlgResult = win.ShowDialog();
            if (dlgResult == true)
            {
                PvDesignViewModel.ArrayNavigatorNamingConvention = vm.ArrayNavigatorNamingConvention;
                UpdatePvDesignTreeNames();
            }
        }

        /// <summary>
        /// Every direct child of the root is treated as an inverter and told of the change.
        /// Commands and names are then refreshed, since both depend on which levels are visible.
        /// </summary>
        private void OnIsShowDcInputChanged()
        {
            foreach (HierarchicalItemViewModel hierarchicalItemViewModel in TreeRootElement.Children)
            {
                PvInverterTreeViewModel inverterTreeViewModel = hierarchicalItemViewModel as PvInverterTreeViewModel;
                inverterTreeViewModel.OnIsShowDcInputChanged();
            }

            UpdateCommands();
            UpdatePvDesignTreeNames();
        }

        #endregion


        /// <summary>
        /// Builds a placeholder design with one inverter, whose new definition is named
        /// UndefinedInverterManufacturer, and the current default module. With useCombiners false,
        /// FillPvInverter adds numberOfStringsPerCombiner = 1 string with 0 modules to the first DC
        /// input. The design then replaces the current one without confirmation.
        /// </summary>
        public void CreateUndefinedDesign()
        {
            PvInverterDefinitionType pvInverterDefinitionType = new PvInverterDefinitionType();            
            pvInverterDefinitionType.Manufacturer = UndefinedInverterManufacturer;
            PvInverterDefinitionViewModel inverterDefinition = new PvInverterDefinitionViewModel(pvInverterDefinitionType);
            PvDesignViewModel pvDesignViewModel = CreatePvDesignType(false, 1, 0, 1, 0, LoadModuleViewModel.DefaultModuleDefinition, inverterDefinition);
            LoadNewPvDesignViewModel(pvDesignViewModel);
        }

        /// <summary>
        /// Confirmation is requested only when the current design has at least one inverter. An
        /// empty design is replaced silently, and a declined prompt keeps the current design.
        /// </summary>
        public void CreateNewDesign(PvDesignViewModel pvDesignViewModel)
        {
            if (PvDesignViewModel.PvInverters.Count > 0)
            {
                bool yesAnswer = MessageBox.Show(Locale.LoadString("PVA:Resources:IDS_IfYouContinueYourCurrentDesignWillBeLost"), Locale.LoadString("PVA:Resources:IDS_Warning"), MessageBox.ButtonStyle.OkCancel);
                if (yesAnswer)
                {
                    LoadNewPvDesignViewModel(pvDesignViewModel);
                }
            }
            else
            {
                LoadNewPvDesignViewModel(pvDesignViewModel);
            }
        }

        /// <summary>
        /// Delegates to the design, so the new inverter and its returned view model come from
        /// PvDesignViewModel.AddInverter.
        /// </summary>
        public PvInverterViewModel AddNewInverter(PvInverterDefinitionViewModel inverterDefinition)
        {
            PvInverterViewModel pvInverterViewModel = PvDesignViewModel.AddInverter(inverterDefinition);
            return pvInverterViewModel;
        }

        #region Static Utils Methods

        /// <summary>
        /// Adds numberOfInverters inverters that all share one definition, fills each one, and only
        /// then sets the module definition. Example: combiners on, with 2 inverters, 3 combiners, 4
        /// strings and 10 modules gives 2 × 3 × 4 = 24 strings and 240 modules. With combiners off,
        /// the combiner count is ignored and each inverter gets 4 strings directly. A null module
        /// definition gives modules a null id.
        /// </summary>
        public static PvDesignViewModel CreatePvDesignType(bool useCombiners, 
                                                       int numberOfInverters,
                                                       int numberOfCombinersPerInverter,
                                                       int numberOfStringsPerCombiner,
                                                       int numberOfModulesPerString,
                                                       PvModuleDefinitionViewModel moduleDefinition,
                                                       PvInverterDefinitionViewModel inverterDefinition)
        {
            PvDesignType pvDesignType = new PvDesignType();
            var pvDesignViewModel = new PvDesignViewModel(pvDesignType, null);
            for (int i = 0; i < numberOfInverters; i++)
            {
                pvDesignViewModel.AddInverter(inverterDefinition);
            }
            
            foreach (var pvInverterViewModel in pvDesignViewModel.PvInverters)
            {
                FillPvInverter(pvInverterViewModel, useCombiners, numberOfCombinersPerInverter, numberOfStringsPerCombiner, numberOfModulesPerString, moduleDefinition == null ? null : moduleDefinition.Id);
            }
            pvDesignViewModel.ChangeModuleDefinition(moduleDefinition);
            return pvDesignViewModel;
        }

        /// <summary>
        /// Everything goes into the first tracker's first DC input, indexed at [0], so each
        /// inverter must already have at least one of each.
        /// </summary>
        public static void FillPvInverter(PvInverterViewModel inverter, bool useCombiners, int numberOfCombinersPerInverter, int numberOfStringsPerCombiner, int numberOfModulesPerString, string moduleDefinitionId)
        {
            if (useCombiners)
            {
                for (int i = 0; i < numberOfCombinersPerInverter; i++)
                {
                    AddPvCombiner(inverter.PowerPointTrackers[0].DcInputs[0].DcSources, numberOfStringsPerCombiner, numberOfModulesPerString, moduleDefinitionId, inverter.PowerPointTrackers[0].DcInputs[0]);
                }
            }
            else
            {
                for (int i = 0; i < numberOfStringsPerCombiner; i++)
                {
                    AddPvString(inverter.PowerPointTrackers[0].DcInputs[0].DcSources, numberOfModulesPerString, moduleDefinitionId, inverter.PowerPointTrackers[0].DcInputs[0]);
                }
            }
        }

        /// <summary>
        /// This overload adds the combiner to a raw source collection. The other overload adds it
        /// through an IDcSourceContainer. Both then fill it with strings.
        /// </summary>
        public static void AddPvCombiner(ObservableCollection<PvDcSourceViewModel> dcSources, int numberOfStringsPerCombiner, int numberOfModulesPerString, string moduleDefinitionId, ISystemNodeViewModel parent)
        {
            CombinerType combinerType = new CombinerType();
            PvCombinerViewModel pvCombinerViewModel = new PvCombinerViewModel(combinerType, parent);
            dcSources.Add(pvCombinerViewModel);
            DoAddPvCombiner(pvCombinerViewModel, numberOfStringsPerCombiner, numberOfModulesPerString, moduleDefinitionId);
        }

        public static void AddPvCombiner(IDcSourceContainer dcSource, int numberOfStringsPerCombiner, int numberOfModulesPerString, string moduleDefinitionId, ISystemNodeViewModel parent)
        {
            CombinerType combinerType = new CombinerType();
            PvCombinerViewModel pvCombinerViewModel = new PvCombinerViewModel(combinerType, parent);
            dcSource.Add(pvCombinerViewModel);
            DoAddPvCombiner(pvCombinerViewModel, numberOfStringsPerCombiner, numberOfModulesPerString, moduleDefinitionId);
        }

        /// <summary>
        /// Each string is parented to the combiner, so strings built here sit one level below the
        /// DC input.
        /// </summary>
        private static void DoAddPvCombiner(PvCombinerViewModel pvCombinerViewModel, int numberOfStringsPerCombiner, int numberOfModulesPerString, string moduleDefinitionId)
        {
            for (int i = 0; i < numberOfStringsPerCombiner; i++)
            {
                AddPvString(pvCombinerViewModel.DcSources, numberOfModulesPerString, moduleDefinitionId, pvCombinerViewModel);
            }
        }

        /// <summary>
        /// The string is added to its collection before its modules are created, and each module
        /// gets the string as its parent.
        /// </summary>
        public static void AddPvString(ObservableCollection<PvDcSourceViewModel> dcSources, int numberOfModulesPerString, string moduleDefinitionId, ISystemNodeViewModel parent)
        {
            PvStringType pvStringType = new PvStringType();
            PvStringViewModel pvStringViewModel = new PvStringViewModel(pvStringType, parent);
            dcSources.Add(pvStringViewModel);
            DoAddPvString(pvStringViewModel, numberOfModulesPerString, moduleDefinitionId);
        }

        public static void AddPvString(IDcSourceContainer dcSource, int numberOfModulesPerString, string moduleDefinitionId, ISystemNodeViewModel parent)
        {
            PvStringType pvStringType = new PvStringType();
            PvStringViewModel pvStringViewModel = new PvStringViewModel(pvStringType, parent);
            dcSource.Add(pvStringViewModel);
            DoAddPvString(pvStringViewModel, numberOfModulesPerString, moduleDefinitionId);
        }

        /// <summary>
        /// Adds numberOfModulesPerString modules, all sharing one definition id. A count of zero or
        /// less adds none.
        /// </summary>
        public static void DoAddPvString(PvStringViewModel pvStringViewModel, int numberOfModulesPerString, string moduleDefinitionId)
        {
            for (int i = 0; i < numberOfModulesPerString; i++)
            {
                pvStringViewModel.PvModules.Add(new PvModuleViewModel(moduleDefinitionId, pvStringViewModel));
            }
        }
        #endregion

        /// <summary>
        /// Unlike FindHierarchicalItemViewModel, this search starts at the root itself, so the root
        /// can match if it implements IMeasureStore.
        /// </summary>
        public HierarchicalItemViewModel GetHierarchicalItemByNodeId(string nodeId)
        {
                return _getHierarchicalItemByNodeId(TreeRootElement, nodeId);
        }

        /// <summary>
        /// Checks the node before its children, depth-first, and returns the first match. A node
        /// with null Children ends that branch.
        /// </summary>
        private HierarchicalItemViewModel _getHierarchicalItemByNodeId(HierarchicalItemViewModel node, string nodeId)
        {
            if (node is IMeasureStore && (node as IMeasureStore).NodeId == nodeId)
            {
                return node;
            }

            if (node.Children == null)
            {
                return null;
            }

            foreach (HierarchicalItemViewModel subNode in node.Children)
            {
                HierarchicalItemViewModel n = _getHierarchicalItemByNodeId(subNode, nodeId);
                if (n != null)
                {
                    return n;
                }
            }

            return null;
        }

        /// <summary>
        /// Clears the IsSelected flag on every node from the root down. SelectedItem and the
        /// commands are left as they are.
        /// </summary>
        public void ClearTreeSelection(){
            ClearTreeSelection(TreeRootElement);
        }

        /// <summary>
        /// A null node or null Children ends recursion, so a tree that is not yet built is handled.
        /// </summary>
        private void ClearTreeSelection(HierarchicalItemViewModel parent){
            if (parent == null)
                return;

            parent.IsSelected = false;
            if (parent.Children == null)
                return;


            foreach (HierarchicalItemViewModel child in parent.Children){
                ClearTreeSelection(child);
            }
        }
    }
}
