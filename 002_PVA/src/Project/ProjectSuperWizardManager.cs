using System;
using System.Windows;
using KivaCore.Model;
using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;
using ManagedLocale;
using PVA.Project.ViewModels;
using PVA.Project.Views;
using PVA.Utils;
using MessageBox = PVA.Windows.MessageBox;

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

        /// <summary>
        /// The open project's wizard: its sensors and array navigator pages. True when the user
        /// finished it and the project was changed and saved.
        /// </summary>
        public static bool ShowEditProjectDialog(Window owner)
        {
            try
            {
                return EditProject(App.Current.Controller, pages =>
                    {
                        var window = new ProjectWizardWindow(new ProjectWizardViewModel(pages));
                        window.Owner = owner;
                        window.Title = Locale.LoadString("PVA:Resources:IDS_EditProject");
                        return window.ShowDialog() == true;
                    });
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Shows the open project's sensors and array navigator pages (with its measure manager)
        /// over a copy of its setting, so that an unfinished wizard leaves the project as it was.
        /// Finished (show returns true), the sensors, design, module and model go into the project,
        /// the measurements of the nodes the design no longer has are deleted from its file, and
        /// the project is saved.
        /// </summary>
        internal static bool EditProject(Controller controller, Func<IProjectWizardItemViewModel[], bool> show)
        {
            PvaPcProjectSetting setting = controller.PvaPcProjectZip.PvaPcProjectSetting;
            var edited = XmlSerializeHelper.DeserializeFromXml<PvaPcProjectSetting>(XmlSerializeHelper.SerializeToXml(setting), null);
            edited.KivaModuleDefinition = setting.KivaModuleDefinition;
            var arrayNavigator = ProjectArrayNavigatorWizardItemViewModel.CreateFrom(edited, controller.PvaPcProjectZip.MeasureManager);
            if (!show(new IProjectWizardItemViewModel[] { ProjectSensorsWizardItemViewModel.CreateFrom(edited), arrayNavigator }))
                return false;

            setting.Sensors = edited.Sensors;
            FillDesign(setting, arrayNavigator);
            controller.PvaPcProjectZip.MeasureManager.DeleteMeasurementsNotIn(setting.PvDesignTree);
            controller.SaveEditedProject();
            return true;
        }

        /// <summary>
        /// Writes the project the pages describe and opens it; a file that can't be written is
        /// reported and leaves no project created.
        /// </summary>
        private static bool CreateProject(PvaPcProjectSetting setting, ProjectSiteInfoWizardItemViewModel siteInfo, ProjectArrayNavigatorWizardItemViewModel arrayNavigator)
        {
            FillSetting(setting, siteInfo, arrayNavigator);
            try
            {
                App.Current.Controller.CreateProject(setting);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Locale.FormatString("PVA:Resources:IDS_ErrorCreatingProjectFileMessage", setting.FileName, ex.Message),
                    Locale.LoadString("PVA:Resources:IDS_Error"), MessageBox.ButtonStyle.Ok, MessageBox.MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The site page's values and the array page's design and module go into the setting (the
        /// sensors page writes into it itself), with the model the module has data for.
        /// </summary>
        internal static void FillSetting(PvaPcProjectSetting setting, ProjectSiteInfoWizardItemViewModel siteInfo, ProjectArrayNavigatorWizardItemViewModel arrayNavigator)
        {
            setting.FileName = siteInfo.FileName;
            setting.Notes = siteInfo.Notes;
            setting.Latitude = siteInfo.Latitude;
            setting.Longitude = siteInfo.Longitude;
            setting.TimeZone = siteInfo.TimeZone;
            setting.Tilt = siteInfo.Tilt;
            setting.Azimuth = siteInfo.Azimuth;
            setting.Elevation = siteInfo.Elevation;
            FillDesign(setting, arrayNavigator);
        }

        /// <summary>
        /// The array page's design and module go into the setting, with the model the module has
        /// data for.
        /// </summary>
        private static void FillDesign(PvaPcProjectSetting setting, ProjectArrayNavigatorWizardItemViewModel arrayNavigator)
        {
            PvDesignTreeWizardViewModel pvDesignTree = arrayNavigator.PvDesignTreeWizardViewModel;
            setting.PvDesignTree = pvDesignTree.GetPvDesignType();
            setting.KivaModuleDefinition = pvDesignTree.PvDesignViewModel.ModuleDefinition.KivaModuleDefinition;
            setting.MeasureModel = GetMeasureModel(setting.KivaModuleDefinition);
        }

        /// <summary>
        /// The first module model, in the order of PerformanceModel.Model, the module has values
        /// for (as the module's view shows them); None for a module without any.
        /// </summary>
        private static PerformanceModel.Model GetMeasureModel(ModuleDefinition module)
        {
            if (module == null)
                return PerformanceModel.Model.None;
            if (module.SandiaDefinition != null && module.SandiaDefinition.HasAtLeastOneNotNullValue())
                return PerformanceModel.Model.Sandia;
            if (module.FiveParameterDefinition != null && module.FiveParameterDefinition.HasAtLeastOneNotNullValue())
                return PerformanceModel.Model.FiveParameter;
            if (module.SimpleDefinition != null && module.SimpleDefinition.HasAtLeastOneNotNullValue())
                return PerformanceModel.Model.Simple;
            return PerformanceModel.Model.None;
        }
    }
}
