/*
 * View model for an inverter definition, filled either from plain strings or from a schema
 * PvInverterDefinitionType. ToPvInverterDefinitionType writes it back to a new schema object, and
 * DeepClone chains that conversion with the schema constructor. Setters raise change
 * notifications, and Manufacturer and Model also refresh the derived DisplayName.
 */
using KivaCore.ViewModel;

namespace PVA.ViewModels.SchemaViewModels
{
    public class PvInverterDefinitionViewModel : ViewModelBase
    {
        /// <summary>
        /// Names of the extra attributes read from and written back to the schema object's AnyAttr
        /// list; reading and writing must use the same names.
        /// </summary>
        public const string DescriptionAttributeName = "description";
        public const string CustomFileNameAttributeName = "customFileName";

        private string _descriptionAttribute;
        private string _customFileNameAttribute;
        private string _manufacturer;
        private string _model;
        private string _id;
        private PvInverterParametricDataViewModel _pvInverterParametricDataViewModel;

        /// <summary>
        /// Leaves both attribute strings null and starts with an empty parametric data view model.
        /// </summary>
        public PvInverterDefinitionViewModel(string manufacturer, string model, string id)
        {
            _manufacturer = manufacturer;
            _model = model;
            _id = id;
            _pvInverterParametricDataViewModel = new PvInverterParametricDataViewModel();
        }

        public PvInverterDefinitionViewModel(Lanlevio.SchemaUtils.PvInverterDefinitionType pvInverterDefinition)
        {
            _manufacturer = pvInverterDefinition.Manufacturer;
            _model = pvInverterDefinition.Model;
            _id = pvInverterDefinition.id;
            // Pulls the two extra attributes out of AnyAttr by name; the definition object itself
            // is not stored in any field of this view model.
            _descriptionAttribute = KivaCore.Utils.Utils.GetAttribute(pvInverterDefinition.AnyAttr, DescriptionAttributeName);
            _customFileNameAttribute = KivaCore.Utils.Utils.GetAttribute(pvInverterDefinition.AnyAttr, CustomFileNameAttributeName);
            // A definition without parametric data still gets an empty view model, so
            // ParametricData is non-null after either constructor.
            if (pvInverterDefinition.ParametricData == null)
            {
                _pvInverterParametricDataViewModel = new PvInverterParametricDataViewModel();
            }
            else
            {
                _pvInverterParametricDataViewModel = new PvInverterParametricDataViewModel(pvInverterDefinition.ParametricData);
            }
        }

        public PvInverterParametricDataViewModel ParametricData
        {
            get { return _pvInverterParametricDataViewModel; }
            set
            {
                _pvInverterParametricDataViewModel = value;
                OnPropertyChanged("ParametricData");
            }
        }

        public string DescriptionAttribute
        {
            get { return _descriptionAttribute; }
            set
            {
                _descriptionAttribute = value;
                OnPropertyChanged("DescriptionAttribute");
            }
        }

        public string CustomFileNameAttribute
        {
            get { return _customFileNameAttribute; }
            set
            {
                _customFileNameAttribute = value;
                OnPropertyChanged("CustomFileNameAttribute");
            }
        }

        public string Manufacturer
        {
            get { return _manufacturer; }
            set
            {
                _manufacturer = value;
                OnPropertyChanged("Manufacturer");
                OnPropertyChanged("DisplayName");
            }
        }

        public string Model
        {
            get { return _model; }
            set
            {
                _model = value;
                OnPropertyChanged("Model");
                OnPropertyChanged("DisplayName");
            }
        }

        /// <summary>
        /// Recomputed on every read; a null part counts as empty, so a null model gives the
        /// manufacturer followed by a space.
        /// </summary>
        public override string DisplayName
        {
            get { return Manufacturer + " " + Model; }
        }

        public string Id
        {
            get { return _id; }
            set
            {
                _id = value;
                OnPropertyChanged("Id");
            }
        }

        /// <summary>
        /// Copies by a round trip through the schema type: the clone's fields and attributes come
        /// from a freshly built definition, and its constructor gives it its own parametric data
        /// view model.
        /// </summary>
        public PvInverterDefinitionViewModel DeepClone()
        {
            var inverterDefinitionType = ToPvInverterDefinitionType();
            var clone = new PvInverterDefinitionViewModel(inverterDefinitionType);
            return clone;
        }

        /// <summary>
        /// ParametricData must be non-null, since its conversion is called without a check.
        /// </summary>
        public Lanlevio.SchemaUtils.PvInverterDefinitionType ToPvInverterDefinitionType()
        {
            var inverterDefinitionType = new Lanlevio.SchemaUtils.PvInverterDefinitionType()
            {
                id = Id,
                Manufacturer = Manufacturer,
                Model = Model,
                ParametricData = ParametricData.ToPvInverterParametricDataSetType()
            };
            // Each call returns a list with the named attribute set, and the next call starts from
            // that list, so the description goes in first and the custom file name second.
            inverterDefinitionType.AnyAttr = KivaCore.Utils.Utils.GetNewAttributeList(inverterDefinitionType.AnyAttr, DescriptionAttributeName, _descriptionAttribute);
            inverterDefinitionType.AnyAttr = KivaCore.Utils.Utils.GetNewAttributeList(inverterDefinitionType.AnyAttr, CustomFileNameAttributeName, _customFileNameAttribute);
            return inverterDefinitionType;
        }
    }
}
