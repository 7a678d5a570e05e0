/*
 * Counts PV modules per string under the selected tree nodes by using the traversal hooks of
 * PvDesignTreeForeach. Run resets a list of counts, then walks each selected combiner, string or
 * module. Each string visited appends a zero slot, and each module visited increments the last
 * slot. The results give the first string's length, the number of strings, and whether all strings
 * have equal length. Before any Run they return defaults.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using PVA.PvDesignTree.ViewModels;
using KivaCore;
using Lanlevio.SchemaUtils;
using PVA.PvDesignTree;

namespace PVA.PvDesignTree
{
    public class PvDesignModelCounter : PvDesignTreeForeach
    {
        /// <summary>
        /// One entry per visited string, in visit order, holding that string's module count; null
        /// until the first Run.
        /// </summary>
        List<int> _moduleCounter;

        protected override void PvStringHook(PvStringType pvString)
        {
            _moduleCounter.Add(0);
        }

        protected override void PvModuleHook(PvModuleType pvModule)
        {
            // A module reached with no string visited before it gets a slot of its own, and later
            // loose modules add to that same slot. Example: two modules selected directly give
            // [2].
            if (_moduleCounter.Count == 0)
            {
                _moduleCounter.Add(0);
            }
            _moduleCounter[_moduleCounter.Count - 1] += 1;
        }

        /// <summary>
        /// Cast throws InvalidCastException if any item is not a HierarchicalItemViewModel.
        /// </summary>
        public PvDesignModelCounter Run(List<INodePath> selectedItems)
        {
            return Run(selectedItems.Cast<HierarchicalItemViewModel>().ToList());
        }

        /// <summary>
        /// Node types other than combiner, string and module are skipped. Returns this, so a result
        /// can be read in the same expression.
        /// </summary>
        public PvDesignModelCounter Run(List<HierarchicalItemViewModel> selectedItems)
        {
            _moduleCounter = new List<int>();

            foreach (HierarchicalItemViewModel selectedItem in selectedItems)
            {
                if (selectedItem is PvCombinerTreeViewModel)
                {
                    var x = selectedItem as PvCombinerTreeViewModel;
                    base.Run(x.AggregatedViewModel.ToDcSourceType());
                }
                else if (selectedItem is PvStringTreeViewModel)
                {
                    var x = selectedItem as PvStringTreeViewModel;
                    base.Run(x.AggregatedViewModel.ToDcSourceType());
                }
                else if (selectedItem is PvModuleTreeViewModel)
                {
                    var x = selectedItem as PvModuleTreeViewModel;
                    base.Run(x.AggregatedViewModel.ToPvModuleType());
                }
            }

            return this;
        }

        public int NumModulesInFirstString
        {
            get
            {
                // Falls back to 1 when nothing was counted or the first string is empty. Example:
                // [0, 5] gives 1.
                if ((_moduleCounter == null ) || (_moduleCounter.Count == 0) || (_moduleCounter[0] == 0))
                {
                    return 1;
                }
                return _moduleCounter[0];
            }
        }

        public int NumStringsInParallel
        {
            get
            {
                if ((_moduleCounter == null) || (_moduleCounter.Count == 0))
                {
                    return 1;
                }
                // Example: strings of 10, 10 and 9 modules give 3.
                return _moduleCounter.Count;
            }
        }

        public bool IsValidForPerformanceModel()
        {
            if ((_moduleCounter == null) || (_moduleCounter.Count == 0))
            {
                return false;
            }
            // True only when every string matches the first one. Example: [10, 10] is true and
            // [10, 9] is false. With no strings counted it is false.
            return _moduleCounter.All(x => x == _moduleCounter[0]);
        }
    }
}
