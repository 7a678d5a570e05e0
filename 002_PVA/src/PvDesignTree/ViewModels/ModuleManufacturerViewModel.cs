/*
 * View models for a manufacturer and its module models. A manufacturer owns a mutable list of
 * models and remembers one selected model. A model carries two definitions and builds four
 * description lists from them on every read. Setting ModuleDefinition tells bindings to re-read
 * all four lists.
 */
using System.Collections.Generic;
using KivaCore.ViewModel;
using PVA.ViewModels.SchemaViewModels;
using KivaCore;
using KivaCore.PvEquipmentDatabase;
using PVA.Utils;

namespace PVA.PvDesignTree.ViewModels
{
    public class ModuleManufacturerViewModel : ViewModelBase
    {
        private string _name;
        private List<ModuleModelViewModel> _models;
        private ModuleModelViewModel _selectedModel;

        #region Properties

        public string Name
        {
            get { return _name; }
            set 
            {
                _name = value; 
                OnPropertyChanged("Name"); 
            }
        }

        public List<ModuleModelViewModel> Models
        {
            // The same list instance for the object's lifetime; items are added to it directly,
            // and adding them raises no change notification.
            get { return _models; }            
        }


        public ModuleModelViewModel SelectedModel
        {
            get { return _selectedModel; }           
            
            set
            { 
                // Null is ignored, so once a model is chosen the selection cannot be cleared
                // through this setter; a list control that deselects keeps the previous model.
                if (value != null)
                {
                    _selectedModel = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
        }

        #endregion

        #region Constructors

        public ModuleManufacturerViewModel(string name)
        {
            _name = name;
            _models = new List<ModuleModelViewModel>();
        }

        #endregion
    }

    public class ModuleModelViewModel : ViewModelBase
    {
        private string _name;

        private PvModuleDefinitionViewModel _moduleDefinition;
        public PvModuleDefinitionViewModel ModuleDefinition
        {
            get { return _moduleDefinition; }
            set
            {
                _moduleDefinition = value;                
                OnPropertyChanged("ModuleDefinition");

                // The three parameter lists are built from KivaModuleDefinition, yet they are
                // notified here as well, so bindings re-read them whenever ModuleDefinition
                // changes.
                OnPropertyChanged("ValueDescription");
 
                OnPropertyChanged("FiveParameterValueDescription");

                OnPropertyChanged("SimpleParameterValueDescription");

                OnPropertyChanged("SandiaParameterValueDescription");
            }
        }

        private ModuleDefinition _kivaModuleDefinition;
        public ModuleDefinition KivaModuleDefinition
        {
            get { return _kivaModuleDefinition; }
            set
            {
                _kivaModuleDefinition = value;
                // Only this property's name is raised, so the parameter lists that read it refresh
                // only on their next read or on a ModuleDefinition change.
                OnPropertyChanged("KivaModuleDefinition");
            }
        }
        public string Name
        {
            get { return _name; }
            set 
            { 
                _name = value;
                OnPropertyChanged("Name");
            }
        }

        public List<ValueDescription> ValueDescription
        {
            get
            {                
                // Builds a new list from the current definition on each read; nothing is cached.
                return PvDesignTree.ValueDescription.CreateDescription(ModuleDefinition);
            }
        }

        public List<ValueDescription> FiveParameterValueDescription
        {
            get
            {  
                return PvDesignTree.ValueDescription.CreateFiveParamDescription(KivaModuleDefinition);
            }
        }

        public List<ValueDescription> SimpleParameterValueDescription
        {
            get
            {                
                return PvDesignTree.ValueDescription.CreateSimpleParamDescription(KivaModuleDefinition);
            }
        }

        public List<ValueDescription> SandiaParameterValueDescription
        {
            get
            {
                return PvDesignTree.ValueDescription.CreateSandiaParamDescription(KivaModuleDefinition);
            }
        }

        public ModuleModelViewModel(string name, PvModuleDefinitionViewModel moduleDefinition, ModuleDefinition kivaModuleDefinition)
        {
            _name = name;
            // Fields are assigned directly, so no change notifications fire during construction.
            _moduleDefinition = moduleDefinition;
            _kivaModuleDefinition = kivaModuleDefinition;            
        }
    }    
}
