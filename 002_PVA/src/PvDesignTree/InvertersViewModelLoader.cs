/*
 * Builds a manufacturer-to-model tree of inverter view models from an Inverters source once, in
 * the constructor, and exposes it as InverterManufacturers. FillInverterData groups models by
 * manufacturer id and keeps only models that have a non-empty entry in the inverter map. For each
 * kept model it reduces the entries to one InverterData through GetPVAFilteredInverter and
 * converts that into a PvInverterDefinitionViewModel. A manufacturer is added only if at least one
 * of its models survives.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.Equipment;
using PVA.PvDesignTree.ViewModels;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree
{
    public class InvertersViewModelLoader
    {
        #region Private Members

        private ObservableCollection<InverterManufacturerViewModel> _inverterManufacturers;

        #endregion

        #region Public Members

        public ObservableCollection<InverterManufacturerViewModel> InverterManufacturers
        {
            get
            {
                return _inverterManufacturers;
            }
        }

        #endregion

        #region Constructor

        public InvertersViewModelLoader(Inverters inverters)
        {
            _inverterManufacturers = new ObservableCollection<InverterManufacturerViewModel>();
            FillInverterData(inverters);
        }

        #endregion

        private void FillInverterData(Inverters inverters)
        {
            List<Manufacturer> manufacturers = inverters.GetReadedManufacturers();
            List<Model> models = inverters.GetReadedModels();
            Dictionary<int, Dictionary<string, InverterData>> inverterMap = inverters.GetReadedEquipmentInverterMap();

            foreach (Manufacturer manufacturer in manufacturers)
            {
                // FindAll scans every model once per manufacturer, so the cost grows as
                // manufacturers times models.
                List<Model> modelsForManufacturer = models.FindAll(x => x.ManufacturerId == manufacturer.Id);

                if (modelsForManufacturer.Count == 0)
                    continue;

                InverterManufacturerViewModel newManufacturer = new InverterManufacturerViewModel(manufacturer.Name);

                foreach (Model model in modelsForManufacturer)
                {
                    // Models without a map entry, or with an empty one, are skipped. A
                    // manufacturer whose three models all lack entries is therefore left out
                    // entirely.
                    if (inverterMap.ContainsKey(model.Id))
                    {
                        Dictionary<string, InverterData> rtmList = inverterMap[model.Id];
                        if (rtmList.Count == 0)
                            continue;

                        // The model's string-keyed entries are reduced to the single InverterData
                        // that represents this model.
                        InverterData rtmInverter = EquipmentInverterDatabaseReader.GetPVAFilteredInverter(rtmList);

                        InverterModelViewModel newModel = new InverterModelViewModel(model.Name);
                        newModel.InverterDefinition = new PvInverterDefinitionViewModel(PvDesignTreeConverter.InverterDataToPvInverterDefinitionType(rtmInverter));
                        newManufacturer.Models.Add(newModel);
                    }
                }

                // Found models, adding the manufacturer with in the model set
                if (newManufacturer.Models.Count > 0)
                    _inverterManufacturers.Add(newManufacturer);
            }
        }
    }
}
