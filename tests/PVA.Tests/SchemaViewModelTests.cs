/*
 * Reads a PvDesign XML through XmlSerializer into PvDesignViewModel, writes it back with
 * ToPvDesignType, and checks that nodes, ids, attributes, comments and wire properties survive in
 * both directions. The other tests build designs in code and check several behaviours: how
 * inverter definitions shape trackers and DC inputs and are shared, dropped and swapped; how
 * sources and modules are added and deleted; and how wire properties inherit. They also check
 * catalogue records converting to definitions and a custom module reading back from a binary file.
 * ToPvDesignType is the write path throughout and is called repeatedly on one model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using KivaCore;
using Lanlevio.Equipment;
using Lanlevio.SchemaUtils;
using PVA.PvDesignTree;
using PVA.ViewModels.SchemaViewModels;
using Xunit;

namespace PVA.Tests
{
    public class SchemaViewModelTests
    {
        /// <summary>
        /// One inverter using definition i1, with one tracker and two DC inputs. The first input
        /// holds combiner c1, containing string s1 of two modules, and string s2 of one module with
        /// its own wire properties; the second input is empty. The owner attribute on the root is
        /// not a known one and must come back through AnyAttr.
        /// </summary>
        private const string DesignXml =
            "<PvDesign comment='roof A' arrayNavigatorNameConvention='Index' owner='x'>" +
            "<WireProperties WireLength='20' WireGauge='10'/>" +
            "<LayoutPlanes><LayoutPlane id='p1' Name='South'><PlaneShape2d><Location X='0' Y='0'/><Location X='5' Y='3'/></PlaneShape2d></LayoutPlane></LayoutPlanes>" +
            "<ModuleDefinitions><ModuleDefinition id='m1'><Manufacturer>Acme</Manufacturer><Model>A300</Model>" +
            "<ParametricData><CellCount>60</CellCount><Pmpp>300</Pmpp></ParametricData></ModuleDefinition></ModuleDefinitions>" +
            "<InverterDefinitions><InverterDefinition id='i1' description='three phase'><Manufacturer>Inv</Manufacturer><Model>X5</Model>" +
            "<ParametricData><NumberInputsDc>2</NumberInputsDc><NumberMppTrackers>1</NumberMppTrackers></ParametricData></InverterDefinition></InverterDefinitions>" +
            "<Inverters><Inverter idref='i1' Name='INV 1' comment='east'><PowerPointTrackers><PowerPointTracker><DcInputs><DcInput>" +
            "<Combiner nodeId='c1' comment='box'><PvString nodeId='s1' comment='row 1'><Module idref='m1' nodeId='n1'/><Module idref='m1' nodeId='n2'/></PvString></Combiner>" +
            "<PvString nodeId='s2'><WireProperties WireLength='35' WireGauge='12'/><Module idref='m1' nodeId='n3'/></PvString>" +
            "</DcInput><DcInput/></DcInputs></PowerPointTracker></PowerPointTrackers></Inverter></Inverters></PvDesign>";

        /// <summary>
        /// The root name is set to PvDesign to match the document's root element. The same
        /// serializer reads and writes, so written text can be read again.
        /// </summary>
        private static readonly XmlSerializer DesignSerializer = new XmlSerializer(typeof(PvDesignType), new XmlRootAttribute("PvDesign"));

        private static PvDesignType Read(string xml)
        {
            return (PvDesignType)DesignSerializer.Deserialize(new StringReader(xml));
        }

        private static string Write(PvDesignType design)
        {
            var writer = new StringWriter();
            DesignSerializer.Serialize(writer, design);
            // Both writes in a test go through here, so equal models give equal text.
            return writer.ToString();
        }

        private static PvInverterDefinitionViewModel Definition(string id, int? inputs, int? trackers)
        {
            // Nullable counts let a test leave either one unset.
            var definition = new PvInverterDefinitionViewModel("Inv", id, id);
            definition.ParametricData.NumberInputsDc = inputs;
            definition.ParametricData.NumberMppTrackers = trackers;
            return definition;
        }

        private static void CheckLoadedDesign(PvDesignViewModel design)
        {
            // Run on the loaded design and again on the re-read one, so any value lost in writing
            // fails here.
            Assert.Equal("roof A", design.Comment);
            Assert.Equal(ArrayNavigatorNamingConventionType.Index, design.ArrayNavigatorNamingConvention);
            Assert.Equal(2, design.PvLayoutPlanes["p1"].PlaneShape2DLocations.Count);
            Assert.Equal(300, design.ModuleDefinition.ParametricData.Pmpp);
            Assert.Equal(60, design.ModuleDefinition.ParametricData.CellCount);
            // Voc is absent from the XML and stays null, not zero.
            Assert.Null(design.ModuleDefinition.ParametricData.Voc);
            // The description attribute surfaces as DescriptionAttribute.
            Assert.Equal("three phase", design.GetInverterDefinition("i1").DescriptionAttribute);

            PvInverterViewModel inverter = design.PvInverters.Single();
            Assert.Equal("east", inverter.Comment);
            Assert.Equal("INV 1", inverter.Name);
            // The empty DcInput element still counts as an input.
            Assert.Equal(2, inverter.PowerPointTrackers.Single().DcInputs.Count);
            var sources = inverter.PowerPointTrackers[0].DcInputs[0].DcSources;
            var combiner = (PvCombinerViewModel)sources[0];
            var row = (PvStringViewModel)combiner.DcSources.Single();
            var single = (PvStringViewModel)sources[1];
            Assert.Equal(new[] { "c1", "box", "s1", "row 1", "s2" }, new[] { combiner.NodeId, combiner.Comment, row.NodeId, row.Comment, single.NodeId });
            Assert.Equal(new[] { "n1", "n2" }, row.PvModules.Select(m => m.NodeId));
            Assert.Equal("m1", single.PvModules.Single().ModuleId);
            // Wire properties: inherited from the design, or the string's own.
            Assert.Equal(20, row.PvModules[0].WireLength);
            Assert.Equal(35, single.PvModules[0].WireLength);
            Assert.Equal(12, single.PvModules[0].WireGauge);
        }

        [Fact]
        public void DesignReadFromXmlAndWrittenBackKeepsNodesIdsAttributesAndComments()
        {
            var loaded = new PvDesignViewModel(Read(DesignXml), null);
            CheckLoadedDesign(loaded);

            string first = Write(loaded.ToPvDesignType());
            // Writing again (as every tree-name refresh does) must not add the layout plane again.
            string second = Write(loaded.ToPvDesignType());
            Assert.Equal(first, second);

            PvDesignType reread = Read(first);
            // The unknown owner attribute is written back.
            Assert.Equal("x", reread.AnyAttr.Single(a => a.Name == "owner").Value);
            // The layout plane is written once, not duplicated.
            Assert.Single(reread.LayoutPlanes);
            CheckLoadedDesign(new PvDesignViewModel(reread, null));
        }

        [Theory]
        [InlineData(2, 2, 2, 1)]
        [InlineData(1, 2, 2, 1)]
        [InlineData(null, 2, 1, 1)]
        public void AddingAnInverterBuildsItsTrackersAndDcInputsFromTheDefinition(int? inputs, int? trackers, int expectedTrackers, int expectedInputsPerTracker)
        {
            var design = new PvDesignViewModel(new PvDesignType(), null);
            PvInverterViewModel inverter = design.AddInverter(Definition("i1", inputs, trackers));

            Assert.Equal("Inv i1", inverter.Name);
            // Rows: 2 inputs on 2 trackers give one input each, 1 input on 2 trackers still gives
            // each tracker one, and no input count on 2 trackers gives a single tracker with one
            // input. The definition built from Inv and i1 names the inverter "Inv i1".
            Assert.Equal(expectedTrackers, inverter.PowerPointTrackers.Count);
            Assert.All(inverter.PowerPointTrackers, t => Assert.Equal(expectedInputsPerTracker, t.DcInputs.Count));
            // A new design has default wire properties for everything below it to inherit.
            Assert.Equal(0, inverter.PowerPointTrackers[0].DcInputs[0].WireLength);
            // The written inverter has the same layout as the model.
            PvInverterType written = design.ToPvDesignType().Inverters.Single();
            Assert.Equal(expectedTrackers, written.PowerPointTrackers.Count);
            Assert.Equal(expectedInputsPerTracker, written.PowerPointTrackers[0].DcInputs.Count);
        }

        [Fact]
        public void InverterDefinitionIsKeptOnceAndDroppedWithItsLastInverter()
        {
            var design = new PvDesignViewModel(new PvDesignType(), null);
            PvInverterViewModel first = design.AddInverter(Definition("i1", 1, 1));
            PvInverterViewModel second = design.AddInverter(Definition("i1", 1, 1));
            // Both inverters use id i1, so the definition is listed once.
            Assert.Single(design.InverterDefinitions);

            design.DeleteInverter(first);
            // The second inverter still uses the definition, so it stays.
            Assert.Single(design.InverterDefinitions);
            design.DeleteInverter(second);
            Assert.Empty(design.InverterDefinitions);
            // With no definitions left, the written list is null rather than empty.
            Assert.Null(design.ToPvDesignType().InverterDefinitions);
        }

        [Fact]
        public void ChangingTheInverterDefinitionKeepsTheDcSources()
        {
            var design = new PvDesignViewModel(new PvDesignType(), null);
            PvInverterViewModel inverter = design.AddInverter(Definition("old", 4, 2));
            // Four inputs on two trackers give two each. input0 is tracker 0's second input, and
            // input1 is tracker 1's first.
            var input0 = inverter.PowerPointTrackers[0].DcInputs[1];
            var input1 = inverter.PowerPointTrackers[1].DcInputs[0];
            input0.AddSource(new PvStringViewModel(new PvStringType(), input0));
            input1.AddSource(new PvCombinerViewModel(new CombinerType(), input1));
            // The node ids are kept to show that the same sources are still there after the
            // change.
            string[] ids = { input0.DcSources[0].NodeId, input1.DcSources[0].NodeId };

            PvInverterDefinitionViewModel single = Definition("new", 3, 1);
            // The inverter's Id is set to the new definition's before both change calls.
            inverter.Id = single.Id;
            inverter.ChangeInverterDefinition(single);
            // The design then swaps definition old for new; old has no inverter left and is no
            // longer listed.
            design.ChangeInverterDefinition(single, "old");

            Assert.Equal(new[] { "new" }, design.InverterDefinitions.Select(d => d.Id));
            var tracker = design.ToPvDesignType().Inverters.Single().PowerPointTrackers.Single();
            // The single new tracker gets 3 DC inputs.
            Assert.Equal(3, tracker.DcInputs.Count);
            // Both sources land on the first input in tracker order, the string and then the
            // combiner.
            Assert.Equal(ids, inverter.PowerPointTrackers[0].DcInputs[0].DcSources.Select(s => s.NodeId));
            Assert.Equal(2, tracker.DcInputs[0].DcSources.Count);
        }

        [Fact]
        public void AddingAndDeletingStringsCombinersAndModules()
        {
            var design = new PvDesignViewModel(new PvDesignType(), null);
            var input = design.AddInverter(Definition("i1", 1, 1)).PowerPointTrackers[0].DcInputs[0];
            // The second constructor argument is the node's parent, and AddSource then puts the
            // node in the parent's list.
            var combiner = new PvCombinerViewModel(new CombinerType(), input);
            input.AddSource(combiner);
            var first = new PvStringViewModel(new PvStringType(), combiner);
            var second = new PvStringViewModel(new PvStringType(), combiner);
            combiner.AddSource(first);
            combiner.AddSource(second);
            // The modules for first are added in one call, and second gets one module.
            var modules = new List<PvModuleViewModel> { new PvModuleViewModel("m1", first), new PvModuleViewModel("m1", first) };
            first.AddModules(modules);
            second.AddModules(new List<PvModuleViewModel> { new PvModuleViewModel("m1", second) });

            // Every node gets its own id, so their measurements never mix.
            var nodeIds = new[] { combiner.NodeId, first.NodeId, second.NodeId, modules[0].NodeId, modules[1].NodeId };
            // Five nodes give five distinct ids, none of them null.
            Assert.DoesNotContain(null, nodeIds);
            Assert.Equal(5, nodeIds.Distinct().Count());
            Assert.True(design.IsThereAtLeastOneModule());

            // Changing the module definition rewrites every module's idref to m2.
            design.ChangeModuleDefinition(new PvModuleDefinitionViewModel(new PvModuleDefinitionType { id = "m2" }, null));
            var written = (CombinerType)design.ToPvDesignType().Inverters[0].PowerPointTrackers[0].DcInputs[0].DcSources.Single();
            Assert.Equal(new[] { "m2", "m2" }, ((PvStringType)written.DcSources[0]).Modules.Select(m => m.idref));
            // The string's node id is carried in the written AnyAttr, and GetStringNodeId reads
            // the same id back.
            Assert.Equal(nodeIds[1], PVA.Project.PvDesignNodeIdGenerator.GetStringNodeId(((PvStringType)written.DcSources[0]).AnyAttr));

            first.DeleteModules(modules);
            combiner.DeleteSource(second);
            // Deleting first's modules and the second string leaves no module anywhere.
            Assert.False(design.IsThereAtLeastOneModule());
            written = (CombinerType)design.ToPvDesignType().Inverters[0].PowerPointTrackers[0].DcInputs[0].DcSources.Single();
            // A string without modules is written with Modules null.
            Assert.Null(((PvStringType)written.DcSources.Single()).Modules);

            input.DeleteSource(combiner);
            // With the combiner gone, the input's written DcSources is null.
            Assert.Null(design.ToPvDesignType().Inverters[0].PowerPointTrackers[0].DcInputs[0].DcSources);
        }

        [Fact]
        public void WirePropertiesInheritAndResetDownTheTree()
        {
            var design = new PvDesignViewModel(new PvDesignType(), null);
            var input = design.AddInverter(Definition("i1", 1, 1)).PowerPointTrackers[0].DcInputs[0];
            var combiner = new PvCombinerViewModel(new CombinerType(), input);
            input.AddSource(combiner);
            var pvString = new PvStringViewModel(new PvStringType(), combiner);
            combiner.AddSource(pvString);
            var module = new PvModuleViewModel("m1", pvString);
            // The module is added to PvModules directly rather than through AddModules.
            pvString.PvModules.Add(module);

            design.WireLength = 15;
            // The design's length reaches the module through the combiner and the string.
            Assert.Equal(15, module.WireLength);

            // A node's own value keeps the other inherited one and breaks inheritance.
            pvString.WireGauge = 8;
            Assert.False(pvString.WirePropertiesInherited);
            Assert.Equal(new[] { 15, 8 }, new[] { module.WireLength, module.WireGauge });
            // One node with its own values below the design makes this false.
            Assert.False(design.DoAllChildrenHaveSameWireProperties(true));

            // Setting a value on a node makes everything below it inherit again.
            combiner.WireLength = 40;
            Assert.True(pvString.WirePropertiesInherited);
            // The combiner now has its own values, length 40 and gauge still 0, and everything
            // below it takes them.
            Assert.Equal(new[] { 40, 0 }, new[] { module.WireLength, module.WireGauge });
            Assert.False(combiner.DoAllChildrenHaveSameWireProperties(true));
            Assert.True(combiner.DoAllChildrenHaveSameWireProperties(false));

            design.WireGauge = 10;
            Assert.True(combiner.WirePropertiesInherited);
            // Setting a value on the design resets the combiner too, so the module takes 15 from
            // the length set earlier and gauge 10.
            Assert.Equal(new[] { 15, 10 }, new[] { module.WireLength, module.WireGauge });
            Assert.True(design.DoAllChildrenHaveSameWireProperties(true));
        }

        [Fact]
        public void CatalogueRecordConvertersFillOnlyThePresentValues()
        {
            var mixed = new ModuleData { Manufacturer = "Acme Solar", Model = "A 300", Pmpp = 300, Voc = 38.2, Isc = 9.0, Length = 1650, Width = 1000 };
            var sandia = new ModuleData { Isc = 9.1, SandiaCoefC0 = 1.01, BetaVocPercent = -0.3 };
            var module = PvDesignTreeConverter.ModuleDataToKivaModuleeDefinitionType(
                new Dictionary<string, ModuleData> { { "Sandia Labs", sandia } }, mixed);

            // Values from the record in the dictionary come first, so its Isc of 9.1 beats the
            // mixed 9.0. Voc 38.2 comes from the mixed record. Length 1650 and width 1000 give an
            // area of 1.65, their product divided by a million. C1 and Impo are in neither record
            // and stay null.
            Assert.Equal(new double?[] { 9.1, 38.2, 1.65, 1.01, -0.3, null, null },
                new[] { module.SandiaDefinition.Isco, module.SandiaDefinition.Voco, module.SandiaDefinition.Area,
                        module.SandiaDefinition.C0, module.SandiaDefinition.BVoco, module.SandiaDefinition.C1, module.SandiaDefinition.Impo });
            // No five-parameter value is present, so that definition is not created.
            Assert.Null(module.FiveParameterDefinition);
            Assert.Equal(new double?[] { 300, 38.2, null }, new[] { module.SimpleDefinition.PMaxRef, module.SimpleDefinition.VOcRef, module.SimpleDefinition.GammaMpp });
            Assert.True(module.SimpleDefinition.HasAtLeastOneNotNullValue());
            Assert.False(new KivaCore.PvEquipmentDatabase.ModuleDefinition.FiveParameterModuleDefinition().HasAtLeastOneNotNullValue());
            // The Id is the manufacturer and model with spaces removed, and both converters give
            // the same Id.
            Assert.Equal("AcmeSolarA300", module.Id);
            Assert.Equal(module.Id, PvDesignTreeConverter.ModuleDataToPvModuleDefinitionType(mixed).id);

            var inverter = PvDesignTreeConverter.InverterDataToPvInverterDefinitionType(
                new InverterData { Manufacturer = "Inv", Model = "X5", MaxPowerAc = 5000, NumberOfMppTrackers = 2 });
            // Only the values that were given have their Specified flags set.
            Assert.True(inverter.ParametricData.MaxPowerAcSpecified && inverter.ParametricData.NumberMppTrackersSpecified);
            Assert.False(inverter.ParametricData.MaxDcVoltageSpecified || inverter.ParametricData.NumberInputsDcSpecified);
            var definition = new PvInverterDefinitionViewModel(inverter);
            Assert.Equal(5000, definition.ParametricData.MaxPowerAc);
            // The view model reads a value that was never set as null.
            Assert.Null(definition.ParametricData.MaxDcVoltage);
        }

        [Fact]
        public void CustomModuleSavedToABinaryFileReadsBackWithItsDefinitions()
        {
            var module = new KivaCore.PvEquipmentDatabase.ModuleDefinition { Manufacturer = "Custom", Model = "Roof 1" };
            // The first record fills the five-parameter fields and the second supplies Voc, as
            // VOcRef below shows. Bipv "Y" becomes true, and the date text becomes a DateTime.
            module.InitFiveParameterDefinitionFields(new ModuleData { FiveParamRs = 0.3, Bipv = "Y", MeasurementDate = "2011-05-04" }, new ModuleData { Voc = 40 });
            module.CustomFileNameAttribute = "roof";
            string path = Path.GetTempFileName();
            try
            {
                KivaCore.Utils.Serializer.WriteToBinFile(path, KivaCore.Utils.Serializer.DeepClone(module));
                var read = KivaCore.Utils.Serializer.ReadFromBinFile<KivaCore.PvEquipmentDatabase.ModuleDefinition>(path);
                Assert.Equal(new object[] { "roof", 0.3, 40.0, true, new System.DateTime(2011, 5, 4) },
                    new object[] { read.CustomFileNameAttribute, read.FiveParameterDefinition.Rs, read.FiveParameterDefinition.VOcRef, read.FiveParameterDefinition.Bipv, read.FiveParameterDefinition.DateTime });
                // No values for that definition were given, so none is read back.
                Assert.Null(read.SandiaDefinition);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
