/*
 * Abstract base for view models of DC sources in a PV system tree. The static Create factory maps
 * a PvStringType to PvStringViewModel and a CombinerType to PvCombinerViewModel, and throws
 * ArgumentException for any other DcSourceType. Subclasses convert back through ToDcSourceType and
 * supply NodeId. The IMeasureStore members are defaults: wire length and gauge read 0 and ignore
 * writes, wire properties count as inherited, and the child checks either do nothing or report
 * true.
 */
using System;
using KivaCore.ViewModel;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
    public abstract class PvDcSourceViewModel : ViewModelBase, IMeasureStore, ISystemNodeViewModel
    {
        #region Private Members

        /// <summary>
        /// Protected so subclasses can set it; SystemNodeParent returns it as is.
        /// </summary>
        protected ISystemNodeViewModel _parent;

        #endregion

        #region Public Methods

        /// <summary>
        /// Factory method for converting a DcSourceType to the corresponding view model
        /// </summary>
        public static PvDcSourceViewModel Create(DcSourceType dcSource, ISystemNodeViewModel parent)
        {
            // A null dcSource fails both type tests and so reaches the ArgumentException.
            if (dcSource is PvStringType)
            {
                return new PvStringViewModel(dcSource as PvStringType, parent);
            }

            if (dcSource is CombinerType)
            {
                return new PvCombinerViewModel(dcSource as CombinerType, parent);
            }

            throw new ArgumentException("PvDcSourceTreeModel.Create has wrong DcSource");
        }

        public abstract DcSourceType ToDcSourceType();

        #endregion

        #region ISystemNodeViewModel Members
        
        public ISystemNodeViewModel SystemNodeParent
        {
            get { return _parent; }
        }

        #endregion

        #region IMeasureStore Members

        public virtual int WireLength
        {
            // do nothing
            get { return 0; }
            set {}
        }

        public virtual int WireGauge
        {
            // do nothing
            get { return 0; }
            set {}
        }

        public virtual bool WirePropertiesInherited
        {
            // this code defaults to children as true
            get { return true; }
        }

        public abstract string NodeId { get; }

        public virtual void DefaultWirePropsOnChildren(bool resetSelf)
        {
            // do nothing
        }

        public virtual bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
        {
            // default to true
            return true;
        }
        #endregion
    }
}
