/*
 * Drives the Rules tab of the logged-in app: rules are opened from the list, edited through their
 * view models and saved, then checked both in the list on screen and after a pull-to-refresh that
 * reads the controller again. The console is redirected for each test, so Save can wait for the
 * toast that reports the controller's update. ReloadAfter wraps steps whose updateConfig reloads
 * the selected controller, and it waits for those reloads to stop. Tests that need the group list
 * write into the shared CloudFixture store under its Gate lock before logging in, and undo those
 * writes in a finally block. Get and Set reach view model properties by name, just as the Modules
 * tests do.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Windows.Input;
using Elnorex.Mobile.Areas.Rules.ViewModels;
using Elnorex.Mobile.Areas.Rules.Views;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Forms;
using Elnorex.Mobile.Views.Pages;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;
using DayOfWeek = Elnorex.Models.Operational.DayOfWeek;

namespace Elnorex.Tests
{
    /// <summary>
    /// The Rules tab: the seeded controllers have no paid subscription, so the tab shows the rules of the first rule
    /// group ("Flower"). Each save ends with updateConfig to the controller, which answers with the events whose toast
    /// tells the user the update completed. The list of rule groups (the paid branch) is reached only by test code
    /// marking the controller paid in the cloud stand-in.
    /// </summary>
    [Collection(AppHost.Collection)]
    public class RulesJobTests : IClassFixture<CloudFixture>, IDisposable
    {
        /// <summary>
        /// The fixture's store is shared by all tests in this class, which is why the tests that
        /// change it put it back afterwards.
        /// </summary>
        readonly CloudFixture cloud;
        /// <summary>
        /// The console writer that was active when the test started is kept so Dispose can put it
        /// back.
        /// </summary>
        readonly TextWriter console = Console.Out;
        /// <summary>
        /// All toast text builds up here during a test; Save looks only at what was written after
        /// it started.
        /// </summary>
        readonly StringWriter toasts = new StringWriter();

        public RulesJobTests(CloudFixture cloud)
        {
            // xUnit creates a new instance of the class for each test, so this redirect and the
            // restore in Dispose happen once per test.
            this.cloud = cloud;
            // the toast stand-in writes each toast to the console
            Console.SetOut(toasts);
        }

        /// <summary>
        /// Putting the console back stops toasts from one test from landing in a writer that
        /// another test no longer reads.
        /// </summary>
        public void Dispose() => Console.SetOut(console);

        [Fact]
        public void TheRulesTabListsTheFirstGroupsRulesAndANewScheduleIsSavedToTheController()
        {
            using (var app = AppHost.LogIn())
            {
                // OpenRulesTab returns only once the tab's view model has at least one section of
                // rules.
                var rules = OpenRulesTab(app);
                // without a paid subscription: no list of rule groups and no "+" to add one; the settings gear instead
                var home = (HomeTabbedPage)Android.Host.AndroidHostRuntime.CurrentPage;
                // The only toolbar item is the settings gear, which is what the tab shows without
                // a paid subscription.
                Assert.Equal(new[] { "settings.png" }, home.ToolbarItems.Select(i => ((FileImageSource)i.IconImageSource).File));
                // The group ListView's parent is hidden, so the list of groups is not shown.
                Assert.False(((VisualElement)AppHost.Views(AppHost.Views(home).OfType<RulesMenuPage>().Single()).OfType<ListView>().Single().Parent).IsVisible);
                // The six sections are checked by name and in this order.
                Assert.Equal(new[] { "Sensor Triggers", "Timers", "Crop Steering", "Schedules", "Manual Tasks", "Alerts" }, rules.AllRules.Select(c => c.Name));
                Assert.Contains(rules.Schedules, r => r.Name == "Lights on");

                // The "Add Schedule" entry is a row in the sections, so Open finds it by name like
                // any rule.
                var page = Open<ScheduleDetailsPage>(app, rules, "Add Schedule");
                var schedule = page.BindingContext;
                Set(schedule, "DisplayName", "Night fan");
                Select(schedule, "Circulation Fan");
                Set(schedule, "StartTime", new TimeSpan(20, 0, 0));
                Set(schedule, "EndTime", new TimeSpan(23, 30, 0));
                Set(schedule, "DaysOfWeek", DayOfWeek.Monday | DayOfWeek.Wednesday | DayOfWeek.Friday);
                // The chosen flags appear as one label that lists the days in order, separated by
                // commas.
                Assert.Contains(AppHost.Views(page).OfType<Label>(), l => l.Text == "Monday, Wednesday, Friday");
                // once the save's updateConfig has reloaded the controller, a schedule edited from the list shows its new time
                ReloadAfter(app, () => Save(app, page));
                // Listed reads the items the CollectionView shows, which tells whether the list
                // itself picked up the new schedule.
                Assert.Contains(Listed(app, "Schedules"), r => r.Name == "Night fan" && r.DeviceSchedule.StartTime == new TimeSpan(20, 0, 0));
                // RulesOnScreen fetches the view model again, because the reload may have replaced
                // it.
                page = Open<ScheduleDetailsPage>(app, RulesOnScreen(app), "Lights on");
                Set(page.BindingContext, "EndTime", new TimeSpan(19, 0, 0));
                Save(app, page);
                // This save is not wrapped in ReloadAfter, so the test polls the list until the
                // new end time appears.
                app.RunUntil(() => Listed(app, "Schedules").Single(r => r.Name == "Lights on").DeviceSchedule.EndTime == new TimeSpan(19, 0, 0), "the new end time in the list");

                // A pull-to-refresh reads the controller from the cloud again, so the asserts
                // below check stored values.
                rules = Refresh(app);
                Assert.Contains(rules.Schedules, r => r.Name == "Night fan" && r.DeviceSchedule.StartTime == new TimeSpan(20, 0, 0)
                    && r.DeviceSchedule.DaysOfWeek == (DayOfWeek.Monday | DayOfWeek.Wednesday | DayOfWeek.Friday));
                Assert.Equal(new TimeSpan(19, 0, 0), rules.Schedules.Single(r => r.Name == "Lights on").DeviceSchedule.EndTime);
            }
        }

        [Fact]
        public void ARuleDeletedFromTheListIsGoneFromTheCloud()
        {
            using (var app = AppHost.LogIn())
            {
                var rules = OpenRulesTab(app);
                var trigger = rules.SensorTriggers.Single(r => r.Name == "Exhaust when hot");
                // The delete command is run directly, with no confirmation answered beforehand.
                trigger.DeleteConfirmedCommand.Execute(null);
                app.RunUntil(() => !Listed(app, "Sensor Triggers").Any(r => r.Name == "Exhaust when hot"), "the rule to leave the list");
                // Once the rule has left the list, a refresh confirms it is gone from the cloud
                // too.
                Assert.DoesNotContain(Refresh(app).SensorTriggers, r => r.Name == "Exhaust when hot");
            }
        }

        [Fact]
        public void ATimerAndAManualTaskAreSavedToTheController()
        {
            using (var app = AppHost.LogIn())
            {
                var rules = OpenRulesTab(app);
                // page is typed as Page because the same variable holds a ManualTaskDetailsPage
                // later.
                Page page = Open<TimerDetailsPage>(app, rules, "Add Timer");
                Set(page.BindingContext, "DisplayName", "Fan pulse");
                Select(page.BindingContext, "Exhaust Fan");
                Set(page.BindingContext, "Frequency", TimeSpan.FromMinutes(30));
                Set(page.BindingContext, "Duration", TimeSpan.FromMinutes(5));
                Save(app, page);
                app.RunUntil(() => Listed(app, "Timers").Any(r => r.Name == "Fan pulse"), "the timer in the list");
                // Frequency is read after a refresh, so the stored timer is checked.
                Assert.Equal(TimeSpan.FromMinutes(30), Refresh(app).Timers.Single(r => r.Name == "Fan pulse").DeviceTimer.Frequency);

                // Refresh returns the current view model, from which the add row is opened.
                page = Open<ManualTaskDetailsPage>(app, Refresh(app), "Add Manual Task");
                Set(page.BindingContext, "DisplayName", "Dry out");
                Select(page.BindingContext, "Dehumidifier");
                Set(page.BindingContext, "Duration", TimeSpan.FromMinutes(10));
                Save(app, page);
                app.RunUntil(() => Listed(app, "Manual Tasks").Any(r => r.Name == "Dry out"), "the manual task in the list");
                Assert.Equal(TimeSpan.FromMinutes(10), Refresh(app).ManualTasks.Single(r => r.Name == "Dry out").ManualTask.Duration);
            }
        }

        [Fact]
        public void ASensorTriggerIsSavedToTheController()
        {
            using (var app = AppHost.LogIn())
            {
                var page = Open<SensorTriggerDetailsPage>(app, OpenRulesTab(app), "Add Sensor Trigger");
                var trigger = page.BindingContext;
                Set(trigger, "DisplayName", "Dry the air");
                Select(trigger, "Dehumidifier");
                var sensors = ((IEnumerable)Get(trigger, "Sensors")).Cast<object>().ToList();
                // FindIndex returns -1 if no sensor is named "Humidity", and that -1 is then
                // written to the view model.
                Set(trigger, "SelectedSensorIndex", sensors.FindIndex(x => (string)Get(x, "Name") == "Humidity"));
                // The comparison is set as a string, and after the refresh it is read back as
                // ComparisonType.Above.
                Set(trigger, "SelectedComparisonType", "Above");
                Set(trigger, "Value", 60m);
                Set(trigger, "ResetThreshold", 55m);
                Save(app, page);
                // Save has already waited for the update toast, so the list is checked with no
                // further wait.
                Assert.Contains(Listed(app, "Sensor Triggers"), r => r.Name == "Dry the air");

                var saved = Refresh(app).SensorTriggers.Single(r => r.Name == "Dry the air").DeviceSensorTrigger;
                // The stored SensorId must be the sensor whose Guid is given here.
                Assert.Equal(Guid.Parse("5e000000-0000-4000-8000-000000000112"), saved.SensorId);
                Assert.Equal(Elnorex.Models.Operational.ComparisonType.Above, saved.ComparisonType);
            }
        }

        [Fact]
        public void ACropSteeringProgramIsCheckedBySavingAndThenSavedToTheController()
        {
            // a second rule group, first by name: the tab keeps to the controller's first group, its rules and its programs
            lock (cloud.Store.Gate)
                cloud.Store.Containers.Single(c => (string)c["Name"] == "Flower Room")["RuleGroups"].AsArray().Add(new JsonObject { ["Id"] = Guid.NewGuid().ToString(), ["Name"] = "Early Flower" });
            // The app logs in after the extra group has been added to the store, so it loads that
            // group from the start.
            using (var app = AppHost.LogIn())
            {
                var page = Open<CropSteeringDetailsPage>(app, OpenRulesTab(app), "Add Crop Steering Program");
                var program = page.BindingContext;
                Set(program, "DisplayName", "Week 3 steering");
                Select(program, "Drip Pump");
                Set(program, "LightsOnTime", new TimeSpan(6, 0, 0));
                Set(program, "IrrigationEndTime", new TimeSpan(15, 0, 0));
                ((IMenuItemController)page.ToolbarItems.Single(i => i.Text == "Save")).Activate();
                // The wait ends once saving has finished and RampUpTargetError holds a message.
                app.RunUntil(() => !(bool)Get(program, "IsSaving") && !string.IsNullOrEmpty((string)Get(program, "RampUpTargetError")), "the missing target to be told");

                Set(program, "RampUpTarget", 45m);
                Set(program, "DryBackTarget", 30m);
                Set(program, "AdditionalDryBack", 2m);
                Set(program, "MaintenanceDryBack", 3m);
                Set(program, "OnePercentShotSize", 20);
                Set(program, "RampUpShotSize", 2m);
                Set(program, "RampUpShotInterval", 15m);
                // With every target filled in, the same page now saves and closes.
                Save(app, page);
                app.RunUntil(() => Listed(app, "Crop Steering").Any(r => r.Name == "Week 3 steering"), "the program to be listed");

                // RampUpTarget is read back after a refresh, to check that the controller's copy
                // has the entered value.
                Assert.Contains(Refresh(app).CropSteeringPrograms, r => r.Name == "Week 3 steering" && r.CropSteeringProgram.RampUpTarget == 45m);
            }
        }

        [Fact]
        public void ASensorAlertIsSavedWithASecondEmailAddress()
        {
            using (var app = AppHost.LogIn())
            {
                var page = Open<AlertDetailsPage>(app, OpenRulesTab(app), "Add Alert");
                var alert = page.BindingContext;
                // Index 0 picks the first sensor, and the assert below expects the alert to be
                // named after it, "Air Temperature Alert".
                Set(alert, "SelectedSensorIndex", 0);
                Set(alert, "SelectedComparisonType", "Above");
                Set(alert, "Threshold", 85m);
                Set(alert, "NewEmailAddress", "night.shift@example.com");
                ((ICommand)Get(alert, "NewEmailAddressCompletedCommand")).Execute(null);
                // updatesController is false because an alert save is not expected to produce the
                // controller update toast, so Save waits only for the page to close.
                Save(app, page, updatesController: false);
                Assert.Contains(Listed(app, "Alerts"), r => r.Name == "Air Temperature Alert");

                var saved = Refresh(app).Alerts.Single(r => r.Name == "Air Temperature Alert").SensorAlert;
                Assert.Equal(85m, saved.Threshold);
                // The stored addresses are joined with a comma, the user's own email first.
                Assert.Equal(CloudFixture.Email + ",night.shift@example.com", saved.EmailAddresses);

                // after the pull, the seeded alert opens with its sensor and saves
                page = Open<AlertDetailsPage>(app, RulesOnScreen(app), "Humidity Alert");
                // The seeded alert is opened from the list fetched again after the refresh.
                Set(page.BindingContext, "Threshold", 75m);
                Save(app, page, updatesController: false);
                Assert.Equal(75m, Refresh(app).Alerts.Single(r => r.Name == "Humidity Alert").SensorAlert.Threshold);
            }
        }

        [Fact]
        public void ARuleGroupOpensWithItsNameAndItsDuplicateOpensAsTheCopy()
        {
            // the paid branch: test code marks the Flower Room paid
            JsonNode flowerRoom;
            // The store is changed under Gate, and the node is kept so the finally block can undo
            // the change.
            lock (cloud.Store.Gate)
                (flowerRoom = cloud.Store.Containers.Single(c => (string)c["Name"] == "Flower Room"))["HasPaidSubscription"] = true;
            // The finally block runs even when an assert fails, so the shared store goes back to
            // unpaid.
            try
            {
                using (var app = AppHost.LogIn())
                {
                    OpenRulesTab(app);
                    // The group list is found inside the RulesMenuPage of the current page.
                    var groups = AppHost.Views(AppHost.Views(Android.Host.AndroidHostRuntime.CurrentPage).OfType<RulesMenuPage>().Single()).OfType<ListView>().Single();
                    groups.ItemsSource.Cast<RuleGroupViewModel>().Single(g => g.Name == "Flower").DetailsCommand.Execute();
                    var page = app.WaitFor<RuleGroupDetailsPage>();
                    // The details page shows the group's name in its only LabeledEntry.
                    Assert.Equal("Flower", AppHost.Views(page).OfType<LabeledEntry>().Single().Text);

                    ((IMenuItemController)page.ToolbarItems.Single(i => i.Text == "Duplicate")).Activate();
                    // The copy opens as a second RuleGroupDetailsPage, so the wait needs a page of
                    // that type that is not the one already open.
                    app.RunUntil(() => Android.Host.AndroidHostRuntime.CurrentPage is RuleGroupDetailsPage copy && copy != page, "the copy to open");
                    Assert.Equal("Copy of Flower", AppHost.Views(Android.Host.AndroidHostRuntime.CurrentPage).OfType<LabeledEntry>().Single().Text);

                    // back in the list, the copy is there and the controller runs the one group, the Flower group
                    RuleGroupViewModel group(string name) => groups.ItemsSource.OfType<RuleGroupViewModel>().SingleOrDefault(g => g.Name == name);
                    // The back button returns the user to the group list.
                    Application.Current.MainPage.SendBackButtonPressed();
                    app.RunUntil(() => group("Copy of Flower") != null, "the copy in the list");
                    // Single(g => g.IsActive) requires that exactly one group is active, and that
                    // it is Flower.
                    Assert.Equal("Flower", groups.ItemsSource.OfType<RuleGroupViewModel>().Single(g => g.IsActive).Name);

                    // the copy activated from the list: its updateConfig reloads the controller
                    app.Answer("Yes");
                    // "Yes" was queued above for the confirmation that activating raises, and
                    // ReloadAfter waits for the reloads that follow.
                    ReloadAfter(app, () => group("Copy of Flower").IsActive = true);

                    // renamed on its page: the list shows the new name
                    group("Copy of Flower").DetailsCommand.Execute();
                    page = app.WaitFor<RuleGroupDetailsPage>();
                    ((RuleGroupDetailsViewModel)page.BindingContext).Name = "Late Flower";
                    // The current ItemsSource reference is kept so the wait below can see when the
                    // list is replaced.
                    var shown = groups.ItemsSource;
                    ((IMenuItemController)page.ToolbarItems.Single(i => i.Text == "Save")).Activate();
                    app.RunUntil(() => groups.ItemsSource != shown, "the list's refresh");
                    // The renamed group is now listed under its new name.
                    Assert.NotNull(group("Late Flower"));

                    // on its page, after a rule deleted (updateConfig), another rule edited and then deleted show as such
                    var rules = AppHost.Views(page).OfType<RulesMenuView>().Single().ViewModel;
                    // The schedule is opened from the rules view inside the group's page, not from
                    // the tab.
                    Open<ScheduleDetailsPage>(app, rules, "Lights on");
                    // "Yes" is queued for the delete confirmation before Delete is tapped.
                    app.Answer("Yes");
                    ReloadAfter(app, () => JournalJobTests.TapToolbar(app, "Delete"));
                    // After the delete, the app returns to the group's page.
                    app.WaitFor<RuleGroupDetailsPage>();
                    var bar = Open<ScheduleDetailsPage>(app, rules, "Light bar weekdays");
                    Set(bar.BindingContext, "EndTime", new TimeSpan(21, 0, 0));
                    // This edit's save reloads the controller, so it is wrapped in ReloadAfter.
                    ReloadAfter(app, () => Save(app, bar));
                    app.RunUntil(() => Listed(app, "Schedules").Single(r => r.Name == "Light bar weekdays").DeviceSchedule.EndTime == new TimeSpan(21, 0, 0), "the new end time in the list");
                    Open<ScheduleDetailsPage>(app, rules, "Light bar weekdays");
                    app.Answer("Yes");
                    // This second delete is not wrapped in ReloadAfter; the wait below checks the
                    // list instead.
                    JournalJobTests.TapToolbar(app, "Delete");
                    app.WaitFor<RuleGroupDetailsPage>();
                    // Both deleted schedules must be gone from the list.
                    app.RunUntil(() => Listed(app, "Schedules").All(r => r.Name != "Light bar weekdays" && r.Name != "Lights on"), "the deleted rules to leave the list");
                }
            }
            finally
            {
                lock (cloud.Store.Gate)
                {
                    // This puts the change back for the class's other tests.
                    flowerRoom["HasPaidSubscription"] = false;
                    // Flower becomes the only active group again, undoing the activation made in
                    // the test.
                    foreach (var group in flowerRoom["RuleGroups"].AsArray())
                        group["IsActive"] = (string)group["Name"] == "Flower";
                }
            }
        }

        [Fact]
        public void AScheduleMovedFromMondayToTuesdayIsSavedForTuesdayOnly()
        {
            using (var app = AppHost.LogIn())
            {
                var page = Open<ScheduleDetailsPage>(app, OpenRulesTab(app), "Lights on");
                // Setting the days twice checks that the second value replaces the first rather
                // than adding to it.
                Set(page.BindingContext, "DaysOfWeek", DayOfWeek.Monday);
                Set(page.BindingContext, "DaysOfWeek", DayOfWeek.Tuesday);
                // The label shows only "Tuesday".
                Assert.Contains(AppHost.Views(page).OfType<Label>(), l => l.Text == "Tuesday");
                Save(app, page);
                // The refresh shows the stored days as Tuesday only.
                Assert.Equal(DayOfWeek.Tuesday, Refresh(app).Schedules.Single(r => r.Name == "Lights on").DeviceSchedule.DaysOfWeek);
            }
        }

        [Fact]
        public void AManualTaskSavedWithTwoOverriddenDevicesKeepsBothOverrides()
        {
            using (var app = AppHost.LogIn())
            {
                var page = Open<ManualTaskDetailsPage>(app, OpenRulesTab(app), "Add Manual Task");
                // The concrete view model type is needed to reach SelectedDeviceOverrides and
                // OverrideDevices directly.
                var task = (ManualTaskDetailsViewModel)page.BindingContext;
                Set(task, "DisplayName", "Air out");
                Select(task, "Dehumidifier");
                foreach (var device in new[] { "Exhaust Fan", "Circulation Fan" })
                    task.SelectedDeviceOverrides.Add(task.OverrideDevices.Single(d => d.Device.Name == device));
                // Duration is set after the two override devices have been added.
                Set(task, "Duration", TimeSpan.FromMinutes(10));
                // the controller the page saves into, as the list shows it until the controller's reload
                var controller = Elnorex.Mobile.App.ApplicationService.SelectedController;
                // This save waits for the update toast, as the other saves do.
                Save(app, page);

                // The task is read from the controller object captured before Save, which is what
                // the list shows until the controller reloads.
                var saved = controller.ManualTasks.Single(t => t.DisplayName == "Air out");
                // Each override stores one entry per device in every parallel list, so each list
                // holds two.
                Assert.Equal(2, saved.AdditionalDeviceIds.Count());
                Assert.Equal(new[] { true, true }, saved.AdditionalIsDeviceOverrides);
                Assert.Equal(2, saved.AdditionalThrottles.Count());
                Assert.Equal(2, saved.AdditionalBacnetValues.Count());
            }
        }

        [Fact]
        public void ARuleGroupTheCloudNoLongerHasStaysInactiveWhenActivatedAndTheUserIsTold()
        {
            JsonNode flowerRoom;
            // Dry Back is added as an inactive group, and this same node is removed from the store
            // later.
            var gone = new JsonObject { ["Id"] = Guid.NewGuid().ToString(), ["Name"] = "Dry Back", ["IsActive"] = false };
            lock (cloud.Store.Gate)
            {
                (flowerRoom = cloud.Store.Containers.Single(c => (string)c["Name"] == "Flower Room"))["HasPaidSubscription"] = true;
                // Both changes are made under a single lock, before the app logs in.
                flowerRoom["RuleGroups"].AsArray().Add(gone);
            }
            // The finally block puts the subscription back and removes Dry Back even if an assert
            // fails.
            try
            {
                using (var app = AppHost.LogIn())
                {
                    OpenRulesTab(app);
                    var groups = AppHost.Views(AppHost.Views(Android.Host.AndroidHostRuntime.CurrentPage).OfType<RulesMenuPage>().Single()).OfType<ListView>().Single();
                    RuleGroupViewModel group(string name) => groups.ItemsSource.OfType<RuleGroupViewModel>().Single(g => g.Name == name);
                    // The wait ends once Dry Back appears in the list, so it is present in the
                    // list's items before being removed from the store.
                    app.RunUntil(() => groups.ItemsSource?.OfType<RuleGroupViewModel>().Any(g => g.Name == "Dry Back") == true, "the groups list");

                    // removed from the cloud (on another phone) while the list shows it
                    lock (cloud.Store.Gate)
                        flowerRoom["RuleGroups"].AsArray().Remove(gone);
                    // "Yes" is queued for the activation confirmation before IsActive is set.
                    app.Answer("Yes");
                    group("Dry Back").IsActive = true;
                    // The wait ends when Flower is no longer updating, which is how the test tells
                    // the activation attempt has finished.
                    app.RunUntil(() => !group("Flower").IsUpdating, "the activation");

                    Assert.False(group("Dry Back").IsActive);
                    Assert.True(group("Flower").IsActive);
                    // Assert.Single requires exactly one alert with the not-found text.
                    Assert.Single(app.Alerts, a => a.Contains("The record was not found."));
                }
            }
            finally
            {
                lock (cloud.Store.Gate)
                {
                    flowerRoom["HasPaidSubscription"] = false;
                    flowerRoom["RuleGroups"].AsArray().Remove(gone);
                }
            }
        }

        /// <summary>The user taps the Rules tab and waits for the rules of the selected controller.</summary>
        static RulesMenuViewModel OpenRulesTab(AppHost app)
        {
            var home = app.WaitFor<HomeTabbedPage>();
            // The wait covers the controller load after login, before the tab is selected.
            app.RunUntil(() => Elnorex.Mobile.App.ApplicationService.SelectedController != null, "the controller to load");
            var tabs = (RadTabView)home.Content;
            // The tab is chosen by its header text, so a renamed header makes Single() throw.
            tabs.SelectedItem = tabs.Items.Single(i => ((TabViewHeaderItemEx)i.Header).Text == "Rules");
            return RulesOnScreen(app);
        }

        static RulesMenuViewModel RulesOnScreen(AppHost app)
        {
            RulesMenuViewModel rules = null;
            // The cast requires HomeTabbedPage to be the current page. The wait also needs
            // AllRules to have at least one section, not just a view model.
            app.RunUntil(() => (rules = AppHost.Views(((HomeTabbedPage)Android.Host.AndroidHostRuntime.CurrentPage)).OfType<RulesMenuView>().Single().ViewModel)?.AllRules?.Any() == true, "the rules list");
            return rules;
        }

        /// <summary>A section of the rules list on screen, as its list shows it.</summary>
        static RuleViewCollection Listed(AppHost app, string section)
        {
            // Single() requires exactly one RulesMenuView on the current page, which may be the
            // home page or a rule group's page.
            var view = AppHost.Views(Android.Host.AndroidHostRuntime.CurrentPage).OfType<RulesMenuView>().Single();
            // The view's Content must be a RefreshView wrapping a CollectionView. The section is
            // picked by Name from the items that view shows.
            return ((IEnumerable)((CollectionView)((RefreshView)view.Content).Content).ItemsSource).Cast<RuleViewCollection>().Single(c => c.Name == section);
        }

        /// <summary>The user pulls the list down: the controller is read again from the cloud.</summary>
        static RulesMenuViewModel Refresh(AppHost app)
        {
            app.WaitFor<HomeTabbedPage>();
            var view = AppHost.Views(Android.Host.AndroidHostRuntime.CurrentPage).OfType<RulesMenuView>().Single();
            var refreshView = (RefreshView)view.Content;
            // Setting IsRefreshing has the same effect as the user pulling the list down.
            refreshView.IsRefreshing = true;
            // The wait ends once the view sets IsRefreshing back to false.
            app.RunUntil(() => !refreshView.IsRefreshing, "the refresh");
            // The view model returned is the one in place after the refresh.
            return view.ViewModel;
        }

        static T Open<T>(AppHost app, RulesMenuViewModel rules, string name) where T : Page
        {
            // First() searches every section by name, so "Add ..." rows and rules alike can be
            // opened; if names repeat, the first match wins.
            rules.SelectedRuleView = rules.AllRules.SelectMany(c => c).First(r => r.Name == name);
            // The caller names the page type it expects, and WaitFor waits for that type.
            return app.WaitFor<T>();
        }

        /// <summary>The user ticks a device in the devices picker.</summary>
        static void Select(object rule, string device)
        {
            // Each entry in Devices wraps a Device whose Name is matched below.
            var devices = ((IEnumerable)Get(rule, "Devices")).Cast<object>();
            ((IList)Get(rule, "SelectedDevices")).Add(devices.Single(d => (string)Get(Get(d, "Device"), "Name") == device));
        }

        /// <summary>The user taps Save; the rule is saved, the controller told, and the page closes.</summary>
        void Save(AppHost app, Page page, bool updatesController = true)
        {
            // The toast text length is taken before the save, so only toasts written after it
            // count.
            var before = toasts.ToString().Length;
            var save = page.ToolbarItems.Single(i => i.Text == "Save");
            // The wait covers both the toolbar item being enabled and the view model not already
            // saving.
            app.RunUntil(() => save.IsEnabled && !(bool)Get(page.BindingContext, "IsSaving"), "Save to be ready");
            ((IMenuItemController)save).Activate();
            // Leaving the page is the sign that the save has been accepted.
            app.RunUntil(() => Android.Host.AndroidHostRuntime.CurrentPage != page, "the page to close");
            if (updatesController)
                app.RunUntil(() => toasts.ToString().Substring(before).Contains(DialogPrompts.ControllerConfigUpdateCompleted), "the controller's update");
        }

        /// <summary>The user's step, and the controller reloaded after the updateConfig it sent (once for each of its devices: until a second passes without a reload).</summary>
        static void ReloadAfter(AppHost app, Action step)
        {
            // The controller loaded before the step is the baseline for spotting a reload.
            var loaded = Elnorex.Mobile.App.ApplicationService.SelectedController;
            step();
            var last = loaded;
            // The stopwatch measures the time since the last change of SelectedController.
            var quiet = System.Diagnostics.Stopwatch.StartNew();
            app.RunUntil(() =>
            {
                // Each new controller object counts as a reload and restarts the quiet period.
                if (Elnorex.Mobile.App.ApplicationService.SelectedController != last)
                {
                    last = Elnorex.Mobile.App.ApplicationService.SelectedController;
                    quiet.Restart();
                }
                // For example, with reloads at 0.2 s and 0.7 s, the quiet period restarts at 0.7 s
                // and the wait ends after about 1.7 s. If no reload happens at all, last stays
                // equal to loaded and the wait runs until it times out.
                return last != loaded && quiet.Elapsed > TimeSpan.FromSeconds(1);
            }, "the controller's reload");
        }

        /// <summary>
        /// GetProperty returns null for an unknown name, so a misspelt property fails here with
        /// NullReferenceException.
        /// </summary>
        static object Get(object viewModel, string property) => viewModel.GetType().GetProperty(property).GetValue(viewModel);

        /// <summary>
        /// The setter runs just as it would when a binding writes to it.
        /// </summary>
        static void Set(object viewModel, string property, object value) => viewModel.GetType().GetProperty(property).SetValue(viewModel, value);
    }
}
