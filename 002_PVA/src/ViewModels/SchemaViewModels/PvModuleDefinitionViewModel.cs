/*
 * Wraps a schema module definition for binding. The constructor copies its manufacturer, model, id
 * and parametric data into fields, and each property setter raises a change notification under its
 * own name. ToPvModuleDefinitionType builds a new schema object from the current values.
 * KivaModuleDefinition is held alongside but is not written back by that conversion.
 */
using KivaCore.ViewModel;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.SchemaUtils;

namespace PVA.ViewModels.SchemaViewModels
{
    public class PvModuleDefinitionViewModel : ViewModelBase
    {
        #region Private data members

        private string _manufacturer;
        private string _model;
        private string _id;
        private PvModuleParametricDataViewModel _pvModuleParametricDataViewModel;
        private ModuleDefinition _kivaModuleDefinition;

        #endregion

        #region Constructor

        public PvModuleDefinitionViewModel(PvModuleDefinitionType pvModuleDefinition, ModuleDefinition kivaModuleDefinition)
        {
            _manufacturer = pvModuleDefinition.Manufacturer;
            _model = pvModuleDefinition.Model;
            _id = pvModuleDefinition.id;

            // Missing parametric data is replaced by an empty view model, so ParametricData is
            // non-null after construction.
            if (pvModuleDefinition.ParametricData == null)
            {
                _pvModuleParametricDataViewModel = new PvModuleParametricDataViewModel();
            }
            else
            {
                _pvModuleParametricDataViewModel =
                    new PvModuleParametricDataViewModel(pvModuleDefinition.ParametricData);
            }

            // Assigned through the property, so a change notification is raised from inside the
            // constructor.
            KivaModuleDefinition = kivaModuleDefinition;
        }

        #endregion

        #region Public Accessors

        public ModuleDefinition KivaModuleDefinition
        {
            get { return _kivaModuleDefinition; }
            set { _kivaModuleDefinition = value; OnPropertyChanged("KivaModuleDefinition"); }
        }
        public PvModuleParametricDataViewModel ParametricData
        {
            get { return _pvModuleParametricDataViewModel; }
            set { _pvModuleParametricDataViewModel = value; OnPropertyChanged("ParametricData"); }
        }
        public string Manufacturer
        {
            get { return _manufacturer; }
            set { _manufacturer = value; OnPropertyChanged("Manufacturer"); }
        }
        public string Model
        {
            get { return _model; }
            set { _model = value; OnPropertyChanged("Model"); }
        }
        /// <summary>
        /// Read-only and joined with one space; for example, manufacturer M and model X100 give "M
        /// X100", and a null part becomes empty text.
        /// </summary>
        public override string DisplayName
        {
            get { return Manufacturer + " " + Model; }
        }
        public string Id
        {
            get { return _id; }
            set { _id = value; OnPropertyChanged("Id"); }
        }


        #endregion

        #region Public Methods

        /// <summary>
        /// This method creates an equipment schema's object from the 
        /// information that is in the view model
        /// </summary>
        public PvModuleDefinitionType ToPvModuleDefinitionType()
        {
            // A new object is built on each call. ParametricData must be non-null here, since its
            // own converter supplies the parametric section.
            return new PvModuleDefinitionType
                       {
                           id = Id,
                           Manufacturer = Manufacturer,
                           Model = Model,
                           ParametricData = ParametricData.ToPvModuleParametericDataSetType()
                       };
        }

        #endregion
    }
}
