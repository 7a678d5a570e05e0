/*
 * Presents a combiner of the design as a tree node. Its children are built from the combiner's
 * DcSources list, one tree node per source made by PvDcSourceTreeViewModel.Create with this node
 * as parent. Add and Remove pass straight to the combiner view model, so the tree changes only
 * through that list.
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
    /// A combiner; its children mirror its strings and combiners, and edits made through Add and
    /// Remove go to the combiner of the design.
    /// </summary>
    public class PvCombinerTreeViewModel : PvDcSourceTreeViewModel, IDcSourceContainer
    {
        private readonly PvCombinerViewModel _pvCombinerViewModel;

        public PvCombinerTreeViewModel(PvCombinerViewModel pvCombinerViewModel, IPvDesignTreeViewModel pvDesignTreeViewModel, HierarchicalItemViewModel parent)
            : base(parent)
        {
            _pvCombinerViewModel = pvCombinerViewModel;
            // The children collection is built here, at construction, and the Lazy below only
            // hands back this same instance. Each child gets this node as parent, so its Index1
            // and Path count among this combiner's sources.
            ObservableCollection<HierarchicalItemViewModel> children = new ObservableViewModelCollection<HierarchicalItemViewModel, PvDcSourceViewModel>(
                _pvCombinerViewModel.DcSources, source => PvDcSourceTreeViewModel.Create(source, pvDesignTreeViewModel, this));
            SetChildren(new Lazy<ObservableCollection<HierarchicalItemViewModel>>(() => children));
        }

        public PvCombinerViewModel AggregatedViewModel
        {
            get { return _pvCombinerViewModel; }
        }

        public override string NodeId
        {
            get { return _pvCombinerViewModel.NodeId; }
        }

        public override ISystemNodeViewModel SystemNodeViewModel
        {
            get { return AggregatedViewModel; }
        }

        public override object IconTemplate
        {
            get { return PvDesignTreeIcons.CombinerTemplate; }
        }

        public override string NameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_Combiner"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_ShortCombiner"); }
        }

        public void Add(PvStringViewModel pvStringViewModel)
        {
            _pvCombinerViewModel.AddSource(pvStringViewModel);
        }

        public void Add(PvCombinerViewModel pvCombinerViewModel)
        {
            _pvCombinerViewModel.AddSource(pvCombinerViewModel);
        }

        /// <summary>
        /// Nothing is taken out of Children here; the source's node goes away only through the
        /// change to the combiner's source list, which the children follow.
        /// </summary>
        public void Remove(PvDcSourceViewModel dcSourceViewModel)
        {
            _pvCombinerViewModel.DeleteSource(dcSourceViewModel);
        }
    }
}
