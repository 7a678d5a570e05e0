/*
 * A wizard page for the project's sensor inputs. Each property reads and writes the Sensors object
 * of the PvaPcProjectSetting passed in, so edits go straight into that shared setting without a
 * separate commit step. Each setter raises a change notification under the view-model property's
 * own name.
 */
using KivaCore;
using ManagedLocale;
using static KivaCore.Physics.PerformanceModel;

namespace PVA.Project.ViewModels
{
    class ProjectSensorsWizardItemViewModel : ProjectWizardItemViewModel
    {
        /// <summary>
        /// Shared with the caller; nothing is copied, so every setter below changes this object.
        /// </summary>
        private PvaPcProjectSetting _setting;

        /// <summary>
        /// CreateFrom and CreateNew both call the same constructor, so the result is the same
        /// whichever one a caller uses.
        /// </summary>
        public static ProjectSensorsWizardItemViewModel CreateFrom(PvaPcProjectSetting pvaPcProjectSetting)
        {
            return new ProjectSensorsWizardItemViewModel(pvaPcProjectSetting);
        }

        public static ProjectSensorsWizardItemViewModel CreateNew(PvaPcProjectSetting pvaPcProjectSetting)
        {
            return new ProjectSensorsWizardItemViewModel(pvaPcProjectSetting);
        }

        public ProjectSensorsWizardItemViewModel(PvaPcProjectSetting setting)
        {
            _setting = setting;
        }

        /// <summary>
        /// The page title is loaded from localized resources each time it is read.
        /// </summary>
        public override string Title
        {
            get
            {
                return Locale.LoadString("PVA:Resources:IDS_ConfigureSensors");
            }
        }

        public InputMethod IrradianceSource
        {
            get
            {
                return _setting.Sensors.IrradianceSource;
            }
            set
            {
                _setting.Sensors.IrradianceSource = value;
                OnPropertyChanged("IrradianceSource");
            }
        }

        public InputMethod TemperatureSource
        {
            get
            {
                return _setting.Sensors.TemperatureSource;
            }
            set
            {
                _setting.Sensors.TemperatureSource = value;
                OnPropertyChanged("TemperatureSource");
            }
        }

        /// <summary>
        /// Bound to Sensors.Irradiance. The notification uses the name "IrradianceManual", so
        /// bindings must use that name and not the underlying field's name.
        /// </summary>
        public double IrradianceManual
        {
            get
            {
                return _setting.Sensors.Irradiance;
            }
            set
            {
                _setting.Sensors.Irradiance = value;
                OnPropertyChanged("IrradianceManual");
            }
        }

        /// <summary>
        /// Maps to Sensors.PvTemperature, so "TemperatureManual" is the module temperature that the
        /// sensors setting stores.
        /// </summary>
        public double TemperatureManual
        {
            get
            {
                return _setting.Sensors.PvTemperature;
            }
            set
            {
                _setting.Sensors.PvTemperature = value;
                OnPropertyChanged("TemperatureManual");
            }
        }



    }
}
