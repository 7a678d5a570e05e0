/*
 * Builds localized count suffixes for design-tree labels and defines the tree node for one
 * inverter DC input. The node wraps a PvInverterDcInputViewModel. Its children are created from
 * the model's DcSources through PvDcSourceTreeViewModel.Create. Its Add and Remove calls go to the
 * model's AddSource and DeleteSource rather than editing the child collection.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using ManagedLocale;
using PVA.Project.ViewModels;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;


namespace PVA.PvDesignTree.ViewModels
{
    public static class PvTreeHelper
    {
        /// <summary>
        /// Picks the singular resource only for a count of exactly 1, so 0, 2 or a negative count
        /// gets the plural. For example, 3 gives a space, then "(3 ", the plural text and ")". The
        /// leading space and the parentheses are part of the returned string.
        /// </summary>
        public static string GetDcInputInfo(int dcCount)
        {
            string strDcInput = dcCount == 1 ? Locale.LoadString("PVA:Resources:IDS_DcInput") : Locale.LoadString("PVA:Resources:IDS_DcInputs");
            return String.Format(" ({0} {1})", dcCount, strDcInput);
        }

        /// <summary>
        /// Returns an empty string when both counts are zero. Otherwise each count above zero adds
        /// its own part, singular only for 1, and the comma appears only when both parts exist. For
        /// example, 2 strings and 1 combiner give " (2 &lt;plural string text&gt;, 1 &lt;singular
        /// combiner text&gt;)", and 0 strings with 3 combiners give only the combiner part inside
        /// the parentheses.
        /// </summary>
        public static string GetDcSourceInfo(ObservableCollection<HierarchicalItemViewModel> children, int stringCount, int combinerCount)
        {
            if (stringCount == 0 && combinerCount == 0)
            {
                return "";
            }

            string stringInfo = "";
            if (stringCount > 0)
            {
                stringInfo = stringCount == 1 ? Locale.LoadString("PVA:Resources:IDS_String") : Locale.LoadString("PVA:Resources:IDS_Strings");
                stringInfo = String.Concat(stringCount, " ", stringInfo);
            }

            string combinerInfo = "";
            if (combinerCount > 0)
            {                
                combinerInfo = combinerCount == 1 ? Locale.LoadString("PVA:Resources:IDS_Combiner") : Locale.LoadString("PVA:Resources:IDS_Combiners");
                combinerInfo = String.Concat(combinerCount, " ", combinerInfo);
            }

            return String.Format(" ({0}{1}{2})", stringInfo, (stringCount > 0 && combinerCount > 0) ? ", " : "", combinerInfo);
        }
    }

    public class PvInverterDcInputTreeViewModel : HierarchicalItemViewModel, IDcSourceContainer
    {
        private readonly PvInverterDcInputViewModel _pvInverterDcInputViewModel;
        private readonly IPvDesignTreeViewModel _pvDesignTreeViewModel;

        /// <summary>
        /// The fields are assigned first because the child collection is built inside this
        /// constructor, by the Value read below. Its creator lambda reads _pvDesignTreeViewModel
        /// and passes this node as each child's parent.
        /// </summary>
        public PvInverterDcInputTreeViewModel(PvInverterDcInputViewModel pvInverterDcInputViewModel, IPvDesignTreeViewModel pvDesignTreeViewModel, HierarchicalItemViewModel parentViewModel) : base(parentViewModel)
        {
            _pvDesignTreeViewModel = pvDesignTreeViewModel;
            _pvInverterDcInputViewModel = pvInverterDcInputViewModel;

            Func<PvDcSourceViewModel, HierarchicalItemViewModel> viewModelCreator = model => PvDcSourceTreeViewModel.Create(model, _pvDesignTreeViewModel, this);

            Func<ObservableCollection<HierarchicalItemViewModel>> initializer = () => new ObservableViewModelCollection<HierarchicalItemViewModel, PvDcSourceViewModel>(_pvInverterDcInputViewModel.DcSources, viewModelCreator);

            // The initializer runs once, on the first read of Value. Every later read returns that
            // same collection, so the object handed to SetChildren is the one built here.
            Lazy<ObservableCollection<HierarchicalItemViewModel>> childrenCollection = new Lazy<ObservableCollection<HierarchicalItemViewModel>>(initializer);

            SetChildren(childrenCollection);

            childrenCollection.Value.CollectionChanged += (sender, e) => {};
        }


        public override string NameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_DcInput"); }
        }

        public override string ShortNameWithoutIndex
        {
            get { return Locale.LoadString("PVA:Resources:IDS_ShortDcInput"); }
        }

        public PvInverterDcInputViewModel AggregatedViewModel
        {
            get { return _pvInverterDcInputViewModel; }
        }

        /// <summary>
        /// The tree entry's system node is the wrapped DC input view model itself, exposed through
        /// AggregatedViewModel.
        /// </summary>
        public override ISystemNodeViewModel SystemNodeViewModel
        {
            get { return AggregatedViewModel; }
        }

        public override object IconTemplate
        {
            get
            {
                return PvDesignTreeIcons.DcInputTemplate;
            }
        }

        /// <summary>
        /// Both Add overloads and Remove change the wrapped model's sources, not this node's
        /// children. The children are built from the model's DcSources.
        /// </summary>
        public void Add(PvStringViewModel pvStringViewModel)
        {
            _pvInverterDcInputViewModel.AddSource(pvStringViewModel);
        }

        public void Add(PvCombinerViewModel pvCombinerViewModel)
        {
            _pvInverterDcInputViewModel.AddSource(pvCombinerViewModel);
        }

        public void Remove(PvDcSourceViewModel dcSourceViewModel)
        {
            _pvInverterDcInputViewModel.DeleteSource(dcSourceViewModel);
        }
    }
}
