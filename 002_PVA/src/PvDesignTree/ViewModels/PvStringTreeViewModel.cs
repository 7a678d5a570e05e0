/*
 * Presents a string of the design as a tree node that can list its modules, and lets code that
 * selects a string first expand every node above it.
 */
using System;
using System.Collections.ObjectModel;
using ManagedLocale;
using PVA.Project.ViewModels;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// A string; its modules are its children when the tree shows modules.
    /// </summary>
    public class PvStringTreeViewModel : PvDcSourceTreeViewModel
    {
        private readonly PvStringViewModel _pvStringViewModel;

        public PvStringTreeViewModel(PvStringViewModel pvStringViewModel, IPvDesignTreeViewModel pvDesignTreeViewModel, HierarchicalItemViewModel parent)
            : base(parent)
        {
            _pvStringViewModel = pvStringViewModel;
            // ShowModules is read once, here. When it is off, no children are set and Children
            // stays null, and a later change of the setting doesn't reach a node already built.
            if (pvDesignTreeViewModel.ShowModules)
            {
                // Unlike the combiner and system nodes, this node builds its module nodes only
                // when Children is first read, each with this string as parent.
                SetChildren(new Lazy<ObservableCollection<HierarchicalItemViewModel>>(() =>
                    new ObservableViewModelCollection<HierarchicalItemViewModel, PvModuleViewModel>(_pvStringViewModel.PvModules, module => new PvModuleTreeViewModel(module, this))));
            }
        }

        public PvStringViewModel AggregatedViewModel
        {
            get { return _pvStringViewModel; }
        }

        public override string NodeId
        {
            get { return _pvStringViewModel.NodeId; }
        }

        public override ISystemNodeViewModel SystemNodeViewModel
        {
            get { return AggregatedViewModel; }
        }

        public override object IconTemplate
        {
            get { return PvDesignTreeIcons.StringTemplate; }
        }

        public override string NameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_String"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_ShortString"); }
        }

        /// <summary>
        /// Makes the string visible in the tree before it is selected: its parents are expanded.
        /// </summary>
        public void BeforeSelection()
        {
            // Starts at the direct parent, so the string's own IsExpanded is left as it is, and
            // climbs to the root, expanding each node on the way, e.g. combiner, DC input,
            // tracker, inverter and then system.
            for (HierarchicalItemViewModel parent = Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }
        }
    }
}
