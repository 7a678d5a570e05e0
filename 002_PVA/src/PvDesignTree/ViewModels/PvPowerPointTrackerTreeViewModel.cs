using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ManagedLocale;
using PVA.Project.ViewModels;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// An MPP tracker of an inverter. It shows its DC inputs, or, when the wizard hides the DC-input
    /// level, the strings and combiners of all its inputs in one list.
    /// </summary>
    public class PvPowerPointTrackerTreeViewModel : HierarchicalItemViewModel
    {
        private readonly PvPowerPointTrackerViewModel _pvPowerPointTrackerViewModel;
        private readonly IPvDesignTreeViewModel _pvDesignTreeViewModel;
        private readonly ObservableCollection<HierarchicalItemViewModel> _dcInputs;

        public PvPowerPointTrackerTreeViewModel(PvPowerPointTrackerViewModel pvPowerPointTrackerViewModel, IPvDesignTreeViewModel pvDesignTreeViewModel, HierarchicalItemViewModel parent)
            : base(parent)
        {
            _pvPowerPointTrackerViewModel = pvPowerPointTrackerViewModel;
            _pvDesignTreeViewModel = pvDesignTreeViewModel;
            // Each DC input node mirrors its sources from here on, before the inverter node
            // listens to the same source lists and reads these mirrors.
            _dcInputs = new ObservableViewModelCollection<HierarchicalItemViewModel, PvInverterDcInputViewModel>(
                _pvPowerPointTrackerViewModel.DcInputs, input => new PvInverterDcInputTreeViewModel(input, _pvDesignTreeViewModel, this));
            // The one list of all inputs' sources is built anew when one of them changes.
            foreach (HierarchicalItemViewModel dcInput in _dcInputs)
            {
                dcInput.Children.CollectionChanged += (sender, e) =>
                {
                    if (!_pvDesignTreeViewModel.IsShowDcInputEnabled)
                    {
                        OnIsShowDcInputChanged();
                    }
                };
            }
            OnIsShowDcInputChanged();
        }

        public override IEnumerable<HierarchicalItemViewModel> OriginalChildren
        {
            get { return _dcInputs; }
        }

        public override string NameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_MppTracker"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_ShortMppTracker"); }
        }

        public override object IconTemplate
        {
            get { return PvDesignTreeIcons.MppTrackerTemplate; }
        }

        public PvPowerPointTrackerViewModel AggregatedViewModel
        {
            get { return _pvPowerPointTrackerViewModel; }
        }

        public override ISystemNodeViewModel SystemNodeViewModel
        {
            get { return AggregatedViewModel; }
        }

        /// <summary>
        /// Where new strings and combiners go when the DC inputs are hidden.
        /// </summary>
        public PvInverterDcInputTreeViewModel GetFirstDcInput()
        {
            return _dcInputs.FirstOrDefault() as PvInverterDcInputTreeViewModel;
        }

        public void OnIsShowDcInputChanged()
        {
            ObservableCollection<HierarchicalItemViewModel> children = _pvDesignTreeViewModel.IsShowDcInputEnabled
                ? _dcInputs
                : new ObservableCollection<HierarchicalItemViewModel>(_dcInputs.SelectMany(x => x.Children));
            SetChildren(new Lazy<ObservableCollection<HierarchicalItemViewModel>>(() => children));
            UpdateChildren();
        }
    }
}
