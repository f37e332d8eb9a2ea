/*
 * End-to-end tests of the settings menu, run against the whole mobile app inside AppHost. Each
 * test starts from Settings.Open, which logs in, waits for live readings, selects the controller
 * it needs and taps the dashboard's gear. The test then acts through view models, toolbar items
 * and list rows. It waits with RunUntil or WaitFor, and checks the result both on screen and in
 * the cloud's copy of the controller, read back with Settings.Stored. The classes share one xUnit
 * collection, so they never run in parallel. Each class has its own CloudFixture, shared by that
 * class's tests.
 */
using System;
using System.Linq;
using Android.Host;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.Views;
using Elnorex.Mobile.Areas.Settings.Models;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Forms;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Operational;
using Xamarin.Forms;
using Xunit;
using App = Elnorex.Mobile.App;

namespace Elnorex.Tests
{
    /// <summary>The settings menu, reached from the dashboard's gear: profile, modules, recipes, motor controls, preferences, help.</summary>
    [Collection(AppHost.Collection)]
    public class SettingsJobTests : IClassFixture<CloudFixture>
    {
        [Fact]
        public void TheProfileIsSavedAndTheFirmwareIsUpToDate()
        {
            // Disposing the AppHost at the end of the using block ends this test's run of the app.
            using (var app = Settings.Open())
            {
                // Choose taps the menu row and waits for the page; the page's BindingContext is
                // the profile's view model.
                var profile = (ControllerProfileViewModel)app.Choose<ControllerProfilePage>("Controller Profile").BindingContext;
                // The default controller's firmware is current, so no update command is offered.
                Assert.Equal("Firmware is up to date", profile.FirmwareUpdateMessage);
                Assert.Null(profile.UpdateFirmwareCommand);
                // the cloud refuses an empty name: the user is told so and the profile stays open
                profile.DeviceName = "";
                app.TapToolbar("Save");
                // The second argument names what is being waited for, so a timeout can report it.
                app.RunUntil(() => app.Alerts.Any(a => a.Contains("The Name field is required.")), "the cloud's refusal");
                // The refusal must leave the user on the profile page, with the edits still open.
                Assert.IsType<ControllerProfilePage>(AndroidHostRuntime.CurrentPage);
                profile.DeviceName = "Bloom Room";
                profile.ShutdownTemperature = 90;
                // The second save has a valid name and a shutdown temperature of 90; on success
                // the app goes back to the menu.
                app.TapToolbar("Save");
                app.WaitFor<SettingsMenuPage>();

                var stored = Settings.Stored(app);
                Assert.Equal("Bloom Room", stored.Name);
                Assert.Equal(90m, stored.ShutdownTemperature);
                // The rename must reach the app's controller list as well as the cloud.
                Assert.Contains(App.ApplicationService.Controllers, c => c.Name == "Bloom Room");
            }
        }

        [Fact]
        public void ANewModuleFoundByTheControllerIsRegistered()
        {
            using (var app = Settings.Open())
            {
                var modulesPage = app.Choose<ModulesPage>("Configure Modules");
                // The ModulesView's view model holds the list that the final assertions check.
                var modules = AppHost.Views(modulesPage).OfType<ModulesView>().Single().ViewModel;
                // The add button is the modules page's only toolbar item.
                app.TapToolbar(modulesPage.ToolbarItems.Single());
                var register = app.WaitFor<RegisterModulesPage>();
                var list = AppHost.Views(register).OfType<NoSeparatorsListView>().Single();
                var found = (RegisterModulesViewModel)register.BindingContext;
                // until the app has connected to the controllers it finds nothing: the user pulls the list to refresh it
                app.RunUntil(() => list.ItemsSource?.Cast<RegisterModuleView>().Any(v => v.NewModule != null) == true
                    || !found.IsRefreshing && !found.IsLoading && found.RefreshNewModulesCommand.Execute().IsFaulted, "the new module in the list");
                // The row is picked by the serial number the controller reports, in upper case.
                Settings.TapRow(list, list.ItemsSource.Cast<RegisterModuleView>().Single(v => v.NewModule?.sn == "EM300412"));
                // "Register Selected" is a tappable labelled row, not a toolbar item, so its
                // TapCommand is run directly.
                AppHost.Views(register).OfType<LabeledLabel>().Single(l => l.Title == "Register Selected").TapCommand.Execute(null);

                app.WaitFor<ModuleDetailsPage>();
                Assert.Contains(modules.Modules, m => m.Module.SerialNumber == "EM300412");
                var stored = Settings.Stored(app);
                // Registration has to store the module with the product type that matches its
                // serial.
                Assert.Contains(stored.Modules, m => m.SerialNumber == "EM300412" && m.ProductType == ProductType.EnvironmentModule);
            }
        }

        [Fact]
        public void ASubModuleIsLinkedByItsSerialNumberAndUnlinked()
        {
            using (var app = Settings.Open(Settings.VegRoom))
            {
                var modules = AppHost.Views(app.Choose<ModulesPage>("Configure Modules")).OfType<ModulesView>().Single().ViewModel;
                // SelectCommand opens the module's details page.
                modules.Modules.Single(m => m.Module.Name == "Dehumidifier Link").SelectCommand.Execute(null);
                var page = app.WaitFor<ModuleDetailsPage>();
                var details = (ModuleDetailsViewModel)page.BindingContext;
                // Linking starts the scan page, where the serial is typed by hand.
                details.LinkModuleCommand.Execute();

                // The serial is typed in lower case. The check below expects "TH400918", so the
                // stored serial is in upper case.
                Settings.EnterManually(app, "th400918");
                // After the entry the app has to return to this same details page.
                app.RunUntil(() => AndroidHostRuntime.CurrentPage == page, "the way back to the module");
                app.RunUntil(() => details.LinkedModules?.Any(l => l.SerialNumber == "TH400918") == true, "the linked module on the page");

                // The one link that was just made is removed again.
                details.LinkedModules.Single().DeleteCommand.Execute();
                app.RunUntil(() => details.LinkedModules?.Any() == false, "the link to go");
                var stored = Settings.Stored(app);
                // The cloud must hold no links for the module once the link is removed.
                Assert.Empty(stored.Modules.Single(m => m.Name == "Dehumidifier Link").LinkedModules);
            }
        }

        [Fact]
        public void TheOfflineAlertsOfALinkModuleAreSaved()
        {
            using (var app = Settings.Open(Settings.VegRoom))
            {
                var modules = AppHost.Views(app.Choose<ModulesPage>("Configure Modules")).OfType<ModulesView>().Single().ViewModel;
                modules.Modules.Single(m => m.Module.Name == "Dehumidifier Link").SelectCommand.Execute(null);
                var details = (ModuleDetailsViewModel)app.WaitFor<ModuleDetailsPage>().BindingContext;
                // only the offline alerts switched: on if they were off, off if they were on
                var wanted = !details.EnableOfflineAlerts;
                details.EnableOfflineAlerts = wanted;
                app.TapToolbar("Save");
                app.WaitFor<ModulesPage>();
                // A save that succeeds raises no alert.
                Assert.Empty(app.Alerts);
                Assert.Equal(wanted, Settings.Stored(app).Modules.Single(m => m.Name == "Dehumidifier Link").EnableOfflineAlerts);
            }
        }

        [Fact]
        public void AnAggregateModuleIsCreated()
        {
            using (var app = Settings.Open(Settings.VegRoom))
            {
                var modules = AppHost.Views(app.Choose<ModulesPage>("Configure Modules")).OfType<ModulesView>().Single().ViewModel;
                // Selecting the first canopy sensor opens its details, where the aggregate is
                // created.
                modules.Modules.Single(m => m.Name == "Canopy Sensor").SelectCommand.Execute(null);
                var details = (ModuleDetailsViewModel)app.WaitFor<ModuleDetailsPage>().BindingContext;
                details.CreateAggregateModuleCommand.Execute();
                var create = (CreateAggregateModuleViewModel)app.WaitFor<CreateAggregateModulePage>().BindingContext;
                create.Name = "Canopy Average";
                app.TapToolbar("Save");

                // The new aggregate must appear in the module list, and the cloud must store it as
                // an aggregate canopy module.
                app.RunUntil(() => modules.Modules.Any(m => m.Name == "Canopy Average"), "the aggregate module in the list");
                var stored = Settings.Stored(app);
                Assert.Contains(stored.Modules, m => m.Name == "Canopy Average" && m.IsAggregate && m.ProductType == ProductType.CanopyModule);

                // the Canopy Sensor joins it (chosen for it already), then the Canopy Sensor 2
                app.WaitFor<ModuleDetailsPage>();
                // Back on the first sensor's details, the new aggregate is already chosen, so
                // saving joins the sensor to it.
                Assert.Equal("Canopy Average", details.SelectedAggregateModule.Name);
                app.TapToolbar("Save");
                app.WaitFor<ModulesPage>();
                modules.Modules.Single(m => m.Name == "Canopy Sensor 2").SelectCommand.Execute(null);
                details = (ModuleDetailsViewModel)app.WaitFor<ModuleDetailsPage>().BindingContext;
                // The second sensor is joined by picking the aggregate from its details' list.
                details.SelectedAggregateModule = details.AggregateModules.Single(m => m.Name == "Canopy Average");
                app.TapToolbar("Save");
                app.WaitFor<ModulesPage>();
                // Two back presses leave the modules page and then the settings menu, ending on
                // the dashboard.
                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<SettingsMenuPage>();
                Application.Current.MainPage.SendBackButtonPressed();
                // the dashboard shows the aggregate reading their average: the seed's 40 % and 60 % humidity, drifting by up to 4 %
                Assert.InRange(DashboardJobTests.Reading(app, "Canopy Humidity", "Canopy Average"), 48m, 52m);
            }
        }

        [Fact]
        public void ADosingRecipeIsAddedEditedAndDeleted()
        {
            using (var app = Settings.Open(Settings.VegRoom))
            {
                var recipes = app.Choose<DosingRecipesPage>("Dosing Recipes");
                var list = AppHost.Views(recipes).OfType<NoSeparatorsListView>().Single();
                // The seed has exactly one dosing recipe.
                Assert.Equal(new[] { "Veg Week 1" }, list.ItemsSource.Cast<Elnorex.Models.Api.DosingRecipeResponse>().Select(r => r.Name));

                // The add button is the recipes page's only toolbar item.
                app.TapToolbar(recipes.ToolbarItems.Single());
                var recipe = (DosingRecipeDetailsViewModel)app.WaitFor<DosingRecipeDetailsPage>().BindingContext;
                recipe.Name = "Veg Week 2";
                // Each part is both marked selected and added to SelectedDevices, at 2 ml per
                // gallon.
                foreach (var part in recipe.Devices.Where(d => d.Device.Name == "Part A" || d.Device.Name == "Part B"))
                {
                    part.IsSelected = true;
                    recipe.SelectedDevices.Add(part);
                    part.MillilitersPerGallon = 2m;
                }
                // The TDS target is entered as text, as the user would type it, and has to be
                // stored as 900.
                recipe.EnableTargetTDS = true;
                recipe.TargetTdsText = "900";
                app.TapToolbar("Save");
                // The list has to show the new recipe before the test waits to be back on the
                // recipes page.
                app.RunUntil(() => list.ItemsSource.Cast<Elnorex.Models.Api.DosingRecipeResponse>().Any(r => r.Name == "Veg Week 2"), "the new recipe in the list");
                app.WaitFor<DosingRecipesPage>();

                Settings.TapRow(list, list.ItemsSource.Cast<Elnorex.Models.Api.DosingRecipeResponse>().Single(r => r.Name == "Veg Week 2"));
                recipe = (DosingRecipeDetailsViewModel)app.WaitFor<DosingRecipeDetailsPage>().BindingContext;
                // Reopening shows both parts that were saved.
                Assert.Equal(2, recipe.SelectedDevices.Count);
                recipe.SelectedDevices.Single(d => d.Device.Name == "Part A").MillilitersPerGallon = 3.5m;
                app.TapToolbar("Save");
                app.WaitFor<DosingRecipesPage>();
                var stored = Settings.Stored(app).DosingRecipes.Single(r => r.Name == "Veg Week 2");
                Assert.Equal(900m, stored.TargetTds);
                // The stored scale factor is 1.
                Assert.Equal(1m, stored.ScaleFactor);
                Assert.Contains(stored.Parts, p => p.MillilitersPerGallon == 3.5m);

                Settings.TapRow(list, list.ItemsSource.Cast<Elnorex.Models.Api.DosingRecipeResponse>().Single(r => r.Name == "Veg Week 2"));
                app.WaitFor<DosingRecipeDetailsPage>();
                // The reply "Yes" is given before the Delete tap that asks for confirmation.
                app.Answer("Yes");
                app.TapToolbar("Delete");
                app.WaitFor<DosingRecipesPage>();
                app.RunUntil(() => list.ItemsSource.Cast<Elnorex.Models.Api.DosingRecipeResponse>().All(r => r.Name != "Veg Week 2"), "the recipe to leave the list");
                var container = Settings.Stored(app);
                // Only the seeded recipe remains, both in the cloud and in the list.
                Assert.Equal(new[] { "Veg Week 1" }, container.DosingRecipes.Select(r => r.Name));
            }
        }

        [Fact]
        public void AMotorControlIsCreatedAndDeleted()
        {
            using (var app = Settings.Open(Settings.VegRoom))
            {
                var page = app.Choose<MotorControlsPage>("Motor Controls");
                var list = AppHost.Views(page).OfType<NoSeparatorsListView>().Single();
                app.TapToolbar(page.ToolbarItems.Single());
                var motor = (MotorControlDetailsViewModel)app.WaitFor<MotorControlDetailsPage>().BindingContext;
                motor.Name = "Roof Vent";
                // The opening and closing devices are picked by name from the view model's own
                // device list, with runs of 40 and 45 seconds.
                motor.OpenDevice = motor.Devices.Single(d => d.Name == "Vent Open");
                motor.OpenDuration = TimeSpan.FromSeconds(40);
                motor.CloseDevice = motor.Devices.Single(d => d.Name == "Vent Close");
                motor.CloseDuration = TimeSpan.FromSeconds(45);
                app.TapToolbar("Save");
                // Waits until the list has a row and the app is back on the motor controls page.
                app.RunUntil(() => list.ItemsSource?.Cast<object>().Any() == true && AndroidHostRuntime.CurrentPage == page, "the motor control in the list");
                var stored = Settings.Stored(app);
                // The motor control is stored as a module named after it, holding the durations.
                var module = stored.Modules.Single(m => m.Name == "Roof Vent");
                Assert.Equal(TimeSpan.FromSeconds(45), module.MotorControl.CloseDuration);

                Settings.TapRow(list, list.ItemsSource.Cast<object>().Single());
                var details = app.WaitFor<MotorControlDetailsPage>();
                // AccountSteps.Labelled finds the Entry by its label. Its text shows that the
                // saved name was loaded back.
                Assert.Equal("Roof Vent", AppHost.Views(details).OfType<Entry>().Single(e => AccountSteps.Labelled(e, "Name")).Text);
                // renamed: the save's updateConfig reloads the controller, and the list shows the reloaded one
                ((MotorControlDetailsViewModel)details.BindingContext).Name = "Roof Vent East";
                // The controller is captured now so the reload can be seen as a different
                // SelectedController object.
                var loaded = App.ApplicationService.SelectedController;
                app.TapToolbar("Save");
                app.RunUntil(() => App.ApplicationService.SelectedController != loaded && AndroidHostRuntime.CurrentPage == page
                    && list.ItemsSource.Cast<MotorControlViewModel>().Single().Name == "Roof Vent East", "the renamed motor control in the list");

                Settings.TapRow(list, list.ItemsSource.Cast<object>().Single());
                app.WaitFor<MotorControlDetailsPage>();
                // Confirmed before the Delete tap, as for recipes.
                app.Answer("Yes");
                app.TapToolbar("Delete");
                app.RunUntil(() => list.ItemsSource?.Cast<object>().Any() == false, "the motor control to leave the list");
                stored = Settings.Stored(app);
                // StartsWith covers both the original and the renamed name.
                Assert.DoesNotContain(stored.Modules, m => m.Name.StartsWith("Roof Vent"));
            }
        }

        [Fact]
        public void TheControllerFirmwareIsUpdated()
        {
            using (var app = Settings.Open(Settings.VegRoom))
            {
                var profile = (ControllerProfileViewModel)app.Choose<ControllerProfilePage>("Controller Profile").BindingContext;
                // The vegetative-room controller's firmware is out of date, so an update is
                // offered.
                Assert.Equal("Firmware update available", profile.FirmwareUpdateMessage);
                profile.UpdateFirmwareCommand.Execute();
                app.RunUntil(() => profile.FirmwareIsUpToDate, "the firmware to be up to date");
                // After the update the cloud reports firmware version 306.
                Assert.Equal(306, Settings.Stored(app).FirmwareVersion);
            }
        }

        [Fact]
        public void PreferencesChangeTheUnitsTheAppShows()
        {
            using (var app = Settings.Open())
            {
                var preferences = (PreferencesViewModel)app.Choose<PreferencesPage>("Preferences").BindingContext;
                // The units are offered as strings, so the index is found from the name of the
                // Celsius value.
                preferences.SelectedTemperatureUnitIndex = preferences.TemperatureUnits.IndexOf(UnitOfMeasure.Celsius.ToString());
                app.TapToolbar("Save");
                app.WaitFor<SettingsMenuPage>();
                // The saved preference is kept as the Celsius degree unit.
                Assert.Equal(UnitOfMeasure.Temperature_CelsiusDegree, App.ApplicationService.TemperatureUnitOfMeasure);
                // The suffix includes a leading space, so readings format as "25.0 °C".
                Assert.Equal(" °C", App.SensorReadingConverter.GetSuffix(ParticleSensor.Temperature));
            }
        }

        [Fact]
        public void HelpOpensTheKnowledgeBaseAndWiFiUpdateStartsItsFlow()
        {
            using (var app = Settings.Open())
            {
                // The Help row opens a web page inside the app rather than a settings page.
                var help = app.Choose<WebViewPage>("Help");
                Assert.Equal("Help", help.Title);
                Assert.StartsWith("https://knowledgebase.", help.Url);
                // Popping the web page has to return to the settings menu.
                help.Navigation.PopAsync();
                app.WaitFor<SettingsMenuPage>();

                // Reaching the WiFi setup page is the whole check; Choose fails if that page never
                // appears.
                app.Choose<Elnorex.Mobile.Areas.AccountSetup.Views.AutoConfigureWifiPage>("Update Controller WiFi");
            }
        }
    }

    /// <summary>The module list's own changes, and registration by a serial number typed on the scan page (the camera itself is not here).</summary>
    [Collection(AppHost.Collection)]
    public class SettingsModuleJobTests : IClassFixture<CloudFixture>
    {
        [Fact]
        public void TheModulesAreListedAndOneIsEditedAndDeleted()
        {
            // The default controller holds the Power Bank module used below.
            using (var app = Settings.Open())
            {
                var modulesPage = app.Choose<ModulesPage>("Configure Modules");
                var modules = AppHost.Views(modulesPage).OfType<ModulesView>().Single().ViewModel;
                Assert.Contains(modules.Modules, m => m.Name == "Flower Room Controller");

                modules.Modules.Single(m => m.Name == "Power Bank").SelectCommand.Execute(null);
                var details = (ModuleDetailsViewModel)app.WaitFor<ModuleDetailsPage>().BindingContext;
                details.Name = "Power Strip";
                app.TapToolbar("Save");
                // The rename must appear in the module list.
                app.RunUntil(() => modules.Modules.Any(m => m.Name == "Power Strip"), "the renamed module in the list");

                // a device of it saved: the save's updateConfig reloads the controller; the module then deleted leaves the list
                app.WaitFor<ModulesPage>();
                // The renamed module is opened again, and its first device is opened and saved.
                modules.Modules.Single(m => m.Name == "Power Strip").SelectCommand.Execute(null);
                ((ModuleDetailsViewModel)app.WaitFor<ModuleDetailsPage>().BindingContext).Devices.First().SelectCommand.Execute(null);
                app.WaitFor<Elnorex.Mobile.Areas.Modules.Views.DeviceDetailsPage>();
                // The controller is captured to detect the reload that the device save triggers.
                var loaded = App.ApplicationService.SelectedController;
                app.TapToolbar("Save");
                // Leaving the details page returns to the modules page, where the reload is
                // awaited.
                app.WaitFor<ModuleDetailsPage>().Navigation.PopAsync();
                app.RunUntil(() => App.ApplicationService.SelectedController != loaded && AndroidHostRuntime.CurrentPage == modulesPage, "the reload after the device's save");
                // The row is captured before deletion so its IsProcessing flag can still be
                // watched after it leaves the list.
                var doomed = modules.Modules.Single(m => m.Name == "Power Strip");
                doomed.DeleteConfirmedCommand.Execute(null);
                app.RunUntil(() => !doomed.IsProcessing, "the deletion");
                app.RunUntil(() => modules.Modules.All(m => m.Name != "Power Strip"), "the module to leave the list");
                var stored = Settings.Stored(app);
                // The module's serial must be gone from the cloud, and no alert shown.
                Assert.DoesNotContain(stored.Modules, m => m.SerialNumber == "PB100234");
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void AModuleIsRegisteredByItsSerialNumberEnteredByHand()
        {
            using (var app = Settings.Open())
            {
                var modulesPage = app.Choose<ModulesPage>("Configure Modules");
                var modules = AppHost.Views(modulesPage).OfType<ModulesView>().Single().ViewModel;
                app.TapToolbar(modulesPage.ToolbarItems.Single());
                var register = app.WaitFor<RegisterModulesPage>();
                // "Scan Barcode" opens the scan page, where the serial is typed instead of
                // scanned.
                AppHost.Views(register).OfType<LabeledLabel>().Single(l => l.Title == "Scan Barcode").TapCommand.Execute(null);

                var loaded = App.ApplicationService.SelectedController;
                // A lower-case serial is registered as "EM300412", and the app goes straight to
                // the new module's details.
                Settings.EnterManually(app, "em300412");
                var details = (ModuleDetailsViewModel)app.WaitFor<ModuleDetailsPage>().BindingContext;
                Assert.Contains(modules.Modules, m => m.Module.SerialNumber == "EM300412");
                // the registration's updateConfig reloads the controller; the new module renamed then shows its name in the list
                app.RunUntil(() => App.ApplicationService.SelectedController != loaded, "the reload after the registration");
                details.Name = "Canopy North";
                app.TapToolbar("Save");
                app.RunUntil(() => modules.Modules.Any(m => m.Module.SerialNumber == "EM300412" && m.Name == "Canopy North"), "the renamed module in the list");
            }
        }
    }

    /// <summary>The controller deleted from its profile (a class of its own: the cloud stand-in loses the controller).</summary>
    [Collection(AppHost.Collection)]
    public class SettingsDeleteControllerJobTests : IClassFixture<CloudFixture>
    {
        [Fact]
        public void TheControllerIsDeletedAndTheOtherIsSelected()
        {
            // The default controller is the one deleted.
            using (var app = Settings.Open())
            {
                app.Choose<ControllerProfilePage>("Controller Profile");
                // The confirmation is answered before the Delete tap.
                app.Answer("Yes");
                app.TapToolbar("Delete");
                // Once the deletion is done, the app selects the remaining controller on its own.
                app.RunUntil(() => App.ApplicationService.SelectedController?.Guid == Settings.VegRoom, "the other controller selected");
                Assert.DoesNotContain(App.ApplicationService.Controllers, c => c.Id == Settings.FlowerRoom);
                // The cloud is asked directly, and the wait keeps the app running until the call
                // completes.
                var left = App.CloudApiClient.GetControllers();
                app.RunUntil(() => left.IsCompleted, "the controllers read back");
                // Only the vegetative-room controller is left in the cloud.
                Assert.Equal(new[] { Settings.VegRoom }, left.Result.Select(c => c.Id));
            }
        }
    }

    /// <summary>The user's way to the settings menu and through it.</summary>
    static class Settings
    {
        /// <summary>Logs in, selects the controller from the flyout if another is named, and taps the dashboard's gear.</summary>
        public static readonly Guid FlowerRoom = new Guid("c0000000-0000-4000-8000-000000000001");
        /// <summary>
        /// Both ids match the controllers the fixture seeds. Open selects the flower-room one
        /// unless told otherwise.
        /// </summary>
        public static readonly Guid VegRoom = new Guid("c0000000-0000-4000-8000-000000000002");

        /// <summary>
        /// A null controller means the flower-room controller.
        /// </summary>
        public static AppHost Open(Guid? controller = null)
        {
            var app = AppHost.LogIn();
            var home = app.WaitFor<HomeTabbedPage>();
            // the user sees the dashboard's readings: the app is connected to the controllers
            app.RunUntil(() => AppHost.Views(home).OfType<ModuleSensorsStackLayout>().Any(m => (m.BindingContext as ModuleSensorsViewModel)?.SensorReadings?.Any(r => r.IsValid) == true), "the readings");
            var id = controller ?? FlowerRoom;
            // Selection is skipped when the wanted controller is already selected.
            if (App.ApplicationService.SelectedController?.Guid != id)
            {
                // The flyout's binding context is the controller list. Setting its selection makes
                // the app switch controllers.
                var controllers = (ControllersViewModel)((FlyoutPage)Application.Current.MainPage).Flyout.BindingContext;
                controllers.SelectedControllerViewModel = new ControllerViewModel { Controller = App.ApplicationService.Controllers.Single(c => c.Id == id) };
                // The wait ends only once the switch has finished, not just when the id has
                // changed.
                app.RunUntil(() => App.ApplicationService.SelectedController?.Guid == id && !App.ApplicationService.IsSelectedControllerChanging, "the controller selected");
            }

            // The gear is the toolbar item whose icon file is settings.png, and it may appear only
            // after loading.
            app.RunUntil(() => home.ToolbarItems.Any(i => i.IconImageSource is FileImageSource f && f.File == "settings.png"), "the gear");
            app.TapToolbar(home.ToolbarItems.Single(i => i.IconImageSource is FileImageSource f && f.File == "settings.png"));
            app.WaitFor<SettingsMenuPage>();
            return app;
        }

        /// <summary>The selected controller as the cloud keeps it, read through the app's client while the app runs.</summary>
        public static Elnorex.Services.CloudApi.Models.Container Stored(AppHost app)
        {
            // Reads the cloud's container for whichever controller is selected at the time of the
            // call.
            var load = App.CloudApiClient.GetContainer(App.ApplicationService.SelectedController.Guid);
            // RunUntil keeps the app running until the request finishes, after which Result
            // returns without blocking.
            app.RunUntil(() => load.IsCompleted, "the controller's reading back");
            return load.Result;
        }

        /// <summary>Taps the menu row and waits for its page.</summary>
        public static T Choose<T>(this AppHost app, string item) where T : Page
        {
            // The settings menu is a single list of SimpleMenuItem rows, one of which is picked by
            // its Name.
            var list = AppHost.Views(app.WaitFor<SettingsMenuPage>()).OfType<NoSeparatorsListView>().Single();
            // Single fails the test if the row is missing or appears twice.
            TapRow(list, list.ItemsSource.Cast<SimpleMenuItem>().Single(i => i.Name == item));
            return app.WaitFor<T>();
        }

        public static void TapRow(ListView list, object item)
        {
            // The row is found by its position in the list's current items, as NotifyRowTapped
            // needs an index.
            var index = list.ItemsSource.Cast<object>().ToList().IndexOf(item);
            // This raises the list's tap for that row as a user's tap would, with no cell given.
            list.NotifyRowTapped(index, null);
        }

        public static void TapToolbar(this AppHost app, string text)
        {
            // Only the current page's toolbar is searched, by the item's text.
            var item = AndroidHostRuntime.CurrentPage.ToolbarItems.FirstOrDefault(i => i.Text == text);
            // A missing or disabled item fails the test, and the failure message lists the
            // screen's text.
            Assert.True(item != null && item.IsEnabled, $"No toolbar item \"{text}\" to tap. The screen:\n{string.Join("\n", app.Screen)}");
            app.TapToolbar(item);
        }

        /// <summary>
        /// Activate runs the item's click handling as a tap would.
        /// </summary>
        public static void TapToolbar(this AppHost app, ToolbarItem item) => ((IMenuItemController)item).Activate();

        /// <summary>On the scan page: "Enter code manually", the serial number, done.</summary>
        public static void EnterManually(AppHost app, string serialNumber)
        {
            // Waits until the scan page is showing.
            var scan = app.WaitFor<ScanRegisterModulePage>();
            app.Tap("Enter code manually");
            // The manual entry field is the one Entry whose parent is visible after the tap.
            var entry = AppHost.Views(scan).OfType<Entry>().Single(e => e.Parent is VisualElement parent && parent.IsVisible);
            entry.Text = serialNumber;
            // SendCompleted submits the serial as the keyboard's done key would.
            entry.SendCompleted();
        }
    }
}
