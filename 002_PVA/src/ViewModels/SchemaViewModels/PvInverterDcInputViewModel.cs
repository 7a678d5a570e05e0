/*
 * Edits one inverter DC input from the schema. The constructor wraps each of its DC sources in a
 * child view model, the collection is then edited in place, and ToInverterDcInputType writes the
 * children back into the same schema object. Wire length and gauge are not stored here but read
 * from the parent node, and the wire-property methods pass through to every child source.
 */
using System.Collections.ObjectModel;
using KivaCore.ViewModel;
using ManagedLocale;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
    public class PvInverterDcInputViewModel : ViewModelBase, ISystemNodeViewModel 
    {
        private readonly InverterDcInputType _inverterDcInput;
        private ISystemNodeViewModel _parent;

        public PvInverterDcInputViewModel(InverterDcInputType inverterDcInput, ISystemNodeViewModel parent)
        {
            _parent = parent;
            _inverterDcInput = inverterDcInput;

            DcSources = new ObservableCollection<PvDcSourceViewModel>();
            // A null source list in the schema gives an empty collection.
            if (_inverterDcInput.DcSources != null)
            {
                foreach (var source in _inverterDcInput.DcSources)
                {
                    DcSources.Add(PvDcSourceViewModel.Create(source, this));
                }
            }
        }

        public ObservableCollection<PvDcSourceViewModel> DcSources { get; set; }

        public void AddSource(PvDcSourceViewModel dcSource)
        {
            DcSources.Add(dcSource);
        }

        public void DeleteSource(PvDcSourceViewModel dcSource)
        {
            DcSources.Remove(dcSource);
        }

        public InverterDcInputType ToInverterDcInputType()
        {
            // An empty collection is written back as null rather than as an empty list, matching
            // how the constructor reads a null list.
            if (DcSources.Count == 0)
            {
                _inverterDcInput.DcSources = null;
            }
            else
            {
                // The list is rebuilt from the children on every call, so adds, deletes and edits
                // made through the view models all reach the schema object, and that same object
                // is returned.
                _inverterDcInput.DcSources = new System.Collections.Generic.List<DcSourceType>();
                foreach (var source in DcSources)
                {
                    _inverterDcInput.DcSources.Add(source.ToDcSourceType());
                }
            }
            return _inverterDcInput;
        }

        #region ISystemNodeViewModel implementation

        public ISystemNodeViewModel SystemNodeParent
        {
            get { return _parent; }
        }

        public int WireLength
        {
            get { return _parent.WireLength; }
            set { ; }
        }

        public int WireGauge
        {
            get { return _parent.WireGauge; }
            set { ; }
        }

        public bool WirePropertiesInherited
        {
            get { return true; }
        }

        public void DefaultWirePropsOnChildren(bool resetSelf)
        {
            foreach (var source in DcSources)
            {
                source.DefaultWirePropsOnChildren(true);
            }
        }

        public bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
        {
            if (includeParentCheck)
            {
                if (WireGauge != _parent.WireGauge ||
                    WireLength != _parent.WireLength)
                {
                    return false;
                }
            }
            foreach (var source in DcSources)
            {
                // Each child checks its own subtree and also compares itself with this node; the
                // first child that fails makes the whole result false.
                if (!source.DoAllChildrenHaveSameWireProperties(true))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
