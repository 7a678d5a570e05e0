/*
 * Exercises the module and inverter pickers on the shipped catalogue, and the round trip of custom
 * equipment files. An editor is built from a factory definition and saves to a temporary file. A
 * picker in custom mode then loads that file, and the tests compare the loaded values, ids and
 * file names while the factory definition stays unchanged. The private save and load steps are
 * reached through reflection instead of the file dialogs. Each picker type's static Initialize
 * fills the shared Manufacturers list, so it runs before any picker is built or indexed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.SchemaUtils;
using PVA.PvDesignTree;
using PVA.PvDesignTree.ViewModels;
using PVA.PvDesignTree.Views;
using PVA.ViewModels.SchemaViewModels;
using Xunit;

namespace PVA.Tests
{
    /// <summary>
    /// The module and inverter pickers on the shipped catalogue, and custom equipment files. The
    /// file dialogs and windows are left out: the steps behind them are called directly.
    /// </summary>
    [Collection("EquipmentName")]
    public class EquipmentPickerTests
    {
        /// <summary>
        /// Matches the private instance method by name alone, so an overloaded name throws
        /// AmbiguousMatchException, and an exception from the method arrives wrapped in
        /// TargetInvocationException.
        /// </summary>
        private static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        [Fact]
        public void PickingAFactoryModuleGivesTheCatalogueDefinition()
        {
            LoadModuleViewModel.Initialize();
            var picker = new LoadModuleViewModel();
            // With nothing given to select, the picker still settles on a manufacturer, and that
            // factory selection can be saved as custom.
            picker.Select(null);
            Assert.Equal("Helios Solar", picker.SelectedManufacturer.Name);
            Assert.True(picker.SaveAsCustomCommand.CanExecute(null));

            // A fresh view model carrying only manufacturer and model is resolved to the
            // catalogue's own instance, as Assert.Same shows. Its id is the two names with the
            // spaces removed: "Nordlicht PV" and "NL-60 270" give NordlichtPVNL-60270.
            picker.Select(new PvModuleDefinitionViewModel(new PvModuleDefinitionType { Manufacturer = "Nordlicht PV", Model = "NL-60 270" }, null));
            PvModuleDefinitionViewModel current = picker.GetCurrentModuleDefinition();
            Assert.Same(LoadModuleViewModel.Manufacturers[1].Models[0].ModuleDefinition, current);
            Assert.Equal(new object[] { "NordlichtPVNL-60270", 1.13E-10, 270.0 },
                new object[] { current.Id, current.KivaModuleDefinition.FiveParameterDefinition.IORef, current.KivaModuleDefinition.SimpleDefinition.PMaxRef });
        }

        [Fact]
        public void FactoryModuleSavedAsCustomIsLoadedBackAsTheCustomSelection()
        {
            LoadModuleViewModel.Initialize();
            ModuleDefinition factory = LoadModuleViewModel.Manufacturers[0].Models[0].KivaModuleDefinition;
            var editor = new CustomModuleViewModel(factory) { Name = "Roof 1", CustomSandiaOpenCircuitVoltage = 38.5 };
            // A GUID file name keeps repeated runs from colliding, and the finally block deletes
            // the file.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".module");
            try
            {
                Call(editor, "SaveCustomModuleToFile", path);
                var picker = new LoadModuleViewModel { ManufacturerMode = ManufacturerModeType.Custom };
                Assert.Null(picker.GetCurrentModuleDefinition());
                Call(picker, "LoadModule", path);

                PvModuleDefinitionViewModel current = picker.GetCurrentModuleDefinition();
                Assert.Equal(new[] { "Custom", "Roof 1", "CustomRoof1", Path.GetFileNameWithoutExtension(path) },
                    new[] { current.Manufacturer, current.Model, current.Id, picker.SelectedCustomDefinition.CustomFileNameAttribute });
                ModuleDefinition custom = current.KivaModuleDefinition;
                // The single open-circuit voltage typed in the editor, 38.5, reaches the Sandia,
                // five-parameter and simple definitions alike, while the factory definition keeps
                // its 37.9.
                Assert.Equal(new double?[] { 38.5, 38.5, 38.5, 1.0089 }, new[] { custom.SandiaDefinition.Voco, custom.FiveParameterDefinition.VOcRef, custom.SimpleDefinition.VOcRef, custom.SandiaDefinition.C0 });
                Assert.Equal(37.9, factory.SimpleDefinition.VOcRef);
                Assert.True(picker.EditCommand.CanExecute(null));

                // Reopened on the design's custom module, the picker is in custom mode again.
                var reopened = new LoadModuleViewModel();
                // Selecting a custom definition switches a new picker into custom mode and makes
                // that same object its custom selection.
                reopened.Select(current);
                Assert.Equal(ManufacturerModeType.Custom, reopened.ManufacturerMode);
                Assert.Same(custom, reopened.SelectedCustomDefinition);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void CustomInverterSavedToAFileIsOfferedAsANewInverter()
        {
            LoadInverterViewModel.Initialize();
            var picker = new LoadInverterViewModel();
            Assert.Equal("VS-3000TL", picker.GetFirstInverterDefinition().Model);
            PvInverterDefinitionViewModel factory = LoadInverterViewModel.Manufacturers[1].Models[1].InverterDefinition;
            picker.Select(factory);
            Assert.Same(factory, picker.GetCurrentInverterDefinition());
            // With the factory inverter itself selected, no new inverter is reported.
            Assert.False(picker.IsNewInverterSelected(factory.Id, "KestrelPowerKP-10K3"));

            var editor = new CustomInverterViewModel(factory) { Name = "Barn inverter" };
            // Only the minimum operating voltage changes, so the loaded file shows 250 V and keeps
            // the factory maximum of 800 V, while the factory object keeps its 200 V.
            editor.CustomInverter.ParametricData.MinOperatingVoltage = 250;
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".inverter");
            try
            {
                Call(editor, "SaveCustomInverterToFile", path);
                picker.ManufacturerMode = ManufacturerModeType.Custom;
                Call(picker, "LoadInverter", path);

                PvInverterDefinitionViewModel custom = picker.GetCurrentInverterDefinition();
                Assert.Equal(new[] { "Custom", "Barn inverter", editor.CustomInverter.Id, Path.GetFileNameWithoutExtension(path) },
                    new[] { custom.Manufacturer, custom.Model, custom.Id, custom.CustomFileNameAttribute });
                Assert.Equal(new double?[] { 250, 800 }, new[] { custom.ParametricData.MinOperatingVoltage, custom.ParametricData.MaxOperatingVoltage });
                Assert.Equal(200, factory.ParametricData.MinOperatingVoltage);
                Assert.True(picker.IsNewInverterSelected(custom.Id, factory.Id));
                // The entry is found through the shared MinOperatingVoltage description, and its
                // text carries the unit.
                Assert.Equal("250 V", picker.ValueDescription.Single(x => x.Description == ParameterDetails.MinOperatingVoltage.Description).Value);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
