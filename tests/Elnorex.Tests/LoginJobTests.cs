/*
 * Login tests. One logs in with the fixture's password and checks the push tags, the root page,
 * and a live dashboard reading of the first controller. The other uses a wrong password and checks
 * that an alert is shown and the login page stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.Views;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Pages;
using OneSignalSDK.Xamarin;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>The user logs in with the seeded account; the dashboard's readings come over SignalR (GetRawReadings); the push service gets the user's tags.</summary>
    [Collection(AppHost.Collection)]
    public class LoginJobTests : IClassFixture<CloudFixture>
    {
        [Fact]
        public void TheSeededUserLogsInAndSeesTheDashboardOfTheFirstController()
        {
            // the push service's tags on the phone (the stand-in, a static, may hold another test's login)
            var pushTags = (Dictionary<string, object>)typeof(OneSignalInstance).GetField("_tags", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(OneSignal.Default);
            pushTags.Clear();
            using (var app = AppHost.LogIn(CloudFixture.Password))
            {
                var home = app.WaitFor<HomeTabbedPage>();
                app.RunUntil(() => pushTags.Count == 2, "the user's push tags");
                Assert.Equal("0a000000-0000-4000-8000-000000000001", pushTags["organization_id"]);
                Assert.Equal("false", pushTags["has_active_subscription"]);
                Assert.IsType<RootPage>(Application.Current.MainPage);
                // The first tab of the home page holds the sensors dashboard.
                var dashboard = (SensorsDashboardPage)((RadTabView)home.Content).Items[0].Content;

                ModuleSensorsViewModel module = null;
                // The assignment inside the condition keeps the module found on the last poll for
                // the assertions that follow. The wait ends only once some reading is valid.
                app.RunUntil(() => (module = AppHost.Views(dashboard).OfType<ModuleSensorsStackLayout>().FirstOrDefault()?.BindingContext as ModuleSensorsViewModel)
                    ?.SensorReadings?.Any(r => r.IsValid) == true, "a reading on the dashboard");
                Assert.Equal("Flower Room", Elnorex.Mobile.App.ApplicationService.SelectedController.Name);
                Assert.Equal("Flower Room Controller", module.ModuleName);
                // the stand-in's readings drift by up to 4% around the seed's value
                Assert.Contains(module.SensorReadings, r => r.SensorName == "Air Temperature" && Math.Abs(r.CurrentReading - 78.5m) < 3.2m);
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void AWrongPasswordIsToldAndTheUserStaysOnTheLoginPage()
        {
            using (var app = AppHost.LogIn("not-the-password"))
            {
                app.RunUntil(() => app.Alerts.Any(), "an alert");
                Assert.Contains("The user name or password is incorrect.", app.Alerts.Single());
                // Waits for the authentication to finish, so the check of the main page is not
                // made mid-login.
                app.RunUntil(() => !((LoginViewModel)app.WaitFor<LoginPage>().BindingContext).IsAuthenticating, "the login to end");
                Assert.IsType<LoginPage>(Application.Current.MainPage);
            }
        }
    }
}
