/*
 * Pairs an inverter model name with its definition view model. Its ValueDescription list is
 * derived from that definition.
 */
using System.Collections.Generic;
using KivaCore.ViewModel;
using PVA.ViewModels.SchemaViewModels;

namespace PVA.PvDesignTree.ViewModels
{
    public class InverterModelViewModel : ViewModelBase
    {
        private string _name;
        private PvInverterDefinitionViewModel _inverterDefinition;

        public PvInverterDefinitionViewModel InverterDefinition
        {
            get { return _inverterDefinition; }
            set
            {
                _inverterDefinition = value;
                // ValueDescription is computed from the definition, so bindings on it are told to
                // read it again as well.
                OnPropertyChanged("InverterDefinition");
                OnPropertyChanged("ValueDescription");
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
            // A new list is built from the current definition on every read, and nothing is
            // cached.
            get { return PVA.PvDesignTree.ValueDescription.CreateDescription(InverterDefinition); }
        }

        public InverterModelViewModel(string name)
        {
            // InverterDefinition stays null until it is assigned through the property.
            _name = name;
        }
    }
}
