using System.Windows;
using KivaCore.Model;
using PVA.Project.ViewModels;
using PVA.Project.Views;

namespace PVA.Project
{
    /// <summary>
    /// Runs the project wizard.
    /// </summary>
    public static class ProjectSuperWizardManager
    {
        /// <summary>
        /// The new-project wizard: site, sensors and array navigator pages. True when the user
        /// finished it and the project was created (Controller.PvaPcProjectZip is set); the site's
        /// values then become the defaults of the next new project.
        /// </summary>
        public static bool ShowNewProjectDialog(Window owner, IDefaultValueService defaultValueService)
        {
            PvaPcProjectSetting setting = new PvaPcProjectSetting();
            var siteInfo = new ProjectSiteInfoWizardItemViewModel(defaultValueService);
            var sensors = ProjectSensorsWizardItemViewModel.CreateNew(setting);
            var arrayNavigator = ProjectArrayNavigatorWizardItemViewModel.CreateNew();
            var window = new ProjectWizardWindow(new ProjectWizardViewModel(new IProjectWizardItemViewModel[] { siteInfo, sensors, arrayNavigator }));
            window.Owner = owner;
            if (window.ShowDialog() != true)
                return false;

            siteInfo.SaveDefaults();
            return CreateProject(setting, siteInfo, arrayNavigator);
        }
    }
}
