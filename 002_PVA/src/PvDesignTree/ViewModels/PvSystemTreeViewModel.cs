/*
 * Builds the root node from the design view model. Its children come from the design's PvInverters
 * list, one PvInverterTreeViewModel for each inverter, with this root as parent.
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
    /// The root of the design tree: one inverter node per inverter of the design, following the
    /// design's inverter list as inverters are added or deleted.
    /// </summary>
    public class PvSystemTreeViewModel : HierarchicalItemViewModel
    {
        private readonly IPvDesignTreeViewModel _pvDesignTreeViewModel;

        public PvSystemTreeViewModel(IPvDesignTreeViewModel pvDesignTreeViewModel)
            : base(null)
        {
            _pvDesignTreeViewModel = pvDesignTreeViewModel;
            ObservableCollection<HierarchicalItemViewModel> children = new ObservableViewModelCollection<HierarchicalItemViewModel, PvInverterViewModel>(
                _pvDesignTreeViewModel.PvDesignViewModel.PvInverters, inverter => new PvInverterTreeViewModel(this, inverter, _pvDesignTreeViewModel));
            SetChildren(new Lazy<ObservableCollection<HierarchicalItemViewModel>>(() => children));
        }

        public override string NameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_System"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_ShortSystem"); }
        }

        public override object IconTemplate
        {
            get { return PvDesignTreeIcons.SystemTemplate; }
        }

        public override ISystemNodeViewModel SystemNodeViewModel
        {
            // The root stands for the whole design, so its node view model is the design view
            // model itself.
            get { return _pvDesignTreeViewModel.PvDesignViewModel; }
        }
    }
}
