/*
 * Parses CSV rows, each keyed by its first cell, into a PvaMeasurement. Both public entry points
 * reset a shared cursor and row list, and then one builder walks the rows in a fixed sequence.
 * That sequence is an optional conversion row, an optional record block, five required value rows,
 * an optional model block, and an optional header followed by data points up to the end. Each
 * reader moves the cursor past the rows it consumes, so every later reader depends on that
 * position. An unexpected key or an unparsable number throws.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using KivaCore.Utils;
using ManagedLocale;
using Lanlevio.SchemaUtils;

namespace PVA.Converters
{
    internal class CsvToPvaMeasurementConverter
    {
        /// <summary>
        /// Index of the next row to read, shared by every reader.
        /// </summary>
        private int _lineIndex;
        private IList<string[]> _lines;

        /// <summary>
        /// Overwrites the cursor and rows left by any earlier call on this instance.
        /// </summary>
        public PvaMeasurement ReadCsv(string filePath)
        {
            _lineIndex = 0;
            _lines = CsvUtils.ReadCsvToList(filePath);

            return GetPvaMeasurement();
        }

        /// <summary>
        /// Keeps a reference to the caller's list rather than copying it.
        /// </summary>
        public PvaMeasurement GetPvaMeasurement(List<string[]> lines)
        {
            _lineIndex = 0;
            _lines = lines;

            return GetPvaMeasurement();
        }

        private PvaMeasurement GetPvaMeasurement()
        {
            var pvaMeasurement = new PvaMeasurement();

            // Optional rows are recognized by comparing the first cell with a localized resource
            // string, so the file must use the current locale's labels. Skip(1) drops the label
            // and keeps the remaining cells as strings.
            if (_lines[_lineIndex][0] == Locale.LoadString("PVA:Resources:IDS_Conversion"))
            {
                pvaMeasurement.Conversion = _lines[_lineIndex++].Skip(1).ToList();
            }

            if (StartsCurrentMeasurementRecordBlock())
            {
                pvaMeasurement.CurrentMeasurementRecord = GetCurrentMeasurementRecord();
            }

            // The required rows must appear in exactly this order, and each takes its value from
            // the second cell. For example, the row "VO","41.2" sets Voc to 41.2 and marks it
            // specified.
            CurrentLineMustHaveFirstElementAs("VO");
            pvaMeasurement.Voc = ReadDouble(_lines[_lineIndex++][1]);
            pvaMeasurement.VocSpecified = true;

            CurrentLineMustHaveFirstElementAs("IS");
            pvaMeasurement.Isc = ReadDouble(_lines[_lineIndex++][1]);
            pvaMeasurement.IscSpecified = true;

            CurrentLineMustHaveFirstElementAs("TA");
            pvaMeasurement.Tlocal = ReadDouble(_lines[_lineIndex++][1]);
            pvaMeasurement.TlocalSpecified = true;

            CurrentLineMustHaveFirstElementAs("TP");
            pvaMeasurement.Tremote = ReadDouble(_lines[_lineIndex++][1]);
            pvaMeasurement.TremoteSpecified = true;

            CurrentLineMustHaveFirstElementAs("EW");
            pvaMeasurement.EW = ReadDouble(_lines[_lineIndex++][1]);
            pvaMeasurement.EWSpecified = true;

            if (StartsModelBlock())
            {
                pvaMeasurement.Model = GetModel();
            }

            if (StartsMeasurementPointsBlock())
            {
                pvaMeasurement.Points = GetMeasurementPoints();
            }

            return pvaMeasurement;
        }

        /// <summary>
        /// Checks only the first cell of the current row and does not advance the cursor, because
        /// the caller reads the value and advances afterwards.
        /// </summary>
        private void CurrentLineMustHaveFirstElementAs(string mustBeValue)
        {
            var line = _lines[_lineIndex][0];
            if (line != mustBeValue)
            {
                throw new Exception(string.Format("{0} value expected, but {1} is found.", mustBeValue, line));
            }
        }

        /// <summary>
        /// Uses the invariant culture, so the dot is always the decimal separator. NumberStyles.Any
        /// also allows thousands separators, so "1,234.5" gives 1234.5.
        /// </summary>
        private static double ReadDouble(string value)
        {
            double retVal;
            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out retVal))
            {
                throw new Exception(string.Format("double value is expected instead of {0}", value));
            }
            return retVal;
        }

        private bool StartsCurrentMeasurementRecordBlock()
        {
            return _lines[_lineIndex][0] == Locale.LoadString("PVA:Resources:IDS_RawTrace") || _lines[_lineIndex][0] == "MR";
        }

        /// <summary>
        /// The raw trace row and the MR sub-block are each optional. Once MR is seen, the MA, DT,
        /// VR and CR rows must follow in that order.
        /// </summary>
        private MeasurementMhDongleRecord GetCurrentMeasurementRecord()
        {
            var currentMeasurementRecord = new MeasurementMhDongleRecord();

            if (_lines[_lineIndex][0] == Locale.LoadString("PVA:Resources:IDS_RawTrace"))
            {
                currentMeasurementRecord.RawTrace = _lines[_lineIndex++].Skip(1).ToList();
            }

            if (_lines[_lineIndex][0] == "MR")
            {
                currentMeasurementRecord.Version = int.Parse(_lines[_lineIndex++][1]);

                CurrentLineMustHaveFirstElementAs("MA");
                currentMeasurementRecord.MacAddress = _lines[_lineIndex++][1];

                CurrentLineMustHaveFirstElementAs("DT");
                // Unlike the doubles, the date is parsed with the current culture, and a malformed
                // value throws.
                currentMeasurementRecord.DateTime = DateTime.Parse(_lines[_lineIndex++][1]);

                CurrentLineMustHaveFirstElementAs("VR");
                // Only the integer 1 maps to true; any other integer gives false.
                currentMeasurementRecord.IsHiVoltageRange = int.Parse(_lines[_lineIndex++][1]) == 1;

                CurrentLineMustHaveFirstElementAs("CR");
                currentMeasurementRecord.IsHiCurrentRange = int.Parse(_lines[_lineIndex++][1]) == 1;
            }
            return currentMeasurementRecord;
        }

        private bool StartsModelBlock()
        {
            return _lines[_lineIndex][0] == Locale.LoadString("PVA:Resources:IDS_SandiaIvPairs") || _lines[_lineIndex][0] == Locale.LoadString("PVA:Resources:IDS_FiveParameterModelIvPairs");
        }

        /// <summary>
        /// Consumes the model header row. Any label other than the Sandia one is taken as the
        /// five-parameter model, and StartsModelBlock has already limited the label to those two.
        /// </summary>
        private PerformanceModelModelType GetModelType()
        {
            return _lines[_lineIndex++][0] == Locale.LoadString("PVA:Resources:IDS_SandiaIvPairs") ? PerformanceModelModelType.SandiaIvPairs : PerformanceModelModelType.FiveParameterModelIvPairs;
        }

        /// <summary>
        /// Each of the five rows holds a current in the second cell and a voltage in the third. The
        /// cursor advances only after the voltage read, so both values come from the same row. For
        /// example, "MP","8.1","33.0" gives Imp 8.1 and Vmp 33.0.
        /// </summary>
        private PerformanceModel GetModel()
        {
            var model = new PerformanceModel
            {
                ModelType = GetModelType()
            };

            CurrentLineMustHaveFirstElementAs("SC");
            model.Isc = ReadDouble(_lines[_lineIndex][1]);
            model.IscSpecified = true;
            model.Vsc = ReadDouble(_lines[_lineIndex++][2]);
            model.VscSpecified = true;

            CurrentLineMustHaveFirstElementAs("X");
            model.Ix = ReadDouble(_lines[_lineIndex][1]);
            model.IxSpecified = true;
            model.Vx = ReadDouble(_lines[_lineIndex++][2]);
            model.VxSpecified = true;

            CurrentLineMustHaveFirstElementAs("MP");
            model.Imp = ReadDouble(_lines[_lineIndex][1]);
            model.ImpSpecified = true;
            model.Vmp = ReadDouble(_lines[_lineIndex++][2]);
            model.VmpSpecified = true;

            CurrentLineMustHaveFirstElementAs("XX");
            model.Ixx = ReadDouble(_lines[_lineIndex][1]);
            model.IxxSpecified = true;
            model.Vxx = ReadDouble(_lines[_lineIndex++][2]);
            model.VxxSpecified = true;

            CurrentLineMustHaveFirstElementAs("OC");
            model.Ioc = ReadDouble(_lines[_lineIndex][1]);
            model.IocSpecified = true;
            model.Voc = ReadDouble(_lines[_lineIndex++][2]);
            model.VocSpecified = true;

            return model;
        }

        private bool StartsMeasurementPointsBlock()
        {
            // The && order means the second and third cells are read only after the earlier labels
            // match.
            return _lines[_lineIndex][0] == Locale.LoadString("PVA:Resources:IDS_Volts") && _lines[_lineIndex][1] == Locale.LoadString("PVA:Resources:IDS_Amps") && _lines[_lineIndex][2] == Locale.LoadString("PVA:Resources:IDS_Watts");
        }

        /// <summary>
        /// Skips the header row, then reads every remaining row as volts, amps and watts until the
        /// list ends. Any non-numeric row after the header throws, so nothing else may follow the
        /// points.
        /// </summary>
        private List<MeasurementPoint> GetMeasurementPoints()
        {
            List<MeasurementPoint> measurementPoints = new List<MeasurementPoint>();
            _lineIndex++;
            while (_lineIndex < _lines.Count)
            {
                MeasurementPoint p = new MeasurementPoint
                {
                    V = ReadDouble(_lines[_lineIndex][0]),
                    I = ReadDouble(_lines[_lineIndex][1]),
                    P = ReadDouble(_lines[_lineIndex][2])
                };
                measurementPoints.Add(p);
                _lineIndex++;
            }
            return measurementPoints;
        }
    }
}
