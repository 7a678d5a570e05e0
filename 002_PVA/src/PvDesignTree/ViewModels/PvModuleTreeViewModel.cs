/*
 * Wraps a module view model as a node in the design tree. The node supplies the module icon and
 * the localized long and short names, exposes the wrapped model as its system node view model, and
 * forwards that model's NodeId.
 */
using System.Windows.Controls;
using ManagedLocale;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    public class PvModuleTreeViewModel : HierarchicalItemViewModel, IMeasureStore
    {
        private PvModuleViewModel _pvModuleViewModel;

        public PvModuleTreeViewModel(PvModuleViewModel pvModuleViewModel, HierarchicalItemViewModel parent)
            : base(parent)
		{
            _pvModuleViewModel = pvModuleViewModel;
        }

        public PvModuleViewModel AggregatedViewModel
        {
            get { return _pvModuleViewModel; }
        }

        public override ISystemNodeViewModel SystemNodeViewModel
        {
            get { return AggregatedViewModel; }
        }

        public override object IconTemplate
        {
            get { return PvDesignTreeIcons.ModuleTemplate; }
        }

        public override string NameWithoutIndex
        {
            // The name is looked up from the locale on every read rather than cached; the short
            // name below works the same way.
            get { return Locale.LoadString("PVA:Resources:IDS_Module"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_ShortModule"); }
        }

        public string NodeId
        {
            get { return _pvModuleViewModel.NodeId; }
        }
    }
}
