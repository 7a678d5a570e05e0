/*
 * Exercises the project file inside a per-test temporary folder. NewProject creates a project with
 * a one-inverter design, and measurements are added under each node's id. The file is then
 * reopened with PvaPcProjectZip.Open to check that settings, node ids and measurements come back.
 * Tree rebuilds the view model tree over a saved design, so the same strings can be addressed
 * before and after reopening. Deleting and clearing are checked on freshly opened copies of the
 * file. The arranger is fed a hand-built map of grouped measurements. The recent projects list in
 * the user settings is captured and restored around each test.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;
using KivaCore.TraceData;
using Lanlevio.SchemaUtils;
using PVA.History;
using PVA.Project.ViewModels;
using PVA.PvDesign;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using Xunit;
using Settings = PVA.Properties.Settings;

namespace PVA.Tests
{
    /// <summary>
    /// The project file (PvaPcProjectZip) with its measurements per design node, the load list's
    /// arranger and the recent projects. The design tree is built as the main window builds it,
    /// over the project's design; the tree's owner is a small stand-in for the wizard view model,
    /// which needs the program's controller.
    /// </summary>
    [Collection("User settings")]
    public class ProjectFileTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, so projects from different tests never share files.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "PvaProjectTests" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Held so that Dispose can put the recent projects list back and save it after the tests
        /// have created and opened projects.
        /// </summary>
        private readonly StringCollection _recentProjects = Settings.Default.RecentProjects;

        private class Tree : IPvDesignTreeViewModel
        {
            public Tree(PvDesignType design)
            {
                // The design view model is built over the given design type. A second Tree over a
                // reopened design therefore yields the same node ids, as the first test checks.
                PvDesignViewModel = new PvDesignViewModel(design, null);
                Root = new PvSystemTreeViewModel(this);
            }

            public PvSystemTreeViewModel Root { get; private set; }
            public PvDesignViewModel PvDesignViewModel { get; private set; }
            public bool ShowModules { get { return false; } }
            public bool IsShowDcInputEnabled { get { return false; } }
            /// <summary>
            /// Only the inverter lookup works here; changing the inverter throws and is never
            /// offered, because CanExecuteChangeInverter returns false.
            /// </summary>
            public PvInverterDefinitionViewModel GetInverterDefinition(string id) { return PvDesignViewModel.GetInverterDefinition(id); }
            public void ChangeInverterDefinition() { throw new NotSupportedException(); }
            public bool CanExecuteChangeInverter(object obj) { return false; }

            /// <summary>
            /// The strings of the first inverter.
            /// </summary>
            public HierarchicalItemViewModel[] Strings { get { return Root.Children[0].Children.ToArray(); } }
        }

        public ProjectFileTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Settings.Default.RecentProjects = _recentProjects;
            Settings.Default.Save();
            // The recursive delete also removes every project file a test wrote.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// A new project whose design has one inverter with three strings of two modules.
        /// </summary>
        private PvaPcProjectZip NewProject(string name)
        {
            var design = new PvDesignViewModel(new PvDesignType(), null);
            // One tracker with one DC input, so all three strings land on the same input.
            var definition = new PvInverterDefinitionViewModel("Volta", "V5", "V5") { ParametricData = { NumberMppTrackers = 1, NumberInputsDc = 1 } };
            PvInverterDcInputViewModel dcInput = design.AddInverter(definition).PowerPointTrackers[0].DcInputs[0];
            for (int i = 0; i < 3; i++)
            {
                var pvString = new PvStringViewModel(new PvStringType(), dcInput);
                // Each string holds two modules that refer to definition id "M1".
                pvString.PvModules.Add(new PvModuleViewModel("M1", pvString));
                pvString.PvModules.Add(new PvModuleViewModel("M1", pvString));
                dcInput.AddSource(pvString);
            }
            // The file at FileName is what the later Open calls read back. The custom time zone at
            // UTC−8 gives an offset that can be compared after reopening.
            return PvaPcProjectZip.Create(new PvaPcProjectSetting
                                              {
                                                  FileName = Path.Combine(_dir, name + ".pvp"), Notes = "Roof south", Latitude = 47.5, Longitude = -122.25, Tilt = 30,
                                                  TimeZone = TimeZoneInfo.CreateCustomTimeZone("Site", TimeSpan.FromHours(-8), "Site", "Site"),
                                                  PvDesignTree = design.ToPvDesignType(), MeasureModel = PerformanceModel.Model.Sandia,
                                                  Sensors = { IrradianceSource = PerformanceModel.InputMethod.Manual, Irradiance = 850 },
                                                  KivaModuleDefinition = new ModuleDefinition { Manufacturer = "Helios Solar", Model = "HS-60" }
                                              });
        }

        private static TraceData Trace(DateTime date, string note)
        {
            // MeasuredIsc is fixed at 8.5 so that a stored record can be recognised after
            // reopening.
            return new TraceData { DateTime = date, MeasuredIsc = 8.5, PvMeasurementNote = note };
        }

        private static string Id(HierarchicalItemViewModel node)
        {
            // Tree nodes implement IMeasureStore, and their NodeId is the key for every
            // measurement lookup here.
            return ((IMeasureStore)node).NodeId;
        }

        [Fact]
        public void MeasurementsSavedToNodesAreFoundThereWhenTheProjectIsReopened()
        {
            PvaPcProjectZip project = NewProject("Site A");
            var tree = new Tree(project.PvaPcProjectSetting.PvDesignTree);
            HierarchicalItemViewModel[] strings = tree.Strings;
            // morning carries 345 ms, and the dates read back must match to the millisecond.
            DateTime morning = new DateTime(2024, 5, 1, 9, 30, 12, 345), noon = morning.AddHours(3);
            // Assign & Save on strings 1 and 2 with a note, then on string 2 alone
            foreach (var node in strings.Take(2))
                project.MeasureManager.AddMeasurement(Trace(morning, "east row"), Id(node), node.Path);
            project.MeasureManager.AddMeasurement(Trace(noon, "shaded"), Id(strings[1]), strings[1].Path);
            // Created A, created B, then opened A. The history must list A once and first, then B.
            PvaPcProjectZip.Create(new PvaPcProjectSetting { FileName = Path.Combine(_dir, "Site B.pvp") });

            PvaPcProjectZip reopened = PvaPcProjectZip.Open(project.PvaPcProjectSetting.FileName);
            PvaPcProjectSetting setting = reopened.PvaPcProjectSetting;
            Assert.Equal(new object[] { "Roof south", 47.5, -122.25, 30.0, TimeSpan.FromHours(-8), PerformanceModel.Model.Sandia, PerformanceModel.InputMethod.Manual, 850.0, "HS-60" },
                new object[] { setting.Notes, setting.Latitude, setting.Longitude, setting.Tilt, setting.TimeZone.BaseUtcOffset, setting.MeasureModel, setting.Sensors.IrradianceSource, setting.Sensors.Irradiance, setting.KivaModuleDefinition.Model });
            var reopenedStrings = new Tree(setting.PvDesignTree).Strings;
            // The node ids survive the save, so measurements stored under them are found on the
            // rebuilt tree.
            Assert.Equal(strings.Select(Id), reopenedStrings.Select(Id));
            PvaMeasuresManager measures = reopened.MeasureManager;
            Assert.Equal(new[] { morning }, measures.GetMeasurementDates(Id(reopenedStrings[0])));
            Assert.Equal(new[] { morning, noon }, measures.GetMeasurementDates(Id(reopenedStrings[1])));
            Assert.Empty(measures.GetMeasurementDates(Id(reopenedStrings[2])));
            Assert.True(measures.FindMeasurement(Id(reopenedStrings[1]), noon) && !measures.FindMeasurement(Id(reopenedStrings[0]), noon));
            // Index 1 is the noon measurement, the second one added to string 2.
            PvaNodeMeasurement stored = measures.MeasurementMap[Id(reopenedStrings[1])].Measurements[1];
            Assert.Equal(new object[] { "shaded", "1-1-1-1-2", 8.5 }, new object[] { stored.TraceData.PvMeasurementNote, stored.Path, stored.TraceData.MeasuredIsc });

            // The history lists each project once, the last opened first
            Assert.Equal(new[] { "Site A", "Site B" }, ProjectHistory.Items.Where(x => x.FilePath.StartsWith(_dir)).Select(x => x.Name));
        }

        [Fact]
        public void DeleteAndClearRemoveMeasurementsFromTheFileAndForgetADeletedActiveOne()
        {
            PvaPcProjectZip project = NewProject("Site C");
            HierarchicalItemViewModel[] strings = new Tree(project.PvaPcProjectSetting.PvDesignTree).Strings;
            DateTime first = new DateTime(2024, 6, 1, 10, 0, 0), second = first.AddMinutes(5), third = first.AddMinutes(9);
            PvaMeasuresManager measures = project.MeasureManager;
            // first goes to every string, second only to string 1, and third to strings 2 and 3,
            // so each string ends up with two dates.
            foreach (var node in strings)
                measures.AddMeasurement(Trace(first, null), Id(node), node.Path);
            measures.AddMeasurement(Trace(second, null), Id(strings[0]), strings[0].Path);
            measures.AddMeasurement(Trace(third, null), Id(strings[1]), strings[1].Path);
            measures.AddMeasurement(Trace(third, null), Id(strings[2]), strings[2].Path);

            // The load window deletes a measurement at each of its nodes
            measures.DeleteMeasurement(second, Id(strings[0]));
            // Deleting the same date again at that node leaves the file as it was, as the
            // following check shows.
            measures.DeleteMeasurement(second, Id(strings[0]));
            // Opening the file again checks what was written to disk, not the manager in memory.
            Assert.Equal(new[] { first }, PvaPcProjectZip.Open(project.PvaPcProjectSetting.FileName).MeasureManager.GetMeasurementDates(Id(strings[0])));

            // Clear last: the newest measurement goes from all its nodes; the active one was it
            measures.ActiveMeasurement = new ActiveMeasurement(third, Trace(third, null), new List<INodePath> { strings[1], strings[2] }, "", true);
            var changes = new List<string>();
            // The handler is attached only after the active measurement is set, so changes holds
            // just what ClearLast raises.
            measures.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            // ClearLast removes third from strings 2 and 3, leaving each with first. The active
            // measurement was that one, so it is forgotten.
            project.ClearLast();
            Assert.Equal(new[] { first }, PvaPcProjectZip.Open(project.PvaPcProjectSetting.FileName).MeasureManager.GetMeasurementDates(Id(strings[2])));
            Assert.False(measures.IsActiveMeasurementSaved() || measures.IsActiveMeasurementAssigned());
            Assert.Null(measures.ActiveMeasurementStatus);
            Assert.Contains("ActiveMeasurement", changes);

            project.ClearAll();
            // After ClearAll, the reopened file has no node entries at all.
            Assert.Empty(PvaPcProjectZip.Open(project.PvaPcProjectSetting.FileName).MeasureManager.MeasurementMap);
            // A further ClearLast with nothing stored is expected to pass without an exception.
            project.ClearLast();
        }

        [Fact]
        public void ArrangerListsAMeasurementUnderItsNodesAndTheirParentsWithAllItsNodes()
        {
            var tree = new Tree(NewProject("Site D").PvaPcProjectSetting.PvDesignTree);
            HierarchicalItemViewModel[] strings = tree.Strings;
            DateTime early = new DateTime(2024, 7, 1, 8, 0, 0), late = early.AddHours(1);
            var map = new Dictionary<string, PvaGroupedMeasurements>();
            // late is stored at strings 1 and 2, and early only at string 2.
            foreach (var stored in new[] { Tuple.Create(strings[0], late), Tuple.Create(strings[1], early), Tuple.Create(strings[1], late) })
            {
                // A node's group is created when its first measurement arrives.
                if (!map.ContainsKey(Id(stored.Item1)))
                    map[Id(stored.Item1)] = new PvaGroupedMeasurements();
                map[Id(stored.Item1)].Add(new PvaNodeMeasurement { NodeId = Id(stored.Item1), TraceData = Trace(stored.Item2, null) });
            }
            var arranger = new PvDesingMeasurementArranger(map);

            // The late record shared by strings 1 and 2 comes out as one item listing both nodes,
            // with their paths joined by a comma.
            PvMeasurementArrangeItem atString1 = arranger.GetAllNodeMeasurements(strings[0]).Single();
            Assert.Equal(late, atString1.Measurement.MeasDate);
            Assert.Equal(new INodePath[] { strings[0], strings[1] }, atString1.Nodes);
            Assert.Equal("1-1-1-1-1, 1-1-1-1-2", atString1.NodePaths);
            // A parent lists each date once, the newest first.
            Assert.Equal(new[] { late, early }, arranger.GetAllNodeMeasurements(tree.Root.Children[0]).Select(x => x.Measurement.MeasDate));
            Assert.Equal(new[] { late, early }, arranger.GetAllNodeMeasurements(tree.Root).Select(x => x.Measurement.MeasDate));
            // String 3 has no measurement of its own, so it lists none of its siblings'
            // measurements.
            Assert.Empty(arranger.GetAllNodeMeasurements(strings[2]));
        }
    }
}
