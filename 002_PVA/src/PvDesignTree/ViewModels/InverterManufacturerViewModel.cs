/*
 * Holds an inverter manufacturer's name, its inverter model view models, and the model currently
 * selected. Name and SelectedModel raise change notifications. The constructor creates Models
 * empty, and callers fill that same list, with no notification for added items.
 */
using System.Collections.Generic;
using KivaCore.ViewModel;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    public class InverterManufacturerViewModel : ViewModelBase
    {
        private string _name;
        
        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;

                OnPropertyChanged("Name");
            }
        }

        private List<InverterModelViewModel> _models;
        public List<InverterModelViewModel> Models { get { return _models; } }

        private InverterModelViewModel _selectedModel;

        public InverterModelViewModel SelectedModel
        {
            get { return _selectedModel; }
            set
            {
                // A null assignment is ignored without notification, so once a model is chosen the
                // selection cannot be cleared.
                if (value != null)
                {
                    _selectedModel = value;
                    OnPropertyChanged("SelectedModel");
                }
            }
        }

        public InverterManufacturerViewModel(string name)
        {
            _name = name;
            _models = new List<InverterModelViewModel>();
        }
    }
}
