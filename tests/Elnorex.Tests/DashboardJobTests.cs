/*
 * Exercises the Dashboard, Devices and Tasks tabs of a chosen controller against the cloud
 * fixture, which this class's tests share. Choose selects the controller through the flyout and
 * then lets a short pause pass. Device and Reading poll a tab until the wanted view model or row
 * shows. Switch runs a device command and waits until the controller's report of it is on screen.
 * Tests that alter the store do so under its Gate, and those that must restore a value put it back
 * in a finally block so the next test sees it. A wait that times out is named by the description
 * passed to RunUntil.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Elnorex.Mobile.Areas.Dashboard.Models;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Areas.Dashboard.Views;
using Elnorex.Mobile.Areas.Settings.ViewModels;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Pages;
using Elnorex.Models.Api;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>The dashboard tabs (Dashboard, Devices, Tasks) of the seeded user's controllers, against the cloud stand-in.</summary>
    [Collection(AppHost.Collection)]
    public class DashboardJobTests : IClassFixture<CloudFixture>
    {
        readonly CloudFixture cloud;

        /// <summary>
        /// One fixture instance serves all of this class's tests, so a change to its store outlives
        /// the test that made it unless undone.
        /// </summary>
        public DashboardJobTests(CloudFixture cloud) => this.cloud = cloud;

        /// <summary>Taps the controller's row in the flyout's list.</summary>
        static AppHost Choose(AppHost app, string controller)
        {
            app.WaitFor<HomeTabbedPage>();
            var list = ControllerListJobTests.OpenFlyout(app);
            // Setting SelectedItem plays the tap; the wait below ends once the application service
            // reports the named controller as selected.
            list.SelectedItem = AccountSteps.Row(list, controller);
            app.RunUntil(() => Elnorex.Mobile.App.ApplicationService.SelectedController?.Name == controller, controller + " chosen");
            // the user looks at the screen a moment: the app's one-second SignalR tick reconnects with the login's new token,
            // and a call still in flight on the old connection would be cut off ("Connection was disconnected before...")
            Android.Host.AndroidHostRuntime.RunUntil(() => false, TimeSpan.FromSeconds(2));
            return app;
        }

        /// <summary>
        /// Many views share one binding context, so Distinct leaves each view model once.
        /// </summary>
        static IEnumerable<TContext> Contexts<TContext>(Element root) =>
            AppHost.Views(root).Select(v => v.BindingContext).OfType<TContext>().Distinct();

        /// <summary>The number the Dashboard tab's row of the sensor (of the module, if named) shows, once it shows the controller's reading.</summary>
        internal static decimal Reading(AppHost app, string sensor, string module = null)
        {
            // Polls rather than reads once: the rows exist only after the readings load, and a
            // disabled row is passed over.
            var dashboard = JournalJobTests.OpenTab<SensorsDashboardPage>(app, "Dashboard");
            SensorReadingView row = null;
            app.RunUntil(() => (row = AppHost.Views(dashboard).OfType<ModuleSensorsStackLayout>()
                .Where(m => module == null || (m.BindingContext as ModuleSensorsViewModel)?.ModuleName == module).SelectMany(AppHost.Views).OfType<ListView>()
                .SelectMany(l => l.ItemsSource?.Cast<SensorReadingView>() ?? Enumerable.Empty<SensorReadingView>()).FirstOrDefault(r => r.Name == sensor && !r.IsDisabled)) != null,
                sensor + "'s reading");
            // Takes the first number in the formatted text, with an optional minus and a decimal
            // point or comma, and parses it in the current culture; for example "25.3 °C" yields
            // 25.3.
            return decimal.Parse(System.Text.RegularExpressions.Regex.Match(row.FormattedReading, @"-?\d+([.,]\d+)?").Value, System.Globalization.CultureInfo.CurrentCulture);
        }

        [Fact]
        public void TheGearOpensSettingsAndThePreferenceShowsTheReadingsAsGauges()
        {
            using (var app = Choose(AppHost.LogIn(), "Flower Room"))
            {
                var dashboard = JournalJobTests.OpenTab<SensorsDashboardPage>(app, "Dashboard");
                // Waits for the list-style rows first, so their replacement by gauges below is
                // observed.
                app.RunUntil(() => AppHost.Views(dashboard).OfType<ModuleSensorsStackLayout>().Any(), "the sensor rows");

                AccountSteps.Choose(AccountSteps.OpenSettings(app), "Preferences");
                var preferences = (PreferencesViewModel)app.WaitFor<PreferencesPage>().BindingContext;
                preferences.UseGaugesDashboard = true;
                preferences.SaveCommand.Execute();

                app.WaitFor<SettingsMenuPage>();
                ((RootPage)Application.Current.MainPage).Detail.SendBackButtonPressed();
                app.WaitFor<HomeTabbedPage>();
                CollectionView gauges = null;
                // The gauges count as ready only when the CO2 gauge has a reading and a low
                // reading formatted in ppm.
                app.RunUntil(() => (gauges = AppHost.Views(dashboard).OfType<ModuleGaugesView>().SelectMany(AppHost.Views).OfType<CollectionView>().FirstOrDefault())
                    ?.ItemsSource?.Cast<SensorReadingView>().Any(r => r.Name == "CO2" && r.FormattedReading != null && r.FormattedLowReading?.EndsWith("ppm") == true) == true,
                    "the gauges with the day's low and high");
                // the day's low and high of the seed's 950 ppm, which drifts by up to 4%
                Assert.Contains(gauges.ItemsSource.Cast<SensorReadingView>(), r => r.Name == "CO2" && Math.Abs(r.Reading - 950) < 40
                    && r.LowReading >= 900 && r.LowReading < r.HighReading && r.HighReading <= 1000 && r.FormattedHighReading.EndsWith("ppm"));
                // With gauges chosen, no list-style module rows remain.
                Assert.Empty(AppHost.Views(dashboard).OfType<ModuleSensorsStackLayout>());

                // the controller's CO2 rises to 1200 ppm: the needle follows the number under the gauge
                lock (cloud.Store.Gate)
                    cloud.Store.Part("Sensors", new Guid("5e000000-0000-4000-8000-000000000114"))["Value"] = 1200m;
                var co2 = gauges.ItemsSource.Cast<SensorReadingView>().Single(r => r.Name == "CO2");
                // The first line of the formatted reading is the number under the gauge; 1200
                // drifting 4% spans 1152 to 1248, inside the asserted range.
                app.RunUntil(() => decimal.TryParse(co2.FormattedReading.Split('\n')[0], System.Globalization.NumberStyles.Number, null, out var ppm) && ppm > 1100, "the new reading");
                Assert.InRange(co2.Reading, 1150, 1250);
            }
        }

        [Fact]
        public void TappingASensorRowShowsItsHistoryChartsInTheTemperatureUnitChosen()
        {
            using (var app = Choose(AppHost.LogIn(), "Flower Room"))
            {
                AccountSteps.Choose(AccountSteps.OpenSettings(app), "Preferences");
                var preferences = (PreferencesViewModel)app.WaitFor<PreferencesPage>().BindingContext;
                preferences.SelectedTemperatureUnitIndex = preferences.TemperatureUnits.IndexOf("Celsius");
                preferences.SaveCommand.Execute();
                app.WaitFor<SettingsMenuPage>();
                ((RootPage)Application.Current.MainPage).Detail.SendBackButtonPressed();

                var dashboard = JournalJobTests.OpenTab<SensorsDashboardPage>(app, "Dashboard");
                ListView rows = null;
                app.RunUntil(() => (rows = AppHost.Views(dashboard).OfType<ModuleSensorsStackLayout>().SelectMany(AppHost.Views).OfType<ListView>().FirstOrDefault())
                    ?.ItemsSource?.Cast<SensorReadingView>().Any() == true, "the sensor rows");
                var temperature = rows.ItemsSource.Cast<SensorReadingView>().ToList().FindIndex(r => r.Name == "Air Temperature");
                // Tapping the row by its index opens that sensor's overview page.
                rows.NotifyRowTapped(temperature, null);

                var overview = app.WaitFor<SensorOverviewPage>();
                Assert.Equal("Air Temperature", overview.Title);
                var charts = Contexts<SensorChartsViewModel>(overview).Single().SensorReadingChartViewModels;
                // Each chart after the first must have data points before the values are checked.
                app.RunUntil(() => charts.Skip(1).All(c => c.DataPoints?.Any() == true), "the 10 minute, hour and day charts");
                // the seed's 78.5 °F drifts by up to 4%: 24.1 to 27.6 °C
                Assert.All(charts.Skip(1).SelectMany(c => c.DataPoints), p => Assert.InRange((double)p.YValue, 24, 27.7));
                // The chart's maximum carries the unit chosen in Preferences above.
                Assert.EndsWith("°C", charts[1].FormattedMax);
                // The hour chart spans longer than the 10 minute one, so it holds more points.
                Assert.True(charts[2].DataPoints.Count > charts[1].DataPoints.Count);
            }
        }

        [Fact]
        public void TheLightingScheduleShowsTheLightBarsDayOnItsWeekday()
        {
            // the seed's light bar runs Monday to Friday, 06:00 to 18:00 at 80 %, fading in over 30 minutes and out over an hour;
            // the schedule also takes today's flag (one flag a day, Monday 1 to Sunday 64), so that it runs today on a weekend too
            lock (cloud.Store.Gate)
            {
                var flowerRoom = cloud.Store.Container(new Guid("c0000000-0000-4000-8000-000000000001"));
                // Today is taken in the Flower Room's own time zone and daylight-saving rule, so
                // it is the weekday the controller itself sees.
                var today = Elnorex.Models.Operational.Container.GetAdjustedTimestamp(DateTime.UtcNow, (decimal)flowerRoom["TimeZoneOffset"],
                    (bool)flowerRoom["TimeZoneObservesDaylightSaving"], false).DayOfWeek;
                // Monday to Friday is 31, and today's flag is added: on a Saturday DayOfWeek is 6,
                // (6 + 6) % 7 is 5 and 1 << 5 is 32, giving 63; a Sunday gives 64 and 95; a
                // weekday's flag is already in 31.
                flowerRoom["Schedules"].AsArray().Single(s => (string)s["DisplayName"] == "Light bar weekdays")["DaysOfWeek"] = 31 | 1 << ((int)today + 6) % 7;
            }

            using (var app = Choose(AppHost.LogIn(), "Flower Room"))
            {
                var dashboard = JournalJobTests.OpenTab<SensorsDashboardPage>(app, "Dashboard");
                LightingDashboardViewModel light = null;
                app.RunUntil(() => (light = Contexts<LightingDashboardViewModel>(dashboard).FirstOrDefault(l => l.Name == "Light Bar 1"))?.ChartDataPoints?.Any() == true,
                    "the light bar's schedule");
                // Each chart point becomes "HH:mm=level" so the fade in and out can be matched as
                // one string.
                var nodes = string.Join(" ", light.ChartDataPoints.Select(p => $"{(DateTime)p.XValue:HH:mm}={p.YValue}"));
                // The fade-in ends at 06:30 and the fade-out starts at 17:00, one hour before
                // 18:00.
                Assert.Contains("06:00=0 06:30=80 17:00=80 18:00=0", nodes);
                Assert.DoesNotContain(Contexts<LightingDashboardViewModel>(dashboard), l => l.Name == "Light Bar 2");
            }
        }

        /// <summary>
        /// Taps the device's control and runs the app until the controller has reported the device's state since the tap
        /// and the app shows it. A report that comes before the app has the call's answer leaves the device busy until
        /// the app lets go of it (20 seconds).
        /// </summary>
        static void Switch(AppHost app, DeviceStateViewModel device, Elnorex.Mobile.Commands.AsyncCommand control, Func<bool> shown, string what)
        {
            // Taken before the command, so a report older than the tap cannot satisfy the wait.
            var tapped = DateTimeOffset.UtcNow;
            control.Execute();
            // The 30-second limit leaves room for the 20 seconds a device can stay busy.
            app.RunUntil(() => !device.IsBusy && device.DateTime >= tapped && shown(), what, TimeSpan.FromSeconds(30));
            // the user reads the screen before the next tap: the report reaches each of the app's listeners (off the main thread)
            Android.Host.AndroidHostRuntime.RunUntil(() => false, TimeSpan.FromSeconds(1));
            // Checked again after the pause, so a later report that undoes the state fails the
            // test.
            Assert.True(shown(), what + " did not last");
        }

        static DeviceStateViewModel Device(AppHost app, string name)
        {
            var devices = JournalJobTests.OpenTab<DevicesDashboardPage>(app, "Devices");
            DeviceStateViewModel device = null;
            app.RunUntil(() => (device = Contexts<DeviceStateViewModel>(devices).FirstOrDefault(d => d.DisplayName == name)) != null, name + " on the Devices tab");
            return device;
        }

        [Fact]
        public void ADeviceIsSwitchedOnThrottledAndBackToAuto()
        {
            using (var app = Choose(AppHost.LogIn(), "Flower Room"))
            {
                var fan = Device(app, "Circulation Fan");
                // The fan starts on auto with unlocked controls.
                Assert.True(fan.IsAuto);
                Assert.False(fan.DeviceControlsAreLocked);

                Switch(app, fan, fan.OnCommand, () => fan.CurrentState && !fan.IsAuto, "the fan on");

                // Throttle is set before its command runs, so the command carries 40.
                fan.Throttle = 40;
                Switch(app, fan, fan.ThrottleCommand, () => fan.Throttle == 40 && fan.CurrentState, "the fan at 40 %");

                Switch(app, fan, fan.AutoCommand, () => fan.IsAuto, "the fan back on auto");
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void ASwitchTheControllerRefusesLeavesTheDeviceOnAuto()
        {
            using (var app = Choose(AppHost.LogIn(), "Flower Room"))
            {
                var fan = Device(app, "Circulation Fan");
                Assert.True(fan.IsAuto);
                // the controller no longer knows the fan's module
                JsonObject module;
                lock (cloud.Store.Gate)
                {
                    // The fan's module is found by the serial number the app shows; the finally
                    // below restores it for the class's other tests.
                    module = CloudServer.Store.Modules(cloud.Store.Containers.Single(c => (string)c["Name"] == "Flower Room").AsObject())
                        .Single(m => (string)m["SerialNumber"] == fan.ModuleSerialNumber);
                    module["SerialNumber"] = "unknown";
                }
                try
                {
                    // The OK answer is given before the command, since the alert comes up while it
                    // runs.
                    app.Answer("OK");
                    fan.OnCommand.Execute();
                    // Waits for switching to end as well as for the alert, so IsAuto is read after
                    // the refusal has settled.
                    app.RunUntil(() => app.Alerts.Any() && !fan.IsSwitching, "an alert");
                    Assert.True(fan.IsAuto);
                }
                finally
                {
                    lock (cloud.Store.Gate)
                        module["SerialNumber"] = fan.ModuleSerialNumber;
                }
            }
        }

        [Fact]
        public void LockedDeviceControlsRefuseASwitchUntilUnlocked()
        {
            using (var app = Choose(AppHost.LogIn(), "Flower Room"))
            {
                var lights = Device(app, "Lights");
                var module = AppHost.Views(app.WaitFor<HomeTabbedPage>()).OfType<ModuleDevicesStackLayout>()
                    .Single(m => ((ModuleDevicesViewModel)m.BindingContext).DeviceStateViewModels.Contains(lights));
                // Lock and Unlock are touched on the devices layout that holds the lights.
                AccountSteps.Touch(module, "Lock");
                Assert.True(lights.DeviceControlsAreLocked);

                app.Answer("OK");
                lights.OffCommand.Execute();
                app.RunUntil(() => app.Alerts.Any(), "an alert");
                // The single alert carries the app's locked-controls message, and the lights stay
                // on auto.
                Assert.Contains(Elnorex.Mobile.Resources.ErrorMessages.DeviceControlsLocked, app.Alerts.Single());
                Assert.True(lights.IsAuto);

                AccountSteps.Touch(module, "Unlock");
                Assert.False(lights.DeviceControlsAreLocked);
                // Once unlocked, the same switch goes through and the controller's report shows
                // the lights off.
                Switch(app, lights, lights.OffCommand, () => !lights.CurrentState && !lights.IsAuto, "the lights off");
            }
        }

        [Fact]
        public void AManualTaskIsStartedForTenMinutesAndStopped()
        {
            using (var app = Choose(AppHost.LogIn(), "Veg Room"))
            {
                var tasks = JournalJobTests.OpenTab<TasksDashboardPage>(app, "Tasks");
                ManualTaskViewModel chill = null;
                app.RunUntil(() => (chill = Contexts<ManualTaskViewModel>(tasks).FirstOrDefault(t => t.DisplayName == "Chill reservoir")) != null, "the manual tasks");
                Assert.False(chill.IsStarted);

                chill.Duration = TimeSpan.FromMinutes(10);
                chill.StartCommand.Execute();
                app.RunUntil(() => chill.IsStarted, "the task running");

                chill.StopCommand.Execute();
                // Waits for both flags, so the stop has settled before the duration is read.
                app.RunUntil(() => !chill.IsStarted && !chill.IsStarting, "the task stopped");
                // the stopped task shows its own duration again, not the time it had left
                Assert.Equal(TimeSpan.FromMinutes(30), chill.Duration);
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void AManualTaskTheControllerRefusesToStartShowsAnAlertAndTakesANewDuration()
        {
            var vegRoom = new Guid("c0000000-0000-4000-8000-000000000002");
            // the controller no longer knows the task the app shows
            lock (cloud.Store.Gate)
                cloud.Store.Container(vegRoom)["ManualTasks"].AsArray().Single(t => (string)t["DisplayName"] == "Chill reservoir")["DatabaseId"] = 99;
            // The finally puts DatabaseId 2 back so the class's other tests find the task the
            // controller knows.
            try
            {
                using (var app = Choose(AppHost.LogIn(), "Veg Room"))
                {
                    var tasks = JournalJobTests.OpenTab<TasksDashboardPage>(app, "Tasks");
                    ManualTaskViewModel chill = null;
                    app.RunUntil(() => (chill = Contexts<ManualTaskViewModel>(tasks).FirstOrDefault(t => t.DisplayName == "Chill reservoir")) != null, "the manual tasks");

                    app.Answer("OK");
                    chill.StartCommand.Execute();
                    app.RunUntil(() => app.Alerts.Any(), "an alert");
                    // The alert can arrive before the start attempt is over, so the idle state is
                    // waited for separately.
                    app.RunUntil(() => !chill.IsStarting, "the task back to idle");
                    Assert.False(chill.IsStarted);
                    // After the refused start, the task still takes a new duration.
                    chill.Duration = TimeSpan.FromMinutes(10);
                    Assert.Equal(TimeSpan.FromMinutes(10), chill.Duration);
                }
            }
            finally
            {
                lock (cloud.Store.Gate)
                    cloud.Store.Container(vegRoom)["ManualTasks"].AsArray().Single(t => (string)t["DisplayName"] == "Chill reservoir")["DatabaseId"] = 2;
            }
        }
    }
}
