/*
 * Wraps a CombinerType schema node as a view model holding child DC source view models. The
 * constructor builds the children from the schema list, reads the comment attribute and makes sure
 * the node has an id. ToDcSourceType writes the children and the comment back into that same
 * CombinerType and returns it. Wire length and gauge come from the parent node until either one is
 * set here, which creates a local override and makes all descendants inherit again.
 */
using System.Collections.ObjectModel;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
    public class PvCombinerViewModel : PvDcSourceViewModel
    {
        /// <summary>
        /// The same schema object is edited in place and handed back by ToDcSourceType, not copied.
        /// </summary>
        private readonly CombinerType _combinerType;
        private string _commentAttribute;

        public PvCombinerViewModel(CombinerType combinerType, ISystemNodeViewModel parent)
        {
            _parent = parent;
            _combinerType = combinerType;
            DcSources = new ObservableCollection<PvDcSourceViewModel>();
            if (_combinerType.DcSources != null)
            {
                foreach (DcSourceType dst in _combinerType.DcSources)
                {
                    // Null entries in the schema list are skipped, so they do not come back when
                    // the node is written out.
                    if (dst != null)
                    {
                        DcSources.Add(PvDcSourceViewModel.Create(dst,  this));
                    }
                }
            }
            // The comment is read before EnsureNodeId replaces the attribute list, and it is
            // stored separately until it is written back in ToDcSourceType.
            _commentAttribute = KivaCore.Utils.Utils.GetAttribute(_combinerType.AnyAttr, "comment");
            _combinerType.AnyAttr = PVA.Project.PvDesignNodeIdGenerator.EnsureNodeId(_combinerType.AnyAttr);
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

        public override DcSourceType ToDcSourceType()
        {
            // An empty child collection is written as null, not as an empty list, matching the
            // null case the constructor accepts.
            if (DcSources.Count == 0)
            {
                _combinerType.DcSources = null;
            }
            else
            {
                _combinerType.DcSources = new System.Collections.Generic.List<DcSourceType>();
                foreach (PvDcSourceViewModel dcSource in DcSources)
                {
                    _combinerType.DcSources.Add(dcSource.ToDcSourceType());
                }
            }

            // GetNewAttributeList takes the current attribute list and the edited comment value,
            // so any edit made through Comment is written back here.
            _combinerType.AnyAttr = KivaCore.Utils.Utils.GetNewAttributeList(_combinerType.AnyAttr, "comment", _commentAttribute);

            return _combinerType;
        }

        public override string NodeId
        {
            get { return PVA.Project.PvDesignNodeIdGenerator.GetStringNodeId(_combinerType.AnyAttr); }
        }

        public string Comment
        {
            get { return _commentAttribute; }
            set
            {
                _commentAttribute = value;
                OnPropertyChanged("Comment");
            }
        }

        public override int WireLength
        {
            get
            {
                // With no local WireProperties the value is inherited from the parent, so the
                // result follows later changes in the parent.
                if (_combinerType.WireProperties == null)
                {
                    return _parent.WireLength;
                }
                else
                {
                    return _combinerType.WireProperties.WireLength;
                }
            }
            set
            {
                // The first local edit creates an override and copies the other field from the
                // parent. For example, if the parent has gauge 10 and length 50, setting length 80
                // stores gauge 10 and length 80.
                if (_combinerType.WireProperties == null)
                {
                    _combinerType.WireProperties = new WirePropertiesType();
                    _combinerType.WireProperties.WireGauge = _parent.WireGauge;
                }
                _combinerType.WireProperties.WireLength = value;
                // Passing false keeps this node's new override, while every descendant drops its
                // own override and inherits the new values.
                DefaultWirePropsOnChildren(false);
                OnPropertyChanged("WireLength");
                // The inherited flag turns false when the override is first created, so bindings
                // to it are refreshed too.
                OnPropertyChanged("WirePropertiesInherited");
            }
        }

        public override int WireGauge
        {
            get
            {
                if (_combinerType.WireProperties == null)
                {
                    return _parent.WireGauge;
                }
                else
                {
                    return _combinerType.WireProperties.WireGauge;
                }
            }
            set
            {
                if (_combinerType.WireProperties == null)
                {
                    _combinerType.WireProperties = new WirePropertiesType();
                    _combinerType.WireProperties.WireLength = _parent.WireLength;
                }
                _combinerType.WireProperties.WireGauge = value;
                DefaultWirePropsOnChildren(false);
                OnPropertyChanged("WireGauge");
                OnPropertyChanged("WirePropertiesInherited");
            }
        }

        public override bool WirePropertiesInherited
        {
            // A node counts as inherited only while it has no WireProperties object at all.
            get { return _combinerType.WireProperties == null; }
        }

        /// <summary>
        /// Each child is called with true, so every node below this one loses its override; this
        /// node loses its own only when resetSelf is true.
        /// </summary>
        public override void DefaultWirePropsOnChildren(bool resetSelf)
        {
            if (resetSelf)
            {
                _combinerType.WireProperties = null;
            }
            foreach (PvDcSourceViewModel child in DcSources)
            {
                child.DefaultWirePropsOnChildren(true);
            }
        }

        public override bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
        {
            if (includeParentCheck)
            {
                // The effective values are compared, so a local override that equals the parent's
                // values still passes.
                if (WireGauge != _parent.WireGauge || WireLength != _parent.WireLength)
                {
                    return false;
                }
            }

            foreach (PvDcSourceViewModel dcSource in DcSources)
            {
                // Children are checked with the parent check on; since each child's parent is this
                // node, the whole subtree must match this node's effective values. A combiner with
                // no children returns true.
                if (!dcSource.DoAllChildrenHaveSameWireProperties(true))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
