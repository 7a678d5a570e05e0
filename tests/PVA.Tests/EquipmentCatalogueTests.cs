/*
 * Checks how the equipment catalogue in EquipmentData is read and turned into the view models the
 * pickers show. Modules and Inverters read the records, and the view model loaders group them by
 * manufacturer, leaving out manufacturers and models that have no records. The tests then check
 * the module definitions built from datasheet and detailed-model records. They also check the
 * value rows that show each parameter with its unit, hide absent ones, and flag required ones that
 * are absent.
 */
using System.Collections.Generic;
using System.Linq;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.Equipment;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels.SchemaViewModels;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// The catalogue shipped in EquipmentData (002_PVA/EquipmentData/*.xml), as the pickers load it.
    /// </summary>
    [Collection("EquipmentName")]
    public class EquipmentCatalogueTests
    {
        /// <summary>
        /// Reads the whole module catalogue and returns the loader's manufacturer list. Each call
        /// reads the files again and builds new view models.
        /// </summary>
        internal static List<ModuleManufacturerViewModel> LoadModules()
        {
            var modules = new Modules();
            modules.Read();
            return new ModulesViewModelLoader(modules).ModuleManufacturers.ToList();
        }

        internal static List<InverterManufacturerViewModel> LoadInverters()
        {
            var inverters = new Inverters();
            inverters.Read();
            return new InvertersViewModelLoader(inverters).InverterManufacturers.ToList();
        }

        /// <summary>
        /// Finds the one row whose description matches the detail; Single throws if there are none
        /// or several. Returns null for a hidden row, otherwise the row's value with " !" appended
        /// when the value was not found, for example "No data available !".
        /// </summary>
        private static string Row(List<ValueDescription> rows, IParameterDetail detail)
        {
            ValueDescription row = rows.Single(x => x.Description == detail.Description);
            return row.Visible ? row.Value + (row.NotFound ? " !" : string.Empty) : null;
        }

        [Fact]
        public void ShippedCatalogueListsOnlyManufacturersAndModelsThatHaveRecords()
        {
            var modules = new Modules();
            modules.Read();
            // Four module manufacturers are read, but only three reach the view model below,
            // because one has no model with a record.
            Assert.Equal(4, modules.GetReadedManufacturers().Count);

            List<ModuleManufacturerViewModel> moduleManufacturers = LoadModules();
            Assert.Equal(new[] { "Helios Solar", "Nordlicht PV", "Sunward Energy" }, moduleManufacturers.Select(x => x.Name));
            // Models keep the order asserted here, 260 before 285, which is not their order sorted
            // by name.
            Assert.Equal(new[] { "HS-60P 260", "HS-60M 285" }, moduleManufacturers[0].Models.Select(x => x.Name));

            // Ostwind's only model has no record.
            List<InverterManufacturerViewModel> inverterManufacturers = LoadInverters();
            Assert.Equal(new[] { "Voltaris", "Kestrel Power" }, inverterManufacturers.Select(x => x.Name));
            Assert.Equal(new[] { "KP-1500", "KP-10K3" }, inverterManufacturers[1].Models.Select(x => x.Name));
        }

        [Fact]
        public void FactoryModuleHasItsSchemaDefinitionAndTheKivaModelsOfItsRecords()
        {
            ModuleModelViewModel model = LoadModules()[0].Models[0];
            PvModuleDefinitionViewModel definition = model.ModuleDefinition;

            // The id joins manufacturer and model with spaces removed: "Helios Solar" and "HS-60P
            // 260" give "HeliosSolarHS-60P260".
            Assert.Equal(new[] { "Helios Solar", "HS-60P 260", "HeliosSolarHS-60P260" }, new[] { definition.Manufacturer, definition.Model, definition.Id });
            // The schema values come from the datasheet, the detailed models from their own records.
            Assert.Equal(new double?[] { 37.9, 260, 1000, 15 }, new[] { definition.ParametricData.Voc, definition.ParametricData.Pmpp, definition.ParametricData.MaxSystemVoltage, definition.ParametricData.MaxSystemCurrent });
            ModuleDefinition kiva = definition.KivaModuleDefinition;
            // The model and its schema definition share one Kiva definition instance, so a change
            // made through either one is seen by the other.
            Assert.Same(model.KivaModuleDefinition, kiva);
            Assert.Equal(definition.Id, kiva.Id);
            Assert.Equal(new double?[] { 37.8, 1.0089, 2.02E-10, 0.298, 37.9, 260, -0.41 },
                new[] { kiva.SandiaDefinition.Voco, kiva.SandiaDefinition.C0, kiva.FiveParameterDefinition.IORef, kiva.FiveParameterDefinition.Rs, kiva.FiveParameterDefinition.VOcRef, kiva.SimpleDefinition.PMaxRef, kiva.SimpleDefinition.GammaMpp });
            // The CEC record has no size: the five-parameter area comes from the datasheet's.
            Assert.Equal(1.6368, kiva.FiveParameterDefinition.Ac.Value, 4);

            // A datasheet-only module has only the simple model.
            ModuleDefinition simpleOnly = LoadModules()[2].Models[0].KivaModuleDefinition;
            // Without Sandia and CEC records, only the simple model is built, from the datasheet.
            Assert.Null(simpleOnly.SandiaDefinition);
            Assert.Null(simpleOnly.FiveParameterDefinition);
            Assert.Equal(330, simpleOnly.SimpleDefinition.PMaxRef);
        }

        [Fact]
        public void ValueDescriptionRowsShowValuesWithUnitsHideMissingOnesAndFlagMissingRequiredOnes()
        {
            ModuleModelViewModel module = LoadModules()[2].Models[0];
            // Each value is followed by a space and its unit, so a value with no unit, such as the
            // model name, ends in a space.
            Assert.Equal(new[] { "SW-72P 330 ", "330 Wp", "1500 V", "15 A", "-0.4 %/K" },
                new IParameterDetail[] { ParameterDetails.Model, ParameterDetails.NominalPower, ParameterDetails.MaxSystemVoltage, ParameterDetails.MaxSystemCurrent, ParameterDetails.TemperatureCoefficientNominalPower }
                    .Select(x => Row(module.ValueDescription, x)));
            // A datasheet-only module has no Sandia rows at all, while every simple-model row has
            // a value.
            Assert.Empty(module.SandiaParameterValueDescription);
            Assert.All(module.SimpleParameterValueDescription, x => Assert.True(x.HasValue));

            // Picked from the datasheet record: the CEC record of this model has no tracker count.
            InverterModelViewModel inverter = LoadInverters()[0].Models[0];
            // The grid frequency row is hidden, so Row returns null for it.
            Assert.Equal(new[] { "2 ", "160 V", null },
                new IParameterDetail[] { ParameterDetails.NumberOfMppTrackers, ParameterDetails.MinOperatingVoltage, ParameterDetails.GridFrequency }.Select(x => Row(inverter.ValueDescription, x)));

            // Of an inverter, only the operating voltages are required.
            List<ValueDescription> empty = ValueDescription.CreateDescription(new PvInverterDefinitionViewModel("Custom", "X", "x"));
            // For an empty definition only the two required rows stay visible, and both are
            // flagged as not found.
            Assert.Equal(new[] { "No data available !", "No data available !" }, empty.Where(x => x.Visible).Select(x => x.Value + (x.NotFound ? " !" : string.Empty)));
        }
    }
}
