/*
 * Drives the logged-in app through the flyout against the in-process cloud and checks what each
 * screen then shows. Each test starts its own app host and waits on pages and view-model state
 * with RunUntil rather than reading them once. Each test ends by asserting that no alert appeared,
 * unless an alert is the point of the test. OpenFlyout and OpenOrgDashboard are the shared steps:
 * the first presents the flyout and waits for its controller list, and the second builds on it to
 * reach the organisation dashboard's live item collection. The second class renames a controller
 * in the store, so it takes its own fixture instance.
 */
using System.Linq;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.ControllerList.ViewModels;
using Elnorex.Mobile.Areas.ControllerList.Views;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.Views;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Pages;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;
using App = Elnorex.Mobile.App;

namespace Elnorex.Tests
{
    /// <summary>The flyout's jobs: choosing the controller, switching organisation, the organisation dashboard and its settings.</summary>
    [Collection(AppHost.Collection)]
    public class ControllerListJobTests : IClassFixture<CloudFixture>
    {
        [Fact]
        public void ChoosingAControllerInTheFlyoutShowsItsDashboard()
        {
            using (var app = AppHost.LogIn())
            {
                var home = app.WaitFor<HomeTabbedPage>();
                var list = OpenFlyout(app);

                // Setting SelectedItem plays the user's tap on the row; the selection reaches the
                // application service later, so the next line waits for it.
                list.SelectedItem = AccountSteps.Row(list, "Veg Room");
                app.RunUntil(() => App.ApplicationService.SelectedController?.Name == "Veg Room", "Veg Room selected");
                // The sensors dashboard is the first tab of the home page's tab view, and it fills
                // only after the selected controller's data arrives, hence the wait for the Veg
                // Room's module.
                var dashboard = (SensorsDashboardPage)((RadTabView)home.Content).Items[0].Content;
                app.RunUntil(() => AppHost.Views(dashboard).OfType<ModuleSensorsStackLayout>()
                    .Any(m => (m.BindingContext as ModuleSensorsViewModel)?.ModuleName == "Reservoir Controller"), "the Veg Room's module on the dashboard");
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void TheOrganizationDashboardShowsEveryControllerAndTakesTheUserToTheOneTapped()
        {
            using (var app = AppHost.LogIn())
            {
                // Items is a live collection that fills as each controller's readings come in, so
                // its count is polled, not read once.
                var items = OpenOrgDashboard(app);
                app.RunUntil(() => items.Count == 2, "both controllers' readings");
                // The asserted order is the order the dashboard lists the two controllers; the
                // Flower Room's Air Temperature sits in one of its sensor groups.
                Assert.Equal(new[] { "Flower Room", "Veg Room" }, items.Select(i => i.Title));
                Assert.Contains(items[0].Groups.SelectMany(g => g.Sensors), s => s.Name == "Air Temperature");

                // Touching the Veg Room's tile leaves the dashboard for the home page and makes
                // that controller the selected one.
                AccountSteps.Touch(app.WaitFor<OrgDashboardPage>(), "Veg Room");
                app.WaitFor<HomeTabbedPage>();
                app.RunUntil(() => App.ApplicationService.SelectedController?.Name == "Veg Room", "Veg Room selected");
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void TheOrganizationDashboardsSettingsChooseTheUnitsAndTheSensors()
        {
            using (var app = AppHost.LogIn())
            {
                var items = OpenOrgDashboard(app);
                var dashboard = app.WaitFor<OrgDashboardPage>();
                app.RunUntil(() => items.Count == 2, "both controllers' readings");

                ((IMenuItemController)dashboard.ToolbarItems.Single()).Activate();
                var settings = app.WaitFor<OrgDashboardSettingsPage>();
                var model = (OrgDashboardSettingsViewModel)settings.BindingContext;
                Assert.Equal(new[] { "Show All", "Environment Sensors", "Nutrient Sensors" }, model.OrgDashboardFilters);
                // Units and filter are chosen by index into the view model's lists, so looking the
                // index up by name keeps the test independent of list order.
                model.SelectedTemperatureUnitIndex = model.TemperatureUnits.IndexOf("Celsius");
                model.SelectedTdsUnitIndex = 1; // PPM or EC: EC
                model.SelectedOrgDashboardFilterIndex = model.OrgDashboardFilters.IndexOf("Nutrient Sensors");
                model.SaveCommand.Execute();

                app.WaitFor<OrgDashboardPage>();
                // the Flower Room has environment sensors only; the seed's 68 °F and 850 ppm (1.7 EC) drift by up to 4%
                app.RunUntil(() => items.Count == 1 && items[0].Title == "Veg Room", "the nutrient sensors only");
                var sensors = items.Single().Groups.SelectMany(g => g.Sensors).ToList();
                var temperature = sensors.Single(s => s.Name == "Solution Temperature");
                // Worked range: 68 °F drifting 4% spans 65.28 to 70.72 °F, about 18.5 to 21.5 °C,
                // inside the asserted 18.4 to 21.6; the value is parsed in the invariant culture.
                Assert.InRange(decimal.Parse(temperature.SensorValue, System.Globalization.CultureInfo.InvariantCulture), 18.4m, 21.6m);
                Assert.Equal("°C", temperature.SensorUnits.Trim());
                var tds = sensors.Single(s => s.Name == "TDS");
                // 1.7 EC drifting 4% gives 1.632 to 1.768, inside 1.6 to 1.8.
                Assert.InRange(decimal.Parse(tds.SensorValue, System.Globalization.CultureInfo.InvariantCulture), 1.6m, 1.8m);
                Assert.Equal("EC", tds.SensorUnits.Trim());
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void ADomainAdminSwitchesOrganizationAndIsAskedToUpdateItsControllersFirmware()
        {
            // Starts without logging in, so the test walks the terms and login pages itself to
            // sign in as the domain admin instead of the fixture's grower.
            using (var app = AppHost.Start())
            {
                app.WaitFor<TermsOfServicePage>();
                app.Tap("Accept");
                var login = (LoginViewModel)app.WaitFor<LoginPage>().BindingContext;
                login.EmailAddress = "admin@example.com";
                login.Password = "Admin-2024!";
                app.Tap("Log In");
                app.WaitFor<HomeTabbedPage>();
                var list = OpenFlyout(app);
                Assert.Equal(new[] { "Flower Room", "Veg Room" }, App.ApplicationService.Controllers.Select(c => c.Name));

                // The organisation selector sits in the flyout; setting SelectedOrganization on
                // its view model is the user's pick.
                var organizations = (OrganizationSelectorViewModel)AppHost.Views(((FlyoutPage)Application.Current.MainPage).Flyout).OfType<OrganizationSelector>().Single().BindingContext;
                Assert.Equal(new[] { "Green Valley Growers", "Hillside Farms" }, organizations.Organizations);
                organizations.SelectedOrganization = "Hillside Farms";

                // Switching organisation replaces the controller list and selects the new
                // organisation's only controller.
                app.RunUntil(() => App.ApplicationService.SelectedController?.Name == "Greenhouse 1", "the other organisation's controller chosen");
                Assert.Equal(new[] { "Greenhouse 1" }, App.ApplicationService.Controllers.Select(c => c.Name));
                Assert.NotNull(AccountSteps.Row(list, "Greenhouse 1"));

                // its firmware must be updated: the user agrees and is taken to its profile
                app.WaitFor<Elnorex.Mobile.Areas.Settings.Views.ControllerProfilePage>();
                // Single makes this the only alert raised, and it names the controller whose
                // firmware must be updated.
                Assert.Contains("Greenhouse 1 needs a firmware update", app.Alerts.Single());
            }
        }

        /// <summary>Taps the flyout's Organization Dashboard: its readings.</summary>
        static System.Collections.ObjectModel.ObservableCollection<OrgDashboardItemViewModel> OpenOrgDashboard(AppHost app)
        {
            // Waiting for the home page first means the main page is the flyout page before
            // OpenFlyout casts it.
            app.WaitFor<HomeTabbedPage>();
            OpenFlyout(app);
            var button = AppHost.Views(((FlyoutPage)Application.Current.MainPage).Flyout).OfType<OrgDashboardButton>().Single();
            // Fires the button's tap recognizer directly, as a touch on it would.
            button.GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(button);
            // Returns the view model's Items collection itself, so callers can keep waiting while
            // it fills.
            return ((OrgDashboardViewModel)app.WaitFor<OrgDashboardPage>().BindingContext).Items;
        }

        /// <summary>Taps the menu button: the flyout with the controller list slides in.</summary>
        internal static ListView OpenFlyout(AppHost app)
        {
            var root = (FlyoutPage)Application.Current.MainPage;
            // Presenting the flyout is what the menu button does; the list's items may arrive
            // after it appears, hence the wait.
            root.IsPresented = true;
            var list = AppHost.Views(root.Flyout).OfType<ListView>().Single();
            app.RunUntil(() => list.ItemsSource.Cast<object>().Any(), "the controller list");
            return list;
        }
    }

    /// <summary>Another device renames a controller: a cloud of its own.</summary>
    [Collection(AppHost.Collection)]
    public class ControllerListRefreshJobTests : IClassFixture<CloudFixture>
    {
        readonly CloudFixture cloud;

        public ControllerListRefreshJobTests(CloudFixture cloud) => this.cloud = cloud;

        [Fact]
        public void PullingTheListShowsTheControllersAsTheCloudHasThemNow()
        {
            using (var app = AppHost.LogIn())
            {
                app.WaitFor<HomeTabbedPage>();
                var list = ControllerListJobTests.OpenFlyout(app);
                // The store is shared with the running server, so the rename is made under its
                // Gate.
                lock (cloud.Store.Gate)
                    cloud.Store.Containers.Single(c => (string)c["Name"] == "Veg Room")["Name"] = "Mother Room";

                // Runs the list's pull-to-refresh; the wait needs both the refresh finished and
                // the new name among the app's controllers.
                list.RefreshCommand.Execute(null);
                app.RunUntil(() => !list.IsRefreshing && App.ApplicationService.Controllers.Any(c => c.Name == "Mother Room"), "the list refreshed");
                Assert.NotNull(AccountSteps.Row(list, "Mother Room"));
                Assert.Empty(app.Alerts);
            }
        }
    }
}
