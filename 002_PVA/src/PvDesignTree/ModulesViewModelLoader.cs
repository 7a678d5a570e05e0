using System.Collections.Generic;
using System.Collections.ObjectModel;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.Equipment;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree
{
    /// <summary>
    /// The module twin of InvertersViewModelLoader: the catalogue's manufacturers with their models,
    /// each model holding its schema definition and the Kiva definition of its Sandia,
    /// five-parameter and simple records.
    /// </summary>
    public class ModulesViewModelLoader
    {
        #region Private Members

        private ObservableCollection<ModuleManufacturerViewModel> _moduleManufacturers;

        #endregion

        #region Public Members

        public ObservableCollection<ModuleManufacturerViewModel> ModuleManufacturers
        {
            get
            {
                return _moduleManufacturers;
            }
        }

        #endregion

        #region Constructor

        public ModulesViewModelLoader(Modules modules)
        {
            _moduleManufacturers = new ObservableCollection<ModuleManufacturerViewModel>();
            FillModuleData(modules);
        }

        #endregion

        private void FillModuleData(Modules modules)
        {
            List<Manufacturer> manufacturers = modules.GetReadedManufacturers();
            List<Model> models = modules.GetReadedModels();
            Dictionary<int, Dictionary<string, ModuleData>> moduleMap = modules.GetReadedEquipmentModuleMap();

            foreach (Manufacturer manufacturer in manufacturers)
            {
                // As for inverters, manufacturers and models with nothing in the catalogue are left out.
                List<Model> modelsForManufacturer = models.FindAll(x => x.ManufacturerId == manufacturer.Id);

                if (modelsForManufacturer.Count == 0)
                    continue;

                ModuleManufacturerViewModel newManufacturer = new ModuleManufacturerViewModel(manufacturer.Name);

                foreach (Model model in modelsForManufacturer)
                {
                    if (moduleMap.ContainsKey(model.Id))
                    {
                        Dictionary<string, ModuleData> records = moduleMap[model.Id];
                        if (records.Count == 0)
                            continue;

                        // The schema definition and the simple model come from the mixed record; the
                        // Sandia and five-parameter models from their own records. Both view models
                        // hold the same Kiva definition, which "save as custom" copies.
                        ModuleData mixed = EquipmentModuleDatabaseReader.GetPVAMixedModule(records);
                        ModuleDefinition kivaModuleDefinition = PvDesignTreeConverter.ModuleDataToKivaModuleeDefinitionType(records, mixed);
                        PvModuleDefinitionViewModel moduleDefinition = new PvModuleDefinitionViewModel(PvDesignTreeConverter.ModuleDataToPvModuleDefinitionType(mixed), kivaModuleDefinition);

                        newManufacturer.Models.Add(new ModuleModelViewModel(model.Name, moduleDefinition, kivaModuleDefinition));
                    }
                }

                if (newManufacturer.Models.Count > 0)
                    _moduleManufacturers.Add(newManufacturer);
            }
        }
    }
}
