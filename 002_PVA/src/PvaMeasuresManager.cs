using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using KivaCore.TraceData;
using Lanlevio.SchemaUtils;
using PVA.Project;
using PVA.Project.ViewModels;
using PVA.PvDesign;
using PVA.PvDesignTree;

namespace PVA
{
    /// <summary>
    /// The measurements of an open project, per design node id, and the active measurement. Each
    /// add or delete is written to the project file at once.
    /// </summary>
    public class PvaMeasuresManager : IMeasureManager, INotifyPropertyChanged
    {
        /// <summary>
        /// The node ids of a design's strings, combiners and modules.
        /// </summary>
        private class DesignNodeIds : PvDesignTreeForeach
        {
            public readonly HashSet<string> NodeIds = new HashSet<string>();

            public DesignNodeIds(PvDesignType design)
            {
                Run(design);
            }

            protected override void PvStringHook(PvStringType pvString)
            {
                NodeIds.Add(PvDesignNodeIdGenerator.GetStringNodeId(pvString.AnyAttr));
            }

            protected override void PvCombinerHook(CombinerType combiner)
            {
                NodeIds.Add(PvDesignNodeIdGenerator.GetStringNodeId(combiner.AnyAttr));
            }

            protected override void PvModuleHook(PvModuleType pvModule)
            {
                NodeIds.Add(PvDesignNodeIdGenerator.GetStringNodeId(pvModule.AnyAttr));
            }
        }

        private readonly PvaPcProjectZip _project;
        private ActiveMeasurement _activeMeasurement;

        internal PvaMeasuresManager(PvaPcProjectZip project)
        {
            _project = project;
            MeasurementMap = new Dictionary<string, PvaGroupedMeasurements>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The stored measurements by node id. The same dictionary for the project's life, so
        /// that a view holding it sees later changes.
        /// </summary>
        public Dictionary<string, PvaGroupedMeasurements> MeasurementMap { get; private set; }

        /// <summary>
        /// Null when there is none (no sweep yet, or a sweep failed).
        /// </summary>
        public ActiveMeasurement ActiveMeasurement
        {
            get { return _activeMeasurement; }
            set
            {
                _activeMeasurement = value;
                UpdateActiveMeasurement();
            }
        }

        /// <summary>
        /// The paths of the nodes the active measurement is assigned to; null while it has none
        /// (a sweep not assigned yet).
        /// </summary>
        public string ActiveMeasurementStatus
        {
            get
            {
                if (!IsActiveMeasurementAssigned())
                    return null;
                return string.Join(", ", ActiveMeasurement.Nodes.Select(x => x.Path));
            }
        }

        /// <summary>
        /// Tells the views that the active measurement changed (its nodes, or the settings it is
        /// shown with).
        /// </summary>
        public void UpdateActiveMeasurement()
        {
            OnPropertyChanged("ActiveMeasurement");
            OnPropertyChanged("ActiveMeasurementStatus");
        }

        public bool IsActiveMeasurementAssigned()
        {
            return ActiveMeasurement != null && ActiveMeasurement.IsAssigned();
        }

        public bool IsActiveMeasurementSaved()
        {
            return ActiveMeasurement != null && ActiveMeasurement.IsSavedToProjectFile();
        }

        /// <summary>
        /// Stores the trace under the node (in place of one of the same date there) and writes it
        /// to the project file.
        /// </summary>
        public void AddMeasurement(TraceData traceData, string nodeId, string path)
        {
            var measurement = new PvaNodeMeasurement { NodeId = nodeId, Path = path, TraceData = traceData };
            _project.WriteMeasurements(new[] { measurement }, new PvaNodeMeasurement[0]);
            Load(measurement);
        }

        /// <summary>
        /// Deletes the node's measurement of that date from the project file; nothing when there
        /// is none.
        /// </summary>
        public void DeleteMeasurement(DateTime measDate, string nodeId)
        {
            Delete(Find(nodeId, measDate).ToList());
        }

        /// <summary>
        /// Deletes from the project file the measurements of the nodes the design doesn't have.
        /// </summary>
        internal void DeleteMeasurementsNotIn(PvDesignType design)
        {
            HashSet<string> nodeIds = new DesignNodeIds(design).NodeIds;
            Delete(MeasurementMap.Where(x => !nodeIds.Contains(x.Key)).SelectMany(x => x.Value.Measurements).ToList());
        }

        public bool FindMeasurement(string nodeId, DateTime dateTime)
        {
            return Find(nodeId, dateTime).Any();
        }

        public IEnumerable<DateTime> GetMeasurementDates(string nodeId)
        {
            PvaGroupedMeasurements group;
            if (!MeasurementMap.TryGetValue(nodeId, out group))
                return new DateTime[0];
            return group.Measurements.Select(x => x.MeasDate).ToList();
        }

        /// <summary>
        /// Deletes the newest measurement, at every node it is stored under.
        /// </summary>
        internal void ClearLast()
        {
            List<PvaNodeMeasurement> all = All().ToList();
            if (all.Count == 0)
                return;
            DateTime last = all.Max(x => x.MeasDate);
            Delete(all.Where(x => x.MeasDate == last).ToList());
            ForgetDeletedActiveMeasurement();
        }

        internal void ClearAll()
        {
            Delete(All().ToList());
            ForgetDeletedActiveMeasurement();
        }

        /// <summary>
        /// Adds a measurement read from (or just written to) the project file.
        /// </summary>
        internal void Load(PvaNodeMeasurement measurement)
        {
            PvaGroupedMeasurements group;
            if (!MeasurementMap.TryGetValue(measurement.NodeId, out group))
            {
                group = new PvaGroupedMeasurements();
                MeasurementMap.Add(measurement.NodeId, group);
            }
            group.Add(measurement);
        }

        private IEnumerable<PvaNodeMeasurement> All()
        {
            return MeasurementMap.Values.SelectMany(x => x.Measurements);
        }

        private IEnumerable<PvaNodeMeasurement> Find(string nodeId, DateTime measDate)
        {
            PvaGroupedMeasurements group;
            if (!MeasurementMap.TryGetValue(nodeId, out group) || group.Find(measDate) == null)
                return new PvaNodeMeasurement[0];
            return new[] { group.Find(measDate) };
        }

        /// <summary>
        /// A saved active measurement no longer stored anywhere becomes neither saved nor
        /// assigned, as CheckActiveMeasurement of the design tree leaves it.
        /// </summary>
        private void ForgetDeletedActiveMeasurement()
        {
            if (!IsActiveMeasurementSaved() || All().Any(x => x.MeasDate == ActiveMeasurement.DateTime))
                return;
            ActiveMeasurement.ResetSaveToProject();
            ActiveMeasurement.Nodes.Clear();
            UpdateActiveMeasurement();
        }

        /// <summary>
        /// Deletes the measurements from the project file, then from the map.
        /// </summary>
        private void Delete(ICollection<PvaNodeMeasurement> measurements)
        {
            if (measurements.Count == 0)
                return;
            _project.WriteMeasurements(new PvaNodeMeasurement[0], measurements);
            foreach (PvaNodeMeasurement measurement in measurements)
            {
                PvaGroupedMeasurements group = MeasurementMap[measurement.NodeId];
                group.Measurements.Remove(measurement);
                if (group.Measurements.Count == 0)
                    MeasurementMap.Remove(measurement.NodeId);
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
