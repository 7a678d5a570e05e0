/*
 * Drives the design tree wizard view model over designs built by CreatePvDesignType and checks
 * that tree items, paths, display names and measurement counts follow the PvDesignViewModel
 * underneath. A command that would open a window is replaced by the steps its OK runs. Delete
 * selects an item, checks that DeleteCommand accepts it, invokes the wizard's private delete step
 * by reflection and then refreshes names, the same refresh the other tests call after changing the
 * design. An in-memory IMeasureManager supplies dates per node id. The "User settings" collection
 * keeps these tests from running in parallel with others in that collection, since one of them
 * writes and restores the saved recent-project list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using KivaCore;
using KivaCore.TraceData;
using Lanlevio.SchemaUtils;
using PVA.Project.ViewModels;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using Xunit;
using Settings = PVA.Properties.Settings;

namespace PVA.Tests
{
    /// <summary>
    /// The design tree through the wizard view model (PvDesignTreeWizardViewModel). Where a command
    /// opens a window (AutoFillTreeWindow, LoadInverterView, MessageBox), the steps its OK runs are
    /// called as the window's view model calls them; a method that names a window can't run here.
    /// </summary>
    [Collection("User settings")]
    public class PvDesignTreeTests
    {
        /// <summary>
        /// In-memory IMeasureManager keyed by node id. The tests fill Dates after the wizard is
        /// built, reading the ids from tree items, so the counts show up at the next
        /// UpdatePvDesignTreeNames.
        /// </summary>
        private class Measurements : IMeasureManager
        {
            public readonly Dictionary<string, List<DateTime>> Dates = new Dictionary<string, List<DateTime>>();

            public IEnumerable<DateTime> GetMeasurementDates(string nodeId)
            {
                List<DateTime> dates;
                // An id with no entry gets a new empty list, so a node without measurements counts
                // zero dates instead of failing.
                return Dates.TryGetValue(nodeId, out dates) ? dates : new List<DateTime>();
            }
        }

        /// <summary>
        /// One module definition shared by the tests; the strings they build reference it through
        /// its Id.
        /// </summary>
        private static readonly PvModuleDefinitionViewModel Module = new PvModuleDefinitionViewModel(new PvModuleDefinitionType { id = "M1", Manufacturer = "Helios Solar", Model = "HS-60" }, null);

        private static PvInverterDefinitionViewModel Inverter(string id, int trackers, int inputs)
        {
            // The nested initializer sets the tracker and DC-input counts on the definition's
            // existing ParametricData, and the wizard builds the inverter's levels from them: (1,
            // 2) gives one tracker with two DC inputs.
            return new PvInverterDefinitionViewModel("Volta", id, id) { ParametricData = { NumberMppTrackers = trackers, NumberInputsDc = inputs } };
        }

        /// <summary>
        /// DeleteCommand on the item, past its warning (a MessageBox, shown only when measurements
        /// hang on the item): the step DeleteItem takes for the item's kind, then the names.
        /// </summary>
        internal static void Delete(PvDesignTreeWizardViewModel wizard, HierarchicalItemViewModel item, string step)
        {
            wizard.SelectedItem = item;
            Assert.True(wizard.DeleteCommand.CanExecute(null));
            // step must name a private instance method of the wizard, such as DeleteString or
            // DeleteInverter. GetMethod returns null for any other name, and Invoke then throws.
            // Asserting CanExecute first keeps the test to selections the real command accepts.
            typeof(PvDesignTreeWizardViewModel).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard, null);
            // Names are refreshed after the step, as the tests do after every change, before the
            // asserts compare them.
            wizard.UpdatePvDesignTreeNames();
        }

        private static string[] Names(IEnumerable<HierarchicalItemViewModel> items)
        {
            // Display names in child order, for comparing with expected arrays.
            return items.Select(x => x.DisplayName).ToArray();
        }

        [Fact]
        public void TreeOfADesignHasItsNodesPathsAndNamesUnderBothConventions()
        {
            // 2 inverters of one tracker and two DC inputs, 2 strings of 3 modules on the first input
            PvDesignViewModel design = PvDesignTreeWizardViewModel.CreatePvDesignType(false, 2, 0, 2, 3, Module, Inverter("I1", 1, 2));
            // The wizard keeps this manager, so dates added to it after construction are still
            // read by UpdatePvDesignTreeNames.
            var measurements = new Measurements();
            var wizard = new PvDesignTreeWizardViewModel(design, true, measurements);
            // With one tracker and DC inputs hidden, the strings sit directly under the inverter,
            // so Children[1] is string 2.
            HierarchicalItemViewModel inverter1 = wizard.TreeRootElement.Children[0];
            HierarchicalItemViewModel string2 = inverter1.Children[1];
            // one measurement on both strings, one on string 2 alone; counted once each above
            measurements.Dates[((PvStringTreeViewModel)inverter1.Children[0]).NodeId] = new List<DateTime> { new DateTime(2024, 5, 1) };
            // Counts are distinct dates. String 1 has one and string 2 has two, and the date they
            // share is counted once above them, so the inverter and the system show 2 rather than
            // 3.
            measurements.Dates[((PvStringTreeViewModel)string2).NodeId] = new List<DateTime> { new DateTime(2024, 5, 1), new DateTime(2024, 5, 2) };
            wizard.UpdatePvDesignTreeNames();

            Assert.Equal(new[] { "1-1", "1-2" }, wizard.TreeElementsWithoutSystem.Select(x => x.Path));
            // Paths keep the hidden levels: system 1, inverter 1, tracker 1, DC input 1, string 2,
            // module 3.
            Assert.Equal("1-1-1-1-2-3", string2.Children[2].Path);
            Assert.Same(inverter1, string2.Children[2].GetParentInverter());
            // Module 3 holds no dates, so its name has no count in parentheses; Inverter B below
            // shows the same for an inverter.
            Assert.Equal(new[] { "System (2)", "Inverter 1 (2)", "String 2 (2)", "Module 3" },
                new[] { wizard.TreeRootElement.DisplayName, inverter1.DisplayName, string2.DisplayName, string2.Children[2].DisplayName });

            // SettingCommand: the naming window's choice goes to the design, then the names follow
            var setting = new ArrayNavigatorSettingViewModel(design.ArrayNavigatorNamingConvention) { IsIndex = true };
            // The index convention names siblings by letter, A for the first and C for the third.
            // A node without dates still shows no count, as Inverter B shows.
            design.ArrayNavigatorNamingConvention = setting.ArrayNavigatorNamingConvention;
            wizard.UpdatePvDesignTreeNames();
            Assert.Equal(new[] { "Inverter A (2)", "Inverter B" }, Names(wizard.TreeElementsWithoutSystem));
            // String A keeps its single date in the count, and module 3 becomes Module C.
            Assert.Equal(new[] { "String A (1)", "String B (2)", "Module C" }, new[] { inverter1.Children[0].DisplayName, string2.DisplayName, string2.Children[2].DisplayName });

            // Showing the DC-input level names the nodes that appear
            wizard.IsShowDcInputEnabled = true;
            // Showing the DC-input level puts both inputs between the inverter and the strings.
            // String 2 is the same item moved under input A, not a rebuilt one.
            Assert.Equal(new[] { "DC Input A", "DC Input B" }, Names(inverter1.Children));
            Assert.Same(string2, inverter1.Children[0].Children[1]);

            // Inverters moved in the design are moved in the tree
            HierarchicalItemViewModel inverter2 = wizard.TreeRootElement.Children[1];
            // Only the design's collection is moved and no refresh is called, so the tree follows
            // changes to the inverter collection by itself.
            design.PvInverters.Move(1, 0);
            Assert.Equal(new[] { inverter2, inverter1 }, wizard.TreeRootElement.Children);
        }

        [Fact]
        public void AutoFillAddAndDeleteChangeTheDesignAndTheTreeTogether()
        {
            // An empty design with a null measurement manager: no dates exist, so no name carries
            // a count.
            var wizard = new PvDesignTreeWizardViewModel(new PvDesignViewModel(new PvDesignType(), null), false, null);
            // Set before loading the new design; the assert after the load shows that
            // LoadNewPvDesignViewModel keeps it.
            wizard.PvDesignViewModel.ArrayNavigatorNamingConvention = ArrayNavigatorNamingConventionType.Index;

            // AutoConfigCommand, OK: 2 inverters x 1 combiner x 2 strings x 3 modules replace the
            // design (CreateNewDesign asks first only when the design has inverters)
            PvInverterDefinitionViewModel definition = Inverter("I1", 1, 1);
            // With one tracker and one DC input per inverter, the combiners become the inverters'
            // children in the tree, as the counts below show.
            wizard.LoadNewPvDesignViewModel(PvDesignTreeWizardViewModel.CreatePvDesignType(true, 2, 1, 2, 3, wizard.LoadModuleViewModel.DefaultModuleDefinition, definition));
            wizard.UpdatePvDesignTreeNames();
            Assert.Equal(ArrayNavigatorNamingConventionType.Index, wizard.PvDesignViewModel.ArrayNavigatorNamingConvention);
            Assert.Equal(new[] { "Inverter A", "Inverter B" }, Names(wizard.TreeElementsWithoutSystem));

            // NewInverterCommand, OK: an inverter with 2 combiners of 3 strings of 4 modules
            PvInverterViewModel added = wizard.AddNewInverter(definition);
            PvDesignTreeWizardViewModel.FillPvInverter(added, true, 2, 3, 4, wizard.LoadModuleViewModel.DefaultModuleDefinition.Id);
            wizard.UpdatePvDesignTreeNames();
            // The added inverter is last, so it is named C after the two from auto fill.
            HierarchicalItemViewModel inverter3 = wizard.TreeElementsWithoutSystem.Last();
            // Expected: 3 inverters, 2 combiners under the new one, and 3 strings under its second
            // combiner.
            Assert.Equal(new[] { 3, 2, 3 }, new[] { wizard.TreeRootElement.Children.Count, inverter3.Children.Count, inverter3.Children[1].Children.Count });
            Assert.Equal(new[] { "Inverter C", "Combiner B", "String C" }, new[] { inverter3.DisplayName, inverter3.Children[1].DisplayName, inverter3.Children[1].Children[2].DisplayName });

            // DeleteCommand on a string, then on an inverter
            Delete(wizard, inverter3.Children[1].Children[0], "DeleteString");
            Assert.Equal(2, ((PvCombinerViewModel)added.PowerPointTrackers[0].DcInputs[0].DcSources[1]).DcSources.Count);
            // The two strings left are renumbered from A.
            Assert.Equal(new[] { "String A", "String B" }, Names(inverter3.Children[1].Children));
            // Deleting inverter A leaves two, and the one added above now shows as Inverter B;
            // inverter3 still refers to it.
            Delete(wizard, wizard.TreeRootElement.Children[0], "DeleteInverter");
            Assert.Equal(2, wizard.PvDesignViewModel.PvInverters.Count);
            Assert.Equal(new[] { "Inverter A", "Inverter B" }, Names(wizard.TreeElementsWithoutSystem));

            // ChangeInverterCommand, OK with a model of 2 trackers: the combiners move to the first
            wizard.SelectedItem = inverter3;
            Assert.True(wizard.ChangeInverterCommand.CanExecute(null));
            var twoTrackers = Inverter("I2", 2, 2);
            ((PvInverterTreeViewModel)inverter3).ChangeInverterDefinition(twoTrackers);
            // The tree item took the new definition on the line above; the design then gets the
            // same definition along with the old id I1. The combiners end up under the first of
            // the two trackers.
            wizard.PvDesignViewModel.ChangeInverterDefinition(twoTrackers, "I1");
            wizard.UpdatePvDesignTreeNames();
            Assert.Equal(new[] { "MPP Tracker A", "MPP Tracker B" }, Names(inverter3.Children));
            Assert.Equal(2, inverter3.Children[0].Children.Count);
            // I1 stays listed next to I2, since the remaining inverter from auto fill still uses
            // it.
            Assert.Equal(new[] { "I1", "I2" }, wizard.PvDesignViewModel.InverterDefinitions.Select(x => x.Id));
        }

        [Fact]
        public void NewStringGoesUnderTheSelectedTrackerDcInputOrCombiner()
        {
            // One inverter with two trackers and four DC inputs, two per tracker, and no sources;
            // tracker 2 is the inverter's second child.
            PvDesignViewModel design = PvDesignTreeWizardViewModel.CreatePvDesignType(false, 1, 0, 0, 0, Module, Inverter("I2", 2, 4));
            var wizard = new PvDesignTreeWizardViewModel(design, false, null);
            HierarchicalItemViewModel tracker2 = wizard.TreeRootElement.Children[0].Children[1];

            // DC inputs hidden: a tracker takes the string on its first input (AutoFillTreeViewModel.AddStringToDcSource)
            wizard.SelectedItem = tracker2;
            // With DC inputs hidden, a tracker accepts both a string and a combiner.
            Assert.True(wizard.NewStringCommand.CanExecute(null) && wizard.NewCombinerCommand.CanExecute(null));
            // For a selected tracker, the container is the tree item of its first DC input.
            var dcInput = (PvInverterDcInputTreeViewModel)wizard.GetSelectedContainer();
            // Five modules, each referencing the shared module Id.
            PvDesignTreeWizardViewModel.AddPvString(dcInput, 5, Module.Id, dcInput.AggregatedViewModel);
            var added = (PvStringViewModel)design.PvInverters[0].PowerPointTrackers[1].DcInputs[0].DcSources.Single();
            Assert.Equal(5, added.PvModules.Count);
            // The tree string wraps the same model object that was added.
            Assert.Same(added, ((PvStringTreeViewModel)tracker2.Children.Single()).AggregatedViewModel);

            // DC inputs shown: the tracker no longer takes one, its DC input does
            wizard.IsShowDcInputEnabled = true;
            Assert.False(wizard.NewStringCommand.CanExecute(null) || wizard.NewCombinerCommand.CanExecute(null));
            wizard.SelectedItem = tracker2.Children[1];
            dcInput = (PvInverterDcInputTreeViewModel)wizard.GetSelectedContainer();
            // The new combiner gets two strings of one module each, as its count of 3 after one
            // more string shows.
            PvDesignTreeWizardViewModel.AddPvCombiner(dcInput, 2, 1, Module.Id, dcInput.AggregatedViewModel);
            wizard.UpdatePvDesignTreeNames();
            // Default numbering uses digits, so the only combiner on this input is Combiner 1.
            Assert.Equal("Combiner 1", dcInput.Children.Single().DisplayName);

            // A combiner takes the string itself
            wizard.SelectedItem = dcInput.Children.Single();
            var combiner = (PvCombinerTreeViewModel)wizard.GetSelectedContainer();
            PvDesignTreeWizardViewModel.AddPvString(combiner, 1, Module.Id, combiner.AggregatedViewModel);
            Assert.Equal(3, combiner.AggregatedViewModel.DcSources.Count);
            // The path reads system 1, inverter 1, tracker 2, DC input 2, combiner 1, string 3.
            Assert.Equal("1-1-2-2-1-3", combiner.Children[2].Path);
        }

        [Fact]
        public void SelectionForAMeasurementKeepsOneKindUnderOneParent()
        {
            // One inverter whose single tracker and input hold 2 combiners of 2 strings of 2
            // modules. The combiners are the inverter's children, and a1, a2 and b1 are strings.
            PvDesignViewModel design = PvDesignTreeWizardViewModel.CreatePvDesignType(true, 1, 2, 2, 2, Module, Inverter("I1", 1, 1));
            var wizard = new PvDesignTreeWizardViewModel(design, true, null);
            HierarchicalItemViewModel inverter = wizard.TreeRootElement.Children[0];
            HierarchicalItemViewModel a1 = inverter.Children[0].Children[0], a2 = inverter.Children[0].Children[1], b1 = inverter.Children[1].Children[0];
            var select = new SelectPvDesignTreeViewModel(wizard, true, false);

            // Picking a1 drops the inverter, since a1 is a string. a2 then joins, because it has
            // the same kind and parent.
            select.SelectedItemChangedHandler(inverter);
            select.SelectedItemChangedHandler(a1);
            select.SelectedItemChangedHandler(a2);
            Assert.Equal(new[] { a1, a2 }, select.SelectedItems);
            // A module is another kind, so it replaces both strings.
            select.SelectedItemChangedHandler(a1.Children[0]);
            Assert.Equal(new[] { a1.Children[0] }, select.SelectedItems);
            // b1 replaces the module, and picking it a second time deselects it, leaving nothing
            // selected.
            select.SelectedItemChangedHandler(b1);
            select.SelectedItemChangedHandler(b1);
            Assert.Empty(select.SelectedItems);
            Assert.False(select.OkDialogCommand.CanExecute(null) || select.DeselectAllCommand.CanExecute(null));

            // Reassigning: OK only once the nodes or the note differ from the measurement's
            select.SetInitialSelection(new List<INodePath> { b1 });
            select.InitialNote = "east row";
            Assert.True(b1.IsSelected && inverter.Children[1].IsExpanded);
            // The nodes and the note both equal the initial ones, so OK stays disabled.
            Assert.False(select.OkDialogCommand.CanExecute(null));
            select.Note = "east row, shaded";
            Assert.True(select.OkDialogCommand.CanExecute(null));
        }

        [Fact]
        public void ModelCounterIsValidOnlyWhenAllSelectedStringsAreEqual()
        {
            // One inverter holding 2 combiners of 2 strings of 3 modules.
            PvDesignViewModel design = PvDesignTreeWizardViewModel.CreatePvDesignType(true, 1, 2, 2, 3, Module, Inverter("I1", 1, 1));
            var wizard = new PvDesignTreeWizardViewModel(design, true, null);
            HierarchicalItemViewModel combiner1 = wizard.TreeRootElement.Children[0].Children[0];

            // Combiner 1 has 2 strings of 3 modules, so the counter reports 3 in the first string
            // and 2 in parallel, and the selection is valid.
            PvDesignModelCounter counter = new PvDesignModelCounter().Run(new List<INodePath> { combiner1 });
            Assert.True(counter.IsValidForPerformanceModel());
            Assert.Equal(new[] { 3, 2 }, new[] { counter.NumModulesInFirstString, counter.NumStringsInParallel });

            var string2 = (PvStringTreeViewModel)combiner1.Children[1];
            // Removing a module from the model updates the tree string, leaving 2 children.
            string2.AggregatedViewModel.PvModules.RemoveAt(0);
            Assert.Equal(2, string2.Children.Count);
            // Strings of 3 and 2 modules differ, so the selection is not valid; an empty selection
            // is not valid either.
            Assert.False(new PvDesignModelCounter().Run(new List<HierarchicalItemViewModel> { combiner1.Children[0], string2 }).IsValidForPerformanceModel());
            Assert.False(new PvDesignModelCounter().Run(new List<HierarchicalItemViewModel>()).IsValidForPerformanceModel());
        }
        [Fact]
        public void CheckActiveMeasurementDropsTheNodesThatLeftTheTreeOrTheFile()
        {
            // Kept so the finally block can put the recent-project setting back and save it,
            // whatever the project creation changed.
            var recentProjects = Settings.Default.RecentProjects;
            // GetTempFileName creates an empty file, and the project is created under that name;
            // the finally block deletes it.
            string file = Path.GetTempFileName();
            try
            {
                // One inverter holding 3 strings of 2 modules directly, so the strings are its
                // tree children.
                PvDesignViewModel design = PvDesignTreeWizardViewModel.CreatePvDesignType(false, 1, 0, 3, 2, Module, Inverter("I1", 1, 1));
                var wizard = new PvDesignTreeWizardViewModel(design, true, null);
                PvaMeasuresManager measures = PvaPcProjectZip.Create(new PvaPcProjectSetting { FileName = file, PvDesignTree = design.ToPvDesignType() }).MeasureManager;
                HierarchicalItemViewModel[] strings = wizard.TreeRootElement.Children[0].Children.ToArray();
                var date = new DateTime(2024, 5, 1, 9, 0, 0);
                foreach (HierarchicalItemViewModel node in strings)
                    measures.AddMeasurement(new TraceData { DateTime = date }, ((IMeasureStore)node).NodeId, node.Path);
                measures.ActiveMeasurement = new ActiveMeasurement(date, new TraceData { DateTime = date }, strings.ToList<INodePath>(), "", true);

                // String 3 leaves the tree (its measurement is still stored), string 1's measurement the file
                Delete(wizard, strings[2], "DeleteString");
                measures.DeleteMeasurement(date, ((IMeasureStore)strings[0]).NodeId);
                // String 3 has left the tree and string 1's measurement has left the file, so only
                // string 2 remains.
                wizard.CheckActiveMeasurement(measures);
                Assert.Equal(new INodePath[] { strings[1] }, measures.ActiveMeasurement.Nodes);
                Assert.True(measures.IsActiveMeasurementSaved());

                // Assigned only: the nodes still in the tree stay; with none left it is neither assigned nor saved
                measures.ActiveMeasurement = new ActiveMeasurement(date, null, new List<INodePath> { strings[0], strings[2] }, "", false);
                wizard.CheckActiveMeasurement(measures);
                // Of strings 1 and 3, only string 1 is still in the tree, so it alone stays, even
                // though its measurement was deleted above.
                Assert.Equal(new INodePath[] { strings[0] }, measures.ActiveMeasurement.Nodes);
                measures.ActiveMeasurement = new ActiveMeasurement(date, null, new List<INodePath> { strings[2] }, "", true);
                wizard.CheckActiveMeasurement(measures);
                Assert.False(measures.IsActiveMeasurementAssigned() || measures.IsActiveMeasurementSaved());
            }
            finally
            {
                Settings.Default.RecentProjects = recentProjects;
                Settings.Default.Save();
                File.Delete(file);
            }
        }
    }
}
