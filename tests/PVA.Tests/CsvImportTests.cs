/*
 * Checks that the CSV converter builds a PvaMeasurement in two ways: from a file through ReadCsv,
 * or from rows already split into fields through GetPvaMeasurement. The tests build the input from
 * tag rows and localized header labels, so the section headers match whatever the resource strings
 * hold. They then check which blocks of the measurement come out filled, which come out null, and
 * which input is rejected with which message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using KivaCore.Utils;
using ManagedLocale;
using PVA.Converters;
using Xunit;

namespace PVA.Tests
{
    public class CsvImportTests
    {
        /// <summary>
        /// Looks up the localized header text under the PVA:Resources: prefix and wraps it in
        /// double quotes, the way a header cell appears in the file. The row-based tests pass the
        /// bare string instead, since their fields are already split.
        /// </summary>
        private static string Label(string id)
        {
            return "\"" + Locale.LoadString("PVA:Resources:" + id) + "\"";
        }

        [Fact]
        public void ExportedFileGivesEveryBlockOfTheMeasurement()
        {
            // The time has whole seconds only, so it comes back equal after being written as text
            // with the default DateTime form, which leaves out fractions of a second.
            var date = new DateTime(2024, 5, 17, 13, 45, 10);
            var lines = new List<string>
            {
                Label("IDS_Conversion") + ",1.5,\"2,25\",-3",
                Label("IDS_RawTrace") + ",0A,FF,7C",
                "MR,3", "MA,00:1B:C5:0A:11:22", "DT," + date, "VR,1", "CR,0",
                "VO,612.5", "IS,8.75", "TA,31.2", "TP,45.6", "EW,987",
                Label("IDS_SandiaIvPairs"),
                "SC,8.8,0", "X,8.6,250.5", "MP,8.1,498", "XX,5.2,560.25", "OC,0,615",
                Label("IDS_Volts") + "," + Label("IDS_Amps") + "," + Label("IDS_Watts"),
                "0,8.75,0", "300.5,8.5,2554.25", "612.5,0,0", ""
            };
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(path, lines);
                PvaMeasurement m = new CsvToPvaMeasurementConverter().ReadCsv(path);

                // The quoted field "2,25" stays one field with its quotes removed, and the
                // conversion values are kept as text, not parsed.
                Assert.Equal(new[] { "1.5", "2,25", "-3" }, m.Conversion);

                MeasurementMhDongleRecord r = m.CurrentMeasurementRecord;
                Assert.Equal(new[] { "0A", "FF", "7C" }, r.RawTrace);
                Assert.Equal(3, r.Version);
                Assert.Equal("00:1B:C5:0A:11:22", r.MacAddress);
                Assert.Equal(date, r.DateTime);
                // VR,1 reads as the high voltage range and CR,0 as the low current range.
                Assert.True(r.IsHiVoltageRange);
                Assert.False(r.IsHiCurrentRange);

                Assert.Equal(new[] { 612.5, 8.75, 31.2, 45.6, 987 }, new[] { m.Voc, m.Isc, m.Tlocal, m.Tremote, m.EW });
                Assert.True(m.VocSpecified && m.IscSpecified && m.TlocalSpecified && m.TremoteSpecified && m.EWSpecified);

                PerformanceModel model = m.Model;
                // The header row chooses the model type. Each following pair row gives current
                // first and then voltage, so SC,8.8,0 sets Isc to 8.8 and Vsc to 0.
                Assert.Equal(PerformanceModelModelType.SandiaIvPairs, model.ModelType);
                Assert.Equal(new[] { 8.8, 0, 8.6, 250.5, 8.1, 498, 5.2, 560.25, 0, 615 },
                    new[] { model.Isc, model.Vsc, model.Ix, model.Vx, model.Imp, model.Vmp, model.Ixx, model.Vxx, model.Ioc, model.Voc });
                Assert.True(model.IscSpecified && model.VxSpecified && model.ImpSpecified && model.VxxSpecified && model.VocSpecified);

                // Each row under the Volts, Amps, Watts header becomes one point, read as V, I, P.
                // The trailing empty line adds no point, so three rows give nine values.
                Assert.Equal(new[] { 0, 8.75, 0, 300.5, 8.5, 2554.25, 612.5, 0, 0 }, m.Points.SelectMany(p => new[] { p.V, p.I, p.P }));
            }
            finally
            {
                // Runs even when an assertion fails, so the temp file is removed either way.
                File.Delete(path);
            }
        }

        [Fact]
        public void MinimalRowsGiveOnlyTheRequiredValuesAndTheFiveParameterModel()
        {
            var rows = new List<string[]>
            {
                new[] { "VO", "40" }, new[] { "IS", "9" }, new[] { "TA", "20" }, new[] { "TP", "25" }, new[] { "EW", "1000" },
                new[] { Locale.LoadString("PVA:Resources:IDS_FiveParameterModelIvPairs") },
                new[] { "SC", "9.1", "0" }, new[] { "X", "9", "20" }, new[] { "MP", "8.5", "32" }, new[] { "XX", "6", "36" }, new[] { "OC", "0", "40.5" },
                new[] { "end" }
            };

            // Rows without the conversion, raw trace, record and point blocks still parse, and
            // those blocks stay null; the input ends with an end row after the model pairs.
            PvaMeasurement m = new CsvToPvaMeasurementConverter().GetPvaMeasurement(rows);

            Assert.Null(m.Conversion);
            Assert.Null(m.CurrentMeasurementRecord);
            Assert.Null(m.Points);
            Assert.Equal(1000, m.EW);
            Assert.Equal(PerformanceModelModelType.FiveParameterModelIvPairs, m.Model.ModelType);
            Assert.Equal(40.5, m.Model.Voc);
        }

        [Fact]
        public void MissingRequiredRowThrowsNamingTheExpectedTag()
        {
            var rows = new List<string[]> { new[] { "VO", "40" }, new[] { "TA", "20" }, new[] { "TP", "25" }, new[] { "EW", "1000" }, new[] { "end" } };

            // The required tags are read in the fixed order VO, IS, TA, TP, EW, so with IS left
            // out, TA stands where IS belongs. Assert.Throws needs exactly the type Exception, so
            // a subclass would fail the test.
            var e = Assert.Throws<Exception>(() => new CsvToPvaMeasurementConverter().GetPvaMeasurement(rows));
            Assert.Equal("IS value expected, but TA is found.", e.Message);
        }
    }
}
