/*
 * Renames every node of a design tree from the root down. Each node's name comes from how many
 * measurements are counted for the part of the design that node stands for. Update reads the
 * naming convention once and passes it through the recursion. GetMeasurementCount picks what to
 * count from the node's view model type, converting that node's aggregated view model to its
 * schema type first.
 */
using System;
using KivaCore;
using PVA.PvDesignTree.ViewModels;
using PVA.Project.ViewModels;

namespace PVA.PvDesignTree
{
    public class PvDesignTreeNameUpdater
    {
        private PvDesignMeasureCounter _measureCounter;
        private PvDesignTreeWizardViewModel _pvDesignTreeViewModel;

        public PvDesignTreeNameUpdater(IMeasureManager measureManager, PvDesignTreeWizardViewModel pvDesignTreeViewModel)
        {
            _measureCounter = new PvDesignMeasureCounter(measureManager);
            _pvDesignTreeViewModel = pvDesignTreeViewModel;
        }

        public void Update()
        {
            // The flag is true when the convention is Index. This one value is applied to every
            // node in the tree.
            bool useLetterAsIndex = _pvDesignTreeViewModel.PvDesignViewModel.ArrayNavigatorNamingConvention == ArrayNavigatorNamingConventionType.Index;

            UpdateNames(_pvDesignTreeViewModel.TreeRootElement, useLetterAsIndex);
        }

        /// <summary>
        /// An item of any type other than the five checked keeps a count of 0. A system node counts
        /// over the whole design converted afresh, not over its own child nodes.
        /// </summary>
        public int GetMeasurementCount(HierarchicalItemViewModel item)
        {
            int count = 0;
            if (item is PvSystemTreeViewModel)
            {
                count = _measureCounter.Run(_pvDesignTreeViewModel.PvDesignViewModel.ToPvDesignType());
            }
            else if (item is PvInverterTreeViewModel)
            {
                PvInverterTreeViewModel invModel = item as PvInverterTreeViewModel;
                count = _measureCounter.Run(invModel.AggregatedViewModel.ToPvInverterType());
            }
            else if (item is PvCombinerTreeViewModel)
            {
                PvCombinerTreeViewModel combinerModel = item as PvCombinerTreeViewModel;
                count = _measureCounter.Run(combinerModel.AggregatedViewModel.ToDcSourceType());
            }
            else if (item is PvStringTreeViewModel)
            {
                PvStringTreeViewModel stringModel = item as PvStringTreeViewModel;
                count = _measureCounter.Run(stringModel.AggregatedViewModel.ToDcSourceType());
            }
            else if (item is PvModuleTreeViewModel)
            {
                PvModuleTreeViewModel moduleModel = item as PvModuleTreeViewModel;
                count = _measureCounter.Run(moduleModel.AggregatedViewModel.ToPvModuleType());
            }
            return count;
        }

        /// <summary>
        /// The recursion is depth first, and each parent is renamed before its children are
        /// visited. A null Children list ends the recursion at that node.
        /// </summary>
        private void UpdateNames(HierarchicalItemViewModel parent, bool useLetterAsIndex)
        {
            int measurementCount = GetMeasurementCount(parent);
            parent.UseLetterAsIndex = useLetterAsIndex;
            // The flag is assigned first, so it is already in place when SetNewName runs.
            parent.SetNewName(measurementCount);

            if (parent.Children != null)
            {
                foreach (HierarchicalItemViewModel child in parent.Children)
                {
                    UpdateNames(child, useLetterAsIndex);
                }
            }
        }
    }
}
