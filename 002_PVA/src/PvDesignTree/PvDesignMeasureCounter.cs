using System;
using System.Collections.Generic;
using System.Xml;
using Lanlevio.SchemaUtils;
using PVA.Project;
using PVA.Project.ViewModels;

namespace PVA.PvDesignTree
{
    /// <summary>
    /// Counts the measurements stored for a part of the design: those of its strings, combiners
    /// and modules, a measurement taken on several of them counted once. Without a measure
    /// manager (a design not yet in a project) every count is 0.
    /// </summary>
    public class PvDesignMeasureCounter : PvDesignTreeForeach
    {
        private readonly IMeasureManager _measureManager;
        private HashSet<DateTime> _measurementDates;

        public PvDesignMeasureCounter(IMeasureManager measureManager)
        {
            _measureManager = measureManager;
        }

        public new int Run(PvDesignType pvDesign)
        {
            return Count(() => base.Run(pvDesign));
        }

        public new int Run(PvInverterType pvInverter)
        {
            return Count(() => base.Run(pvInverter));
        }

        public new int Run(DcSourceType dcSource)
        {
            return Count(() => base.Run(dcSource));
        }

        public new int Run(PvModuleType pvModule)
        {
            return Count(() => base.Run(pvModule));
        }

        protected override void PvStringHook(PvStringType pvString)
        {
            AddMeasurements(pvString.AnyAttr);
        }

        protected override void PvCombinerHook(CombinerType combiner)
        {
            AddMeasurements(combiner.AnyAttr);
        }

        protected override void PvModuleHook(PvModuleType pvModule)
        {
            AddMeasurements(pvModule.AnyAttr);
        }

        private int Count(Action walk)
        {
            if (_measureManager == null)
            {
                return 0;
            }
            _measurementDates = new HashSet<DateTime>();
            walk();
            return _measurementDates.Count;
        }

        private void AddMeasurements(XmlAttribute[] anyAttr)
        {
            string nodeId = PvDesignNodeIdGenerator.GetStringNodeId(anyAttr);
            if (nodeId != null)
            {
                _measurementDates.UnionWith(_measureManager.GetMeasurementDates(nodeId));
            }
        }
    }
}
