using System;
using System.Collections.Generic;

namespace PVA.Project.ViewModels
{
    /// <summary>
    /// The measurements a project stores per design node, as the design tree counts them.
    /// </summary>
    public interface IMeasureManager
    {
        /// <summary>
        /// The dates (one per measurement) of the measurements stored under a node id; none when
        /// the node has none. A measurement taken on several nodes has the same date on each.
        /// </summary>
        IEnumerable<DateTime> GetMeasurementDates(string nodeId);
    }
}
