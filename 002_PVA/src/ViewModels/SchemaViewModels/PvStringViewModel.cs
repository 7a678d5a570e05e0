/*
 * Wraps a PV string schema object as a DC source. Its modules are wrapped for editing, and its
 * comment is kept in a separate field. ToDcSourceType writes the modules and comment back into the
 * same object. Wire length and gauge are inherited from the parent node until either one is set.
 * Setting either one gives the string its own wire properties.
 */
namespace PVA.ViewModels.SchemaViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using KivaCore.Utils;
    using Project;
    using Lanlevio.SchemaUtils;

    public class PvStringViewModel : PvDcSourceViewModel
    {
        private readonly PvStringType _pvString;
        private string _commentAttribute;

        public PvStringViewModel(PvStringType pvString, ISystemNodeViewModel parent)
        {
            _parent = parent;
            _pvString = pvString;

            PvModules = new ObservableCollection<PvModuleViewModel>();
            if (_pvString.Modules != null)
            {
                foreach (var pvModule in _pvString.Modules)
                {
                    // Null entries in the schema's module list are skipped, so they are dropped on
                    // the next write-back.
                    if (pvModule != null)
                        PvModules.Add(new PvModuleViewModel(pvModule, this));
                }
            }

            // The comment is read before EnsureNodeId replaces the attribute list. It is written
            // back only in ToDcSourceType.
            _commentAttribute = _pvString.AnyAttr.GetAttribute("comment");
            _pvString.AnyAttr = PvDesignNodeIdGenerator.EnsureNodeId(_pvString.AnyAttr);
        }

        public void AddModules(List<PvModuleViewModel> addedModules)
        {
            foreach (var pvModule in addedModules)
            {
                PvModules.Add(pvModule);
            }
        }

        public void DeleteModules(List<PvModuleViewModel> deletedModules)
        {
            foreach (var pvModule in deletedModules)
            {
                PvModules.Remove(pvModule);
            }
        }

        public ObservableCollection<PvModuleViewModel> PvModules { get; set; }

        public override DcSourceType ToDcSourceType()
        {
            // No modules is written back as null rather than an empty list, which matches a
            // missing module list read in the constructor.
            if (PvModules.Count == 0)
                _pvString.Modules = null;
            else
            {
                _pvString.Modules = new List<PvModuleType>();
                foreach (var viewModel in PvModules)
                {
                    _pvString.Modules.Add(viewModel.ToPvModuleType());
                }
            }

            // The comment is merged back into the attribute list on each conversion, so comment
            // edits reach the schema object only through this call.
            _pvString.AnyAttr = _pvString.AnyAttr.GetNewAttributeList("comment", _commentAttribute);
            return _pvString;
        }
     
        public override string NodeId
        {
            get { return PvDesignNodeIdGenerator.GetStringNodeId(_pvString.AnyAttr); }
        }


        public string Comment
        {
            get { return _commentAttribute; }
            set { _commentAttribute = value; OnPropertyChanged("Comment"); }
        }

        public override int WireLength
        {
            get
            {
                if (_pvString.WireProperties == null)
                    return _parent.WireLength;
                return _pvString.WireProperties.WireLength;
            }
            set
            {
                // The other wire value is copied from the parent, so it keeps its current
                // inherited value. Example: with parent gauge 10 and length 50, setting the length
                // to 30 gives own properties of gauge 10 and length 30.
                if (_pvString.WireProperties == null)
                { 
                    _pvString.WireProperties = new WirePropertiesType();
                    _pvString.WireProperties.WireGauge = _parent.WireGauge;
                }

                _pvString.WireProperties.WireLength = value;
                OnPropertyChanged("WireLength");
                OnPropertyChanged("WirePropertiesInherited");
            }
        }

        public override int WireGauge
        {
            get
            {
                if (_pvString.WireProperties == null)
                    return _parent.WireGauge;
                return _pvString.WireProperties.WireGauge;
            }
            set
            {
                if (_pvString.WireProperties == null)
                {
                    // This mirrors the WireLength setter: the length is frozen at the parent's
                    // current value before the gauge is overridden.
                    _pvString.WireProperties = new WirePropertiesType();
                    _pvString.WireProperties.WireLength = _parent.WireLength;
                }

                _pvString.WireProperties.WireGauge = value;
                OnPropertyChanged("WireGauge");
                OnPropertyChanged("WirePropertiesInherited");
            }
        }

        public override bool WirePropertiesInherited
        {
            get { return _pvString.WireProperties == null; }
        }
        public override void DefaultWirePropsOnChildren(bool resetSelf)
        {
            // A string has no child nodes, so only its own wire properties can be reset. Clearing
            // them makes both values inherited from the parent again.
            if (resetSelf)
                _pvString.WireProperties = null;
        }

        public override bool DoAllChildrenHaveSameWireProperties(bool includeParentCheck)
        {
            if (includeParentCheck)
            {
                // This compares the effective values. An inherited string always matches, and so
                // does a string whose own values equal the parent's.
                if ((this.WireGauge != _parent.WireGauge) ||
                    (this.WireLength != _parent.WireLength))
                    return false;
            }

            return true;
        }
    }
}
