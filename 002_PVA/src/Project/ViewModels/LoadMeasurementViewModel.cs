/*
 * Drives a dialog for picking and deleting stored measurements across a PV design tree. The
 * constructor builds a PvDesingMeasurementArranger from the measurement map. Init then takes the
 * two selection lists owned by the view, fills AllMeasurements from the tree root and filters
 * Measurements down to the subtree of SelectedItem. Side 1 selects from the filtered list and side
 * 2 from the full list, and each side has its own selection list, load command, delete command and
 * note. Init must run before SelectedItem is set or any list is regenerated, because both depend
 * on the selection lists and on AllMeasurements.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using KivaCore;
using KivaCore.ViewModel;
using ManagedLocale;
using PVA.Controls;
using PVA.Windows;
using PVA.PvDesign;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels;
using System.Linq;
using PVA.Utils;
using System.Collections;


namespace PVA.Project.ViewModels
{
    public class LoadMeasurementViewModel : ViewModelBase
    {
        /// <summary>
        /// Groups the measurement map given to the constructor and returns the arranged items for a
        /// tree node; it is built once per view model.
        /// </summary>
        private PvDesingMeasurementArranger _pvDesingMeasurementArranger;
        /// <summary>
        /// Backing field for SelectedItem; SetPreSelection writes it directly so that no list is
        /// regenerated before Init has supplied the selection lists.
        /// </summary>
        private HierarchicalItemViewModel _selectedItem;

        public LoadMeasurementViewModel(Dictionary<string, PvaGroupedMeasurements> measurementMap, PvDesignTreeWizardViewModel pvDesignTreeWizardViewModel)
        {
            this.PvDesignTreeWizardViewModel = pvDesignTreeWizardViewModel;
            // Clears any selection left in the shared wizard tree before this dialog uses it.
            this.PvDesignTreeWizardViewModel.ClearTreeSelection();
            _pvDesingMeasurementArranger = new PvDesingMeasurementArranger(measurementMap);

            // Loading reads no data; it only records the single selected item in
            // SelectedMeasurement. Each load command is enabled only when exactly one item is
            // selected on its side.
            Load1Command = new DelegateCommand(x =>
                {
                    SelectedMeasurement = SelectedMeasurements1[0] as PvMeasurementArrangeItem;
                },
                x => SelectedMeasurements1 != null && SelectedMeasurements1.Count == 1);
            Load2Command = new DelegateCommand(x =>
                {
                    SelectedMeasurement = SelectedMeasurements2[0] as PvMeasurementArrangeItem;
                },
                x => SelectedMeasurements2 != null && SelectedMeasurements2.Count == 1);

            // Delete first asks for confirmation. Only when the deletion goes ahead are the
            // wizard's tree names refreshed and its active measurement rechecked.
            Delete1Command = new DelegateCommand(x =>
            {
                if (Delete(SelectedMeasurements1))
                {
                    Delete1Command.CanExecute(null);
                    this.PvDesignTreeWizardViewModel.UpdatePvDesignTreeNames();
                    this.PvDesignTreeWizardViewModel.CheckActiveMeasurement();
                }
            }, 
            x => SelectedMeasurements1 != null && SelectedMeasurements1.Count > 0);
            Delete2Command = new DelegateCommand(x =>
            {
                if (Delete(SelectedMeasurements2))
                {
                    Delete2Command.CanExecute(null);
                    this.PvDesignTreeWizardViewModel.UpdatePvDesignTreeNames();
                    this.PvDesignTreeWizardViewModel.CheckActiveMeasurement();
                }
            },
            x => SelectedMeasurements2 != null && SelectedMeasurements2.Count > 0);
        }

        public HierarchicalItemViewModel SelectedItem
        {
            get { return _selectedItem; }
            // Setting the item refilters Measurements to that node's subtree, or to the whole tree
            // when the value is null. This reads AllMeasurements and SelectedMeasurements1, so it
            // fails before Init has set them.
            set
            {
                _selectedItem = value;
                RegenerateMeasurementList(_selectedItem ?? PvDesignTreeWizardViewModel.TreeRootElement);
                OnPropertyChanged("SelectedItem");
            }
        }

        /// <summary>
        /// Mirrors a selection change from the view into SelectedMeasurements1. Removals run before
        /// additions, so an item that is both removed and added ends up selected.
        /// </summary>
        public void SyncMeasurement1Items(IList addedItems, IList removedItems)
        {
            foreach (var item in removedItems)
                SelectedMeasurements1.Remove(item as PvMeasurementArrangeItem);
            foreach (var item in addedItems)
                SelectedMeasurements1.Add(item as PvMeasurementArrangeItem);
            UpdateCommands();
        }
        
        public void SyncMeasurement2Items(IList addedItems, IList removedItems)
        {
            foreach (var item in removedItems)
                SelectedMeasurements2.Remove(item as PvMeasurementArrangeItem);
            foreach (var item in addedItems)
                SelectedMeasurements2.Add(item as PvMeasurementArrangeItem);
            UpdateCommands();
        }

        /// <summary>
        /// Returns whether a load happened, so the caller can act only when exactly one item is
        /// selected.
        /// </summary>
        public bool LoadSelectedMeas1Item()
        {
            if (SelectedMeasurements1 != null && SelectedMeasurements1.Count == 1)
            {
                Load1Command.Execute(null);
                return true;
            }
            return false;
        }

        public bool LoadSelectedMeas2Item()
        {
            if (SelectedMeasurements2 != null && SelectedMeasurements2.Count == 1)
            {
                Load2Command.Execute(null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both lists come from the view through Init; the regenerate methods clear and refill them
        /// in place, so the view sees each preselection.
        /// </summary>
        public IList SelectedMeasurements1 { get; internal set; }
        public IList SelectedMeasurements2 { get; internal set; }

        /// <summary>
        /// Empty unless exactly one item is selected. The value is computed on read, so
        /// MeasSelectionChanged has to raise its change notification.
        /// </summary>
        public string SelectedMeasurement1Note
        {
            get
            {
                if (SelectedMeasurements1 == null || SelectedMeasurements1.Count != 1)
                    return string.Empty;
                var sItem = SelectedMeasurements1[0] as PvMeasurementArrangeItem;
                return sItem.Measurement.TraceData.PvMeasurementNote;
            }
        }

        public string SelectedMeasurement2Note
        {
            get
            {
                if (SelectedMeasurements2 == null || SelectedMeasurements2.Count != 1)
                    return string.Empty;
                var sItem = SelectedMeasurements2[0] as PvMeasurementArrangeItem;
                return sItem.Measurement.TraceData.PvMeasurementNote;
            }
        }

        public void MeasSelectionChanged()
        {
            UpdateCommands();
            OnPropertyChanged("SelectedMeasurement1Note");
            OnPropertyChanged("SelectedMeasurement2Note");
        }
        /// <summary>
        /// Set only by the load commands, and it raises no change notification.
        /// </summary>
        public PvMeasurementArrangeItem SelectedMeasurement { get; private set; }
        public ICommand Load1Command { get; private set; }
        public ICommand Load2Command { get; private set; }
        public ICommand Delete1Command { get; private set; }
        public ICommand Delete2Command { get; private set; }
        /// <summary>
        /// The subset of AllMeasurements that belongs to the selected node's subtree. Both lists
        /// are replaced with new instances on each regeneration and then announced by property
        /// name.
        /// </summary>
        public List<PvMeasurementArrangeItem> Measurements { get; private set; }
        public List<PvMeasurementArrangeItem> AllMeasurements { get; private set; }
        public PvDesignTreeWizardViewModel PvDesignTreeWizardViewModel { get; private set; }

        /// <summary>
        /// Asks each of the four commands to evaluate its predicate against the current selection
        /// lists; this is called after every selection or list change.
        /// </summary>
        public void UpdateCommands()
        {
            Load1Command.CanExecute(null);
            Load2Command.CanExecute(null);
            Delete1Command.CanExecute(null);
            Delete2Command.CanExecute(null);
        }

        /// <summary>
        /// Order matters here. AllMeasurements is built first; then assigning SelectedItem to its
        /// own value runs the setter, which filters Measurements for any preselected node; then
        /// that node is marked as selected in the tree.
        /// </summary>
        public void Init(IList meas1List, IList meas2List)
        {
            SelectedMeasurements1 = meas1List;
            SelectedMeasurements2 = meas2List;
            RegenerateAllMeasurementList(PvDesignTreeWizardViewModel.TreeRootElement);
            this.SelectedItem = _selectedItem;
            if (SelectedItem!= null)
            {
                SelectedItem.IsSelected = true;
            }

            UpdateCommands();
        }

        /// <summary>
        /// Returns false without changing anything when the user declines. Otherwise the wait
        /// cursor is shown while every selected item is deleted from every node it is attached to.
        /// </summary>
        private bool Delete(IList measurementsArrange)
        {
            var deleteResult = MessageBox.Show(ManagedLocale.Locale.LoadString("PVA:Resources:IDS_AreYouSureToDeleteTheMeasurements"), MessageBox.ButtonStyle.YesNo);
            if (!deleteResult)
                return false;
                
            Mouse.OverrideCursor = Cursors.Wait;
            foreach (PvMeasurementArrangeItem measureArrange in measurementsArrange)
            {
                foreach (var path in measureArrange.Nodes)
                {
                    // A measurement is addressed by its date and each node by its NodeId. For
                    // example, an item attached to three nodes leads to three DeleteMeasurement
                    // calls.
                    var nodeId = (path as IMeasureStore).NodeId;
                    App.Current.Controller.PvaPcProjectZip.MeasureManager.DeleteMeasurement(
                        measureArrange.Measurement.MeasDate, nodeId);
                }
            }
            
            // Both lists are rebuilt after deletion, and this also resets each side's selection to
            // its first remaining item.
            RegenerateAllMeasurementList(PvDesignTreeWizardViewModel.TreeRootElement);
            RegenerateMeasurementList(SelectedItem ?? PvDesignTreeWizardViewModel.TreeRootElement);

            Mouse.OverrideCursor = null;
            return true;
        }
        
        /// <summary>
        /// Replaces AllMeasurements with the arranger's items for the node and preselects the first
        /// one into SelectedMeasurements2. With no measurements that selection stays empty, which
        /// disables Load2 and Delete2.
        /// </summary>
        private void RegenerateAllMeasurementList(HierarchicalItemViewModel node)
        {
            var allMeasurementList = _pvDesingMeasurementArranger.GetAllNodeMeasurements(node);
            AllMeasurements = new List<PvMeasurementArrangeItem>();
            AllMeasurements.AddRange(allMeasurementList);

            SelectedMeasurements2.Clear();
            var measurementToSelect = AllMeasurements.FirstOrDefault();
            if (measurementToSelect != null)
                SelectedMeasurements2.Add(measurementToSelect);
           
            UpdateCommands();
            OnPropertyChanged("AllMeasurements");
        }

        /// <summary>
        /// Keeps every item that has at least one node at node.Path or below it, then preselects
        /// the first kept item into SelectedMeasurements1.
        /// </summary>
        private void RegenerateMeasurementList(HierarchicalItemViewModel node)
        {
            Measurements = new List<PvMeasurementArrangeItem>();
            foreach (PvMeasurementArrangeItem measure in AllMeasurements)
            {
                if (measure.Nodes.Any(x =>
                        {
                            // The '-' separator keeps sibling paths apart: for node path 1-2, the
                            // paths 1-2 and 1-2-5 match, but 1-20 does not.
                            var pathPrefix = String.Format("{0}-", node.Path);
                            return x.Path.StartsWith(pathPrefix) || x.Path == node.Path;
                        }))
                {
                    Measurements.Add(measure);
                }
            }

            SelectedMeasurements1.Clear();
            var measurementToSelect = Measurements.FirstOrDefault();
            if (measurementToSelect != null)
                SelectedMeasurements1.Add(measurementToSelect);

            UpdateCommands();
            OnPropertyChanged("Measurements");
        }

        /// <summary>
        /// Only a single last location is used; none or several leave the selection unchanged. The
        /// matching tree item is stored without running the setter, and Init applies it later.
        /// </summary>
        public void SetPreSelection(IEnumerable<INodePath> lastLocation)
        {
            if (lastLocation == null || lastLocation.Count() != 1)
                return;
            var deviceInfo = lastLocation.First();
            var lastElement = PvDesignTreeWizardViewModel.FindHierarchicalItemViewModel(
                PvDesignTreeWizardViewModel.TreeElementsWithoutSystem, (deviceInfo as IMeasureStore).NodeId);

            if (lastElement == null)
                return;
            _selectedItem = lastElement;
        }
    }
}
