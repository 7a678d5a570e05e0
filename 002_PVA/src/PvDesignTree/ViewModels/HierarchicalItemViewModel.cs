using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using KivaCore.ViewModel;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    /// <summary>
    /// A node of the design tree (system, inverter, tracker, DC input, combiner, string, module).
    /// DisplayName is the shown name, built by SetNewName from the node's kind, its index and the
    /// number of measurements below it.
    /// </summary>
    public abstract class HierarchicalItemViewModel : ViewModelBase, INodePath
    {
        private readonly HierarchicalItemViewModel _parent;
        private Lazy<ObservableCollection<HierarchicalItemViewModel>> _children;
        private bool _isSelected;
        private bool _isExpanded;

        protected HierarchicalItemViewModel(HierarchicalItemViewModel parent)
        {
            _parent = parent;
        }

        public abstract string NameWithoutIndex { get; }

        public abstract string ShortNameWithoutIndex { get; }

        /// <summary>
        /// The node's icon, a ControlTemplate of PvDesignTreeIcons. Typed object so that the tree
        /// nodes load without WPF (the tests run where there is none).
        /// </summary>
        public abstract object IconTemplate { get; }

        /// <summary>
        /// The design node behind this tree node, with its wire properties.
        /// </summary>
        public abstract ISystemNodeViewModel SystemNodeViewModel { get; }

        public HierarchicalItemViewModel Parent
        {
            get { return _parent; }
        }

        /// <summary>
        /// The shown children; null for a node without any.
        /// </summary>
        public ObservableCollection<HierarchicalItemViewModel> Children
        {
            get { return _children == null ? null : _children.Value; }
        }

        /// <summary>
        /// The children in the design, whichever of them are shown. A node that shows another
        /// level in their place (a tracker showing its DC sources) overrides this.
        /// </summary>
        public virtual IEnumerable<HierarchicalItemViewModel> OriginalChildren
        {
            get { return Children; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                _isExpanded = value;
                OnPropertyChanged("IsExpanded");
            }
        }

        /// <summary>
        /// Letters (A, B, ... Z, AA) instead of numbers in the names.
        /// </summary>
        public bool UseLetterAsIndex { get; set; }

        /// <summary>
        /// A node its parent doesn't show (the lone tracker of an inverter) is that parent's only
        /// child of its kind, so it counts as the first.
        /// </summary>
        public int Index1
        {
            get
            {
                if (_parent == null || _parent.OriginalChildren == null)
                {
                    return 1;
                }
                int index = _parent.OriginalChildren.TakeWhile(x => x != this).Count();
                return index < _parent.OriginalChildren.Count() ? index + 1 : 1;
            }
        }

        public string Path
        {
            get { return _parent == null ? Index1.ToString() : _parent.Path + "-" + Index1; }
        }

        /// <summary>
        /// E.g. "String 3 (2)" or, with letters, "String C (2)"; the count only when there are
        /// measurements, and no index for the system.
        /// </summary>
        public void SetNewName(int measurementCount)
        {
            string name = _parent == null ? NameWithoutIndex : NameWithoutIndex + " " + IndexText(Index1, UseLetterAsIndex);
            DisplayName = measurementCount > 0 ? string.Format("{0} ({1})", name, measurementCount) : name;
            OnPropertyChanged("DisplayName");
        }

        public PvInverterTreeViewModel GetParentInverter()
        {
            HierarchicalItemViewModel item = this;
            while (item != null && !(item is PvInverterTreeViewModel))
            {
                item = item.Parent;
            }
            return item as PvInverterTreeViewModel;
        }

        protected void SetChildren(Lazy<ObservableCollection<HierarchicalItemViewModel>> children)
        {
            _children = children;
        }

        /// <summary>
        /// Tells the tree that Children is another collection now.
        /// </summary>
        protected void UpdateChildren()
        {
            OnPropertyChanged("Children");
        }

        private static string IndexText(int index, bool useLetter)
        {
            if (!useLetter)
            {
                return index.ToString();
            }
            string letters = "";
            for (; index > 0; index = (index - 1) / 26)
            {
                letters = (char)('A' + (index - 1) % 26) + letters;
            }
            return letters;
        }
    }
}
