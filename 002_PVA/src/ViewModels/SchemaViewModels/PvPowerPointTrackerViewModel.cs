using System.Collections.Generic;
using System.Collections.ObjectModel;
using KivaCore.ViewModel;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
    /// <summary>
    /// Wraps one MPP tracker of an inverter and its DC inputs. The tracker has no wire properties
    /// of its own and always reports its inverter's.
    /// </summary>
    public class PvPowerPointTrackerViewModel : ViewModelBase, ISystemNodeViewModel
    {
        private readonly PowerPointTrackerType _powerPointTracker;
        private ISystemNodeViewModel _parent;

        public PvPowerPointTrackerViewModel(PowerPointTrackerType powerPointTracker, ISystemNodeViewModel parent)
        {
            _parent = parent;
            _powerPointTracker = powerPointTracker;

            DcInputs = new ObservableCollection<PvInverterDcInputViewModel>();
            if (_powerPointTracker.DcInputs != null)
            {
                foreach (var input in _powerPointTracker.DcInputs)
                {
                    DcInputs.Add(new PvInverterDcInputViewModel(input, this));
                }
            }
        }

        public ObservableCollection<PvInverterDcInputViewModel> DcInputs { get; set; }

        /// <summary>
        /// Writes the inputs back into the wrapped tracker and returns it. No inputs are stored as
        /// null.
        /// </summary>
        public PowerPointTrackerType ToPowerPointTrackerType()
        {
            if (DcInputs.Count == 0)
            {
                _powerPointTracker.DcInputs = null;
            }
            else
            {
                _powerPointTracker.DcInputs = new List<InverterDcInputType>();
                foreach (var input in DcInputs)
                {
                    _powerPointTracker.DcInputs.Add(input.ToInverterDcInputType());
                }
            }
            return _powerPointTracker;
        }

        #region ISystemNodeViewModel implementation

        public ISystemNodeViewModel SystemNodeParent
        {
            get { return _parent; }
        }

        public int WireLength
        {
            get { return _parent.WireLength; }
            // The values come from the inverter, so assigned values are dropped.
            set { }
        }

        public int WireGauge
        {
            get { return _parent.WireGauge; }
            set { }
        }

        public bool WirePropertiesInherited
        {
            get { return true; }
        }

        public void DefaultWirePropsOnChildren(bool resetSelf)
        {
            foreach (var input in DcInputs)
            {
                input.DefaultWirePropsOnChildren(true);
            }
        }

        public bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
        {
            foreach (var input in DcInputs)
            {
                if (!input.DoAllChildrenHaveSameWireProperties(true))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
