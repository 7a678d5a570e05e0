using System;
using System.Collections.Generic;
using KivaCore.TraceData;
using PVA.PvDesignTree.ViewModels;

namespace PVA
{
    /// <summary>
    /// The measurement the program works on: the last sweep or a loaded one, with the design nodes
    /// it is assigned to. Assigned means it has nodes; saved means it is stored under them in the
    /// project file.
    /// </summary>
    public class ActiveMeasurement
    {
        private bool _savedToProjectFile;

        public ActiveMeasurement(DateTime dateTime, TraceData traceData, List<INodePath> nodes, string note, bool savedToProjectFile)
        {
            DateTime = dateTime;
            TraceData = traceData;
            Nodes = nodes;
            Note = note;
            _savedToProjectFile = savedToProjectFile;
        }

        /// <summary>
        /// The date the measurement is stored under; it stays when the trace is rebuilt.
        /// </summary>
        public DateTime DateTime { get; private set; }

        public TraceData TraceData { get; set; }

        public List<INodePath> Nodes { get; private set; }

        public string Note { get; set; }

        public bool IsAssigned()
        {
            return Nodes.Count > 0;
        }

        public bool IsSavedToProjectFile()
        {
            return _savedToProjectFile;
        }

        /// <summary>
        /// The measurement is no longer stored in the project file (its entries were deleted).
        /// </summary>
        public void ResetSaveToProject()
        {
            _savedToProjectFile = false;
        }
    }
}
