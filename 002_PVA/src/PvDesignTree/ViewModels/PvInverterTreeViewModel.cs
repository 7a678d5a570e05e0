/*
 * Builds the inverter node of the PV design tree. It wraps one inverter model and turns its power
 * point trackers into child nodes. SetChildren then decides what the tree shows under the
 * inverter. With more than one tracker, the trackers themselves are shown. With exactly one
 * tracker, the tracker level is skipped, and the node shows either that tracker's DC inputs or all
 * of their DC sources, depending on the design tree's DC-input switch. RecalculateChildren must
 * run before SetChildren, because SetChildren reads the tracker list it builds.
 */
namespace PVA.PvDesignTree.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using PVA.Project.ViewModels;
    using PVA.Utils;
    using PVA.ViewModels.SchemaViewModels;
    using PVA.PvDesignTree.Views;
    using System;

    public class PvInverterTreeViewModel : HierarchicalItemViewModel
    {
        /// <summary>
        /// The inverter model whose Id, Name, Comment and trackers this node reads and writes.
        /// </summary>
        private readonly PvInverterViewModel _pvInverterViewModel;
        /// <summary>
        /// Shared design-tree state: the DC-input display switch, inverter definition lookup, and
        /// the change-inverter command.
        /// </summary>
        private readonly IPvDesignTreeViewModel _pvDesignTreeViewModel;
        /// <summary>
        /// True when the tracker count is anything other than one, so zero trackers also counts as
        /// showing trackers.
        /// </summary>
        private bool _isShowPowerPointTracker;
        /// <summary>
        /// One tree node per power point tracker, rebuilt by RecalculateChildren. The default Lazy
        /// constructor creates an empty collection on first access of Value.
        /// </summary>
        protected Lazy<ObservableCollection<HierarchicalItemViewModel>> _originalChildren;
        public ICommand ChangeInverterCommand { get; private set; }
        public ICommand ChangeCommentCommand { get; private set; }

        public PvInverterTreeViewModel(HierarchicalItemViewModel parent, PvInverterViewModel pvInverterViewModel, IPvDesignTreeViewModel pvDesignTreeViewModel)
            : base(parent)
        {
            _pvDesignTreeViewModel = pvDesignTreeViewModel;
            _pvInverterViewModel = pvInverterViewModel;
            // Children are built here, before the commands, so the node already has children when
            // the constructor finishes.
            RecalculateChildren();
            SetChildren();

            // Execution and its availability are both handed to the design tree, which decides
            // which inverter is changed.
            ChangeInverterCommand = new DelegateCommand(x => _pvDesignTreeViewModel.ChangeInverterDefinition(), _pvDesignTreeViewModel.CanExecuteChangeInverter);
            ChangeCommentCommand = new DelegateCommand(x => ChangeComment(), x => true);
        }

        #region HierarchicalItemViewModel Overrides

        public override string NameWithoutIndex
        {
            get { return ManagedLocale.Locale.LoadString("PVA:Resources:IDS_Inverter"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return ManagedLocale.Locale.LoadString("PVA:Resources:IDS_ShortInverter"); }
        }

        public string Id
        {
            get { return _pvInverterViewModel.Id; }
            // Writes straight through to the inverter model and then notifies the view.
            set { _pvInverterViewModel.Id = value; OnPropertyChanged("Id"); }
        }

        public bool IsShowPowerPointTracker
        {
            get { return _isShowPowerPointTracker; }
        }

        public override object IconTemplate
        {
            get { return PvDesignTreeIcons.InverterTemplate; }
        }

        public PvInverterViewModel AggregatedViewModel
        {
            get { return _pvInverterViewModel;}
        }

        public override ISystemNodeViewModel SystemNodeViewModel
        {
            get{ return AggregatedViewModel; }
        }
        #endregion

        public List<ValueDescription> InverterDescription
        {
            // Builds a new list on every read, from the definition looked up by the inverter's
            // current Id.
            get { return ValueDescription.CreateDescription(_pvDesignTreeViewModel.GetInverterDefinition(_pvInverterViewModel.Id)); }
        }

        public void ChangeInverterDefinition(PvInverterDefinitionViewModel inverterDefinition)
        {
            // The Id is set first, through the property, so the change notification fires. The
            // tracker nodes are then rebuilt from the model's updated trackers, and the visible
            // child set is re-chosen.
            this.Id = inverterDefinition.Id;
            _pvInverterViewModel.Name = inverterDefinition.DisplayName;
            _pvInverterViewModel.ChangeInverterDefinition(inverterDefinition);
            RecalculateChildren();
            SetChildren();
            UpdateChildren();
        }

        /// <summary>
        /// Called when the design tree's DC-input switch flips. The tracker list is unchanged, so
        /// only the visible child set is re-chosen, here and in each tracker node.
        /// </summary>
        public void OnIsShowDcInputChanged()
        {
            SetChildren();
            UpdateChildren();
        }

        public PvPowerPointTrackerTreeViewModel GetFirstPowerPointTracker()
        {
            // Assumes at least one tracker exists. It reads the stored tracker list even when the
            // tracker level is hidden from the tree.
            return _originalChildren.Value[0] as PvPowerPointTrackerTreeViewModel;
        }

        private void SetChildren()
        {
            // Example: one tracker gives false, so the tracker level is flattened away. Two
            // trackers give true.
            _isShowPowerPointTracker = !(_originalChildren.Value.Count == 1);

            // Both halves of this test reduce to IsShowPowerPointTracker. Whenever trackers are
            // shown, the DC-input switch is ignored.
            if(((_pvDesignTreeViewModel.IsShowDcInputEnabled) && (IsShowPowerPointTracker))
                || ((!_pvDesignTreeViewModel.IsShowDcInputEnabled) && (IsShowPowerPointTracker)))
                SetChildren(_originalChildren);
            else if((!_pvDesignTreeViewModel.IsShowDcInputEnabled) && (!IsShowPowerPointTracker))
                SetChildren(RecalculateDcSourceChildren());
            else if ((_pvDesignTreeViewModel.IsShowDcInputEnabled) && (!IsShowPowerPointTracker))
                SetChildren(RecalculateDcInputChildren());

            // Every item here is a tracker node, because RecalculateChildren adds nothing else.
            // Each one re-chooses its own children for the current switch.
            foreach (HierarchicalItemViewModel item in _originalChildren.Value)
            {
                PvPowerPointTrackerTreeViewModel vm = item as PvPowerPointTrackerTreeViewModel;
                vm.OnIsShowDcInputChanged();
            }
        }

        private void RecalculateChildren()
        {
            // A fresh collection replaces the old one, so nodes from an earlier inverter
            // definition are dropped.
            _originalChildren = new Lazy<ObservableCollection<HierarchicalItemViewModel>>();

            foreach (PvPowerPointTrackerViewModel pvPowerPointTrackerViewModel in _pvInverterViewModel.PowerPointTrackers)
            {
               PvPowerPointTrackerTreeViewModel item = new PvPowerPointTrackerTreeViewModel(pvPowerPointTrackerViewModel, _pvDesignTreeViewModel, this);

                foreach (PvInverterDcInputViewModel inputViewModel in pvPowerPointTrackerViewModel.DcInputs)
                {
                    // Lets this node react when sources are added to or removed from any DC input
                    // of this inverter.
                    inputViewModel.DcSources.CollectionChanged += DcSources_CollectionChanged;
                }

                _originalChildren.Value.Add(item);
            }
        }

        private void DcSources_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only the flattened source-level view depends on the source lists directly, so only
            // that view is rebuilt here.
            if((!_pvDesignTreeViewModel.IsShowDcInputEnabled) && (!IsShowPowerPointTracker))
            {
                SetChildren(RecalculateDcSourceChildren());
                UpdateChildren();    
            }
        }

        /// <summary>
        /// Flattens the tree two levels down: every tracker, then every DC input, then every child
        /// of that input. Example: one tracker with two inputs holding 3 sources each gives 6
        /// children.
        /// </summary>
        private Lazy<ObservableCollection<HierarchicalItemViewModel>> RecalculateDcSourceChildren()
        {
            Lazy < ObservableCollection<HierarchicalItemViewModel>> children = new Lazy<ObservableCollection<HierarchicalItemViewModel>>();

            foreach (HierarchicalItemViewModel item in _originalChildren.Value)
            {
                PvPowerPointTrackerTreeViewModel vm = item as PvPowerPointTrackerTreeViewModel;

                foreach (HierarchicalItemViewModel childItem in vm.OriginalChildren)
                {
                    foreach (HierarchicalItemViewModel childItemItem in childItem.Children)
                    {
                        children.Value.Add(childItemItem);
                    }
                }
            }

            return children;
        }

        /// <summary>
        /// Flattens the tree one level down, to the DC input nodes of every tracker. The same
        /// example gives 2 children.
        /// </summary>
        private Lazy<ObservableCollection<HierarchicalItemViewModel>> RecalculateDcInputChildren()
        {
            Lazy<ObservableCollection<HierarchicalItemViewModel>> children = new Lazy<ObservableCollection<HierarchicalItemViewModel>>();

            foreach (HierarchicalItemViewModel item in _originalChildren.Value)
            {
                PvPowerPointTrackerTreeViewModel vm = item as PvPowerPointTrackerTreeViewModel;

                foreach (HierarchicalItemViewModel childItem in vm.OriginalChildren)
                {
                    children.Value.Add(childItem);
                }
            }

            return children;
        }

        private void ChangeComment()
        {
            NoteWindow win = new NoteWindow { Comment = _pvInverterViewModel.Comment };

            // The comment is stored only when the dialog returns true. A cancelled or closed
            // dialog leaves it unchanged.
            if (win.ShowDialog() == true)
            {
                _pvInverterViewModel.Comment = win.Comment;
            }
        }
    }
}
