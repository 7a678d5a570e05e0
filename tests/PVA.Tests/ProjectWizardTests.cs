/*
 * Tests the project wizard's site page, the wizard's paging, building a project from finished
 * pages, and the numeric keypad. Defaults is an in-memory IDefaultValueService that counts Save
 * calls, and PlainPage is a page with only a title. The site page starts from those defaults,
 * takes values from the roof tool, validates each field and gates Next. ProjectWizardViewModel
 * only moves past pages that allow Next. ProjectSuperWizardManager.FillSetting turns the pages
 * into a PvaPcProjectSetting, a Controller creates that project on disk, and the recent projects
 * in the user settings are restored afterwards.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Threading;
using KivaCore.Model;
using KivaCore.Physics;
using KivaCore.PvEquipmentDatabase;
using Lanlevio.SchemaUtils;
using PVA.Project;
using PVA.Project.ViewModels;
using PVA.Project.Views;
using PVA.Utils;
using PVA.ViewModels.SchemaViewModels;
using Xunit;
using Settings = PVA.Properties.Settings;
using Site = PVA.Project.ViewModels.ProjectSiteInfoWizardItemViewModel;

namespace PVA.Tests
{
    /// <summary>
    /// Shares the user settings collection because the finishing test writes Settings.Default.
    /// </summary>
    [Collection("User settings")]
    public class ProjectWizardTests
    {
        private class Defaults : IDefaultValueService
        {
            public double? LastLatitude { get; set; }
            public double? LastLongitude { get; set; }
            public double? LastElevation { get; set; }
            public double? LastTilt { get; set; }
            public double? LastAzimuth { get; set; }
            /// <summary>
            /// Counts Save calls, so a test can check that defaults are saved exactly once.
            /// </summary>
            public int Saved;

            public void Save()
            {
                Saved++;
            }
        }

        /// <summary>
        /// Has no fields of its own, so whether it is enabled depends only on the pages before it.
        /// </summary>
        private class PlainPage : ProjectWizardItemViewModel
        {
            public override string Title
            {
                get { return "plain"; }
            }
        }

        /// <summary>
        /// A path with both a folder and a name, which passes the site page's file name check.
        /// </summary>
        private static readonly string ProjectFile = Path.Combine(Path.GetTempPath(), "Rooftop.pvaproj");

        [Fact]
        public void SitePageStartsFromTheLastValuesAndTheRoofToolAndSavesThemAsDefaults()
        {
            var defaults = new Defaults { LastLatitude = 47.5, LastLongitude = -122.25, LastElevation = 20, LastTilt = 30, LastAzimuth = 180 };
            var site = new Site(defaults) { FileName = ProjectFile, Notes = "south roof" };
            // Each field starts from its Last value, and once a file name is set Next is enabled.
            Assert.Equal(new double?[] { 47.5, -122.25, 20, 30, 180 }, new[] { site.Latitude, site.Longitude, site.Elevation, site.Tilt, site.Azimuth });
            Assert.True(site.IsNextEnabled);

            // what the roof tool window hands over after OK (stubs/roof-tool's format)
            var state = XmlSerializeHelper.DeserializeFromXml<RoofMeasurementToolStateType>(
                "<RoofMeasurementToolState><MapView><CenterLocation><Latitude>37.123456789</Latitude><Longitude>-105.987654321</Longitude></CenterLocation></MapView></RoofMeasurementToolState>", null);
            var result = XmlSerializeHelper.DeserializeFromXml<CpfWrappedRectangleRoofResultsType>(
                "<CpfWrappedRectangleRoofResults><Tilt>22.5</Tilt><Azimuth>165</Azimuth><Area>90.07</Area></CpfWrappedRectangleRoofResults>", null);
            // The position comes from the map center, tilt and azimuth from the roof result, and
            // the elevation from the argument. The area is not asserted.
            site.ApplyRoofMeasurement(state, result, 1750);
            // Coordinates are cut to six decimals rather than rounded: 37.123456789 gives
            // 37.123456, where rounding would give 37.123457.
            Assert.Equal(new double?[] { 37.123456, -105.987654, 1750, 22.5, 165 }, new[] { site.Latitude, site.Longitude, site.Elevation, site.Tilt, site.Azimuth });

            site.Tilt = 10;
            // SaveDefaults copies the current values, including the tilt changed after the roof
            // tool, and calls Save once.
            site.SaveDefaults();
            Assert.Equal(new double?[] { 37.123456, -105.987654, 1750, 10, 165 },
                new[] { defaults.LastLatitude, defaults.LastLongitude, defaults.LastElevation, defaults.LastTilt, defaults.LastAzimuth });
            Assert.Equal(1, defaults.Saved);
        }

        [Fact]
        public void SitePageMarksEachMissingOrOutOfRangeFieldAndHoldsNextBack()
        {
            var site = new Site(new Defaults());
            // Without defaults every field is invalid, the file name included.
            Assert.False(site.IsNextEnabled);
            foreach (int field in new[] { Site.FileNameField, Site.LatitudeField, Site.LongitudeField, Site.ElevationField, Site.TiltField, Site.AzimuthField })
                Assert.False(site.WizardError.IsValid(field));

            site.FileName = ProjectFile;
            // At the boundaries, latitude −90, longitude 180, tilt 0 and azimuth 360 all pass, and
            // a negative elevation is accepted.
            site.Latitude = -90;
            site.Longitude = 180;
            site.Elevation = -3;
            site.Tilt = 0;
            site.Azimuth = 360;
            Assert.True(site.IsNextEnabled);

            // Latitude 90.5 and tilt 91 sit just past their limits. Each field is checked on its
            // own, so azimuth stays valid.
            site.Latitude = 90.5;
            site.Tilt = 91;
            Assert.False(site.WizardError.IsValid(Site.LatitudeField));
            Assert.False(site.WizardError.IsValid(Site.TiltField));
            Assert.True(site.WizardError.IsValid(Site.AzimuthField));
            Assert.False(site.IsNextEnabled);

            site.Latitude = 10;
            site.Tilt = 10;
            // A bare name with no folder fails, and so does a folder with no name.
            site.FileName = "Rooftop.pvaproj"; // no folder
            Assert.False(site.WizardError.IsValid(Site.FileNameField));
            site.FileName = Path.GetTempPath();  // no name
            Assert.False(site.IsNextEnabled);
        }

        [Fact]
        public void WizardReachesAPageOnlyWhenThePagesBeforeItAllowNext()
        {
            var site = new Site(new Defaults { LastLatitude = 1, LastLongitude = 2, LastElevation = 3, LastTilt = 4, LastAzimuth = 5 });
            var last = new PlainPage();
            // The first page is selected at the start, and the last page stays disabled while the
            // site page lacks a file name.
            var wizard = new ProjectWizardViewModel(new IProjectWizardItemViewModel[] { site, last });
            Assert.Same(site, wizard.SelectedPage);
            Assert.True(site.IsSelected);
            Assert.False(last.IsEnabled);
            Assert.False(wizard.CanMoveNext);
            // Neither MoveNext nor selecting the disabled page leaves the site page.
            wizard.MoveNext();
            wizard.SelectedPage = last;
            Assert.Same(site, wizard.SelectedPage);

            site.FileName = ProjectFile;
            // The file name alone completes the site page, because the other fields came from the
            // defaults, and this enables the last page.
            Assert.True(last.IsEnabled);
            Assert.False(wizard.CanFinish);
            wizard.MoveNext();
            Assert.Same(last, wizard.SelectedPage);
            Assert.True(last.IsSelected);
            Assert.False(site.IsSelected);
            // Finish is possible only on the last page, which has no next page.
            Assert.True(wizard.CanFinish);
            Assert.False(wizard.CanMoveNext);

            wizard.MoveBack();
            // Clearing a field on an earlier page disables the pages after it again.
            site.Latitude = null;
            Assert.False(last.IsEnabled);
            Assert.False(wizard.CanMoveNext);
        }

        [Fact]
        public void FinishedPagesGiveTheSettingOfTheProjectTheControllerCreates()
        {
            StringCollection recentProjects = Settings.Default.RecentProjects;
            // A unique name with the project extension, because this test really creates the file.
            string file = Path.Combine(Path.GetTempPath(), "PvaWizard" + Guid.NewGuid().ToString("N") + PvaPcProjectZip.FileExtension);
            try
            {
                var site = new Site(new Defaults { LastLatitude = 47.5, LastLongitude = -122.25, LastElevation = 20, LastTilt = 30, LastAzimuth = 180 }) { FileName = file, Notes = "south roof" };
                var setting = new PvaPcProjectSetting();
                var sensors = ProjectSensorsWizardItemViewModel.CreateNew(setting);
                sensors.IrradianceSource = PerformanceModel.InputMethod.Manual;
                sensors.IrradianceManual = 850;
                var array = ProjectArrayNavigatorWizardItemViewModel.CreateNew();

                // No module picked: the placeholder has no model
                var blank = new PvaPcProjectSetting();
                // With no module chosen, the setting's model is None.
                ProjectSuperWizardManager.FillSetting(blank, site, array);
                Assert.Equal(PerformanceModel.Model.None, blank.MeasureModel);

                // ChangeModuleDefinitionCommand, OK on a module with five-parameter and simple data;
                // AutoConfigCommand, OK: one inverter with two strings of four modules
                PvDesignTreeWizardViewModel tree = array.PvDesignTreeWizardViewModel;
                var module = new PvModuleDefinitionViewModel(new PvModuleDefinitionType { id = "M1", Manufacturer = "Helios Solar", Model = "HS-60" },
                    new ModuleDefinition { Manufacturer = "Helios Solar", Model = "HS-60", SandiaDefinition = new ModuleDefinition.SandiaModuleDefinition(),
                                           FiveParameterDefinition = new ModuleDefinition.FiveParameterModuleDefinition { IScRef = 9.5 },
                                           SimpleDefinition = new ModuleDefinition.SimpleModuleDefinition { PMaxRef = 270 } });
                tree.LoadModuleViewModel.DefaultModuleDefinition = module;
                tree.PvDesignViewModel.ChangeModuleDefinition(module);
                // The design type is built from the default module and an inverter with one
                // tracker and one DC input.
                tree.LoadNewPvDesignViewModel(PvDesignTreeWizardViewModel.CreatePvDesignType(false, 1, 0, 2, 4, tree.LoadModuleViewModel.DefaultModuleDefinition,
                    new PvInverterDefinitionViewModel("Volta", "V5", "V5") { ParametricData = { NumberMppTrackers = 1, NumberInputsDc = 1 } }));

                ProjectSuperWizardManager.FillSetting(setting, site, array);
                var controller = new Controller();
                controller.CreateProject(setting);
                PvaPcProjectSetting created = controller.PvaPcProjectZip.PvaPcProjectSetting;
                Assert.True(File.Exists(file));
                // The model comes out FiveParameter, not Sandia, whose definition is empty. The
                // time zone is the local one.
                Assert.Equal(new object[] { "south roof", 47.5, -122.25, 20.0, 30.0, 180.0, TimeZoneInfo.Local, PerformanceModel.Model.FiveParameter, PerformanceModel.InputMethod.Manual, 850.0 },
                    new object[] { created.Notes, created.Latitude, created.Longitude, created.Elevation, created.Tilt, created.Azimuth, created.TimeZone, created.MeasureModel, created.Sensors.IrradianceSource, created.Sensors.Irradiance });
                Assert.Equal("M1", created.PvDesignTree.ModuleDefinitions[0].id);
                Assert.Equal(2, new PvDesignViewModel(created.PvDesignTree, null).PvInverters[0].PowerPointTrackers[0].DcInputs[0].DcSources.Count);
                // The controller's system settings hold the very same module definition and
                // sensors objects, and SolPos takes the site's longitude.
                Assert.Same(module.KivaModuleDefinition, controller.SystemSettings.Design.Module);
                Assert.Same(created.Sensors, controller.SystemSettings.Sensors);
                Assert.Equal(-122.25, controller.SolPos.Longitude);
            }
            finally
            {
                // Restored even when an assertion fails, because Settings.Default is shared with
                // other tests.
                Settings.Default.RecentProjects = recentProjects;
                Settings.Default.Save();
                File.Delete(file);
            }
        }

        [Fact]
        public void KeypadKeepsTheSignApartAndCutsOnlyWhatIsOutOfRangeOrTooLong()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // Invariant culture makes "." the decimal separator, as the strings below use.
                Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
                // Value holds only the magnitude. A negative start checks the second radio, and
                // the first radio gives a positive sign.
                var latitude = new EnterLatitudeViewModel(true, -33.5);
                Assert.Equal("33.5", latitude.Value);
                Assert.True(latitude.IsRadio2Checked);
                Assert.Equal(-33.5, latitude.GetLocation());
                latitude.IsRadio1Checked = true;
                Assert.Equal(33.5, latitude.GetLocation());

                // With true the limit is 90 and with false it is 180. Larger entries are clamped,
                // malformed ones emptied, and fractions cut to six digits.
                Assert.Equal("90", latitude.CheckMinMax("95"));
                Assert.Equal("180", new EnterLatitudeViewModel(false, null).CheckMinMax("181"));
                Assert.Equal("", latitude.CheckMinMax("1.2.3"));
                Assert.Equal("12.123456", latitude.CheckMinMax("12.1234567"));
                // a zero typed after a non-zero fraction stays, so 12.501 can be keyed in
                Assert.Equal("12.50", latitude.CheckMinMax("12.50"));
                Assert.Equal("12.501", latitude.CheckMinMax("12.501"));

                latitude.Value = "12.501";
                latitude.IsRadio1Checked = false;
                Assert.Equal(-12.501, latitude.GetLocation());
                // With no starting value there is no location.
                Assert.Null(new EnterLatitudeViewModel(false, null).GetLocation());
            }
            finally
            {
                // Restores the culture for later tests on this thread.
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
