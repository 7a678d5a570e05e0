using System;
using System.Collections.Generic;
using System.Linq;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels;

namespace PVA.PvDesign
{
    /// <summary>
    /// One stored measurement for the load list, with every tree node it is stored under.
    /// </summary>
    public class PvMeasurementArrangeItem
    {
        public PvMeasurementArrangeItem(PvaNodeMeasurement measurement)
        {
            Measurement = measurement;
            Nodes = new List<INodePath>();
        }

        public PvaNodeMeasurement Measurement { get; private set; }

        /// <summary>
        /// The live tree nodes, in tree order.
        /// </summary>
        public List<INodePath> Nodes { get; private set; }

        /// <summary>
        /// The nodes' paths, as the list shows them.
        /// </summary>
        public string NodePaths
        {
            get { return string.Join(", ", Nodes.Select(x => x.Path)); }
        }
    }

    /// <summary>
    /// Arranges the project's measurements (per node id) by the design tree.
    /// </summary>
    public class PvDesingMeasurementArranger
    {
        private readonly Dictionary<string, PvaGroupedMeasurements> _measurementMap;

        /// <summary>
        /// The map is read at each call, so measurements added or deleted later are seen.
        /// </summary>
        public PvDesingMeasurementArranger(Dictionary<string, PvaGroupedMeasurements> measurementMap)
        {
            _measurementMap = measurementMap;
        }

        /// <summary>
        /// The measurements stored at the node or below it, newest first, one item per
        /// measurement with all the nodes of the tree it is stored under (also those outside the
        /// node).
        /// </summary>
        public IEnumerable<PvMeasurementArrangeItem> GetAllNodeMeasurements(HierarchicalItemViewModel node)
        {
            var dates = new HashSet<DateTime>(SelfAndBelow(node).SelectMany(x => Measurements(x)).Select(x => x.MeasDate));
            HierarchicalItemViewModel root = node;
            while (root.Parent != null)
            {
                root = root.Parent;
            }

            var items = new Dictionary<DateTime, PvMeasurementArrangeItem>();
            foreach (HierarchicalItemViewModel item in SelfAndBelow(root))
            {
                foreach (PvaNodeMeasurement measurement in Measurements(item).Where(x => dates.Contains(x.MeasDate)))
                {
                    PvMeasurementArrangeItem arrangeItem;
                    if (!items.TryGetValue(measurement.MeasDate, out arrangeItem))
                    {
                        arrangeItem = new PvMeasurementArrangeItem(measurement);
                        items.Add(measurement.MeasDate, arrangeItem);
                    }
                    arrangeItem.Nodes.Add(item);
                }
            }
            return items.Values.OrderByDescending(x => x.Measurement.MeasDate).ToList();
        }

        private IEnumerable<PvaNodeMeasurement> Measurements(HierarchicalItemViewModel item)
        {
            var store = item as IMeasureStore;
            PvaGroupedMeasurements group;
            if (store == null || !_measurementMap.TryGetValue(store.NodeId, out group))
            {
                return new PvaNodeMeasurement[0];
            }
            return group.Measurements;
        }

        private static IEnumerable<HierarchicalItemViewModel> SelfAndBelow(HierarchicalItemViewModel item)
        {
            yield return item;
            if (item.Children == null)
            {
                yield break;
            }
            foreach (HierarchicalItemViewModel child in item.Children.SelectMany(SelfAndBelow))
            {
                yield return child;
            }
        }
    }
}
