/*
 * Wizard page for the array navigator that wraps one PvDesignTreeWizardViewModel built over a PV
 * design view model. Because the constructor is private, instances come only from the two
 * factories. CreateNew starts from an empty PvDesignType with no module definition or measure
 * manager. CreateFrom uses a project setting's design tree and module definition plus the given
 * measure manager. The localized title is looked up on every read.
 */
using PVA.ViewModels.SchemaViewModels;
using KivaCore;
using Lanlevio.SchemaUtils;

namespace PVA.Project.ViewModels
{
    class ProjectArrayNavigatorWizardItemViewModel : ProjectWizardItemViewModel
    {
        #region Membership

        /// <summary>
        /// Set once in the constructor and exposed read-only through PvDesignTreeWizardViewModel.
        /// </summary>
        private readonly PvDesignTreeWizardViewModel _pvDesignTreeWizardViewModel;

        #endregion
         
        #region Static Methods

        public static ProjectArrayNavigatorWizardItemViewModel CreateNew()
        {
            var pvDesignTreeViewModel = new PvDesignViewModel(new PvDesignType(), null);
            var pvDesignTreeWizardViewModel = new PvDesignTreeWizardViewModel(pvDesignTreeViewModel, false, null);
            return new ProjectArrayNavigatorWizardItemViewModel(pvDesignTreeWizardViewModel);
        }

        public static ProjectArrayNavigatorWizardItemViewModel CreateFrom(PvaPcProjectSetting pvaPcProjectSetting, IMeasureManager measureManager)
        {
            // pvaPcProjectSetting is dereferenced here, so passing null throws.
            var pvDesignTreeViewModel = new PvDesignViewModel(pvaPcProjectSetting.PvDesignTree, pvaPcProjectSetting.KivaModuleDefinition);
            var pvDesignTreeWizardViewModel = new PvDesignTreeWizardViewModel(pvDesignTreeViewModel, false, measureManager);
            return new ProjectArrayNavigatorWizardItemViewModel(pvDesignTreeWizardViewModel);
        }

        #endregion

        #region Constructor

        private ProjectArrayNavigatorWizardItemViewModel(PvDesignTreeWizardViewModel pvDesignTreeWizardViewModel)
        {
            _pvDesignTreeWizardViewModel = pvDesignTreeWizardViewModel;
        }

        #endregion

        #region Overrides

        public override string Title
        {
            get { return ManagedLocale.Locale.LoadString(@"PVA:Resources:IDS_ArrayNavigator"); }
        }
        
        #endregion

        #region Properties

        public PvDesignTreeWizardViewModel PvDesignTreeWizardViewModel
        {
            get { return _pvDesignTreeWizardViewModel; }
        }

        #endregion
    }
}
