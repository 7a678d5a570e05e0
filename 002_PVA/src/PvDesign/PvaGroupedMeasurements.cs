using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using KivaCore.TraceData;

namespace PVA.PvDesign
{
    /// <summary>
    /// One measurement as the project file stores it under one design node: the trace, and the
    /// node's id and path when it was stored. A measurement taken on several nodes is stored once
    /// under each, with the same date.
    /// </summary>
    [XmlRoot("Measurement")]
    public class PvaNodeMeasurement
    {
        public string NodeId { get; set; }

        public string Path { get; set; }

        public TraceData TraceData { get; set; }

        /// <summary>
        /// The measurement's date, which identifies it at its node.
        /// </summary>
        [XmlIgnore]
        public DateTime MeasDate
        {
            get { return TraceData.DateTime; }
        }
    }

    /// <summary>
    /// The measurements stored under one design node, oldest first.
    /// </summary>
    public class PvaGroupedMeasurements
    {
        public PvaGroupedMeasurements()
        {
            Measurements = new List<PvaNodeMeasurement>();
        }

        public List<PvaNodeMeasurement> Measurements { get; private set; }

        /// <summary>
        /// The measurement of that date, or null.
        /// </summary>
        public PvaNodeMeasurement Find(DateTime measDate)
        {
            return Measurements.FirstOrDefault(x => x.MeasDate == measDate);
        }

        /// <summary>
        /// Adds the measurement in date order, in place of one of the same date.
        /// </summary>
        public void Add(PvaNodeMeasurement measurement)
        {
            Measurements.Remove(Find(measurement.MeasDate));
            int index = Measurements.FindIndex(x => x.MeasDate > measurement.MeasDate);
            Measurements.Insert(index < 0 ? Measurements.Count : index, measurement);
        }
    }
}
