/*
 * Drives the Cameras tab against the cloud's seeded Nest account. The tests list the cameras, open
 * a shared camera's page, disconnect the account and connect it again with a PIN read from the
 * authorization page, reopen a camera, and watch one. Watching a camera covers putting it on the
 * dashboard, saving a snapshot to the journal and editing snapshot schedules. The cameras view
 * model is reached through reflection and dynamic (prop, SetValue), reading and setting the
 * properties its page binds. Each step waits on the view model's flags or on a page appearing.
 * Tabs and toolbar buttons go through JournalJobTests' OpenTab and TapToolbar.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.Host;
using Elnorex.Mobile.Areas.Cameras.ViewModels;
using Elnorex.Mobile.Areas.Cameras.Views;
using Elnorex.Mobile.Areas.Dashboard.Views;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Areas.Journal.Views;
using Elnorex.Mobile.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>The Cameras tab: the seeded account has its Nest account linked and two cameras, "Flower Cam" and the publicly shared "Veg Cam".</summary>
    [Collection(AppHost.Collection)]
    public class CamerasJobTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// Opens the tab and runs the app until ready holds on the tab's binding context, given as
        /// dynamic so that callers can pass any of its flags. It returns the tab's view.
        /// </summary>
        static ContentView openCameras(AppHost app, Func<dynamic, bool> ready, string what)
        {
            var cameras = JournalJobTests.OpenTab<NestCamerasPage>(app, "Cameras");
            app.RunUntil(() => ready(cameras.BindingContext), what);
            return cameras;
        }

        /// <summary>
        /// Reads a public property by name. A missing name gives a NullReferenceException, and a
        /// wrong T gives an InvalidCastException.
        /// </summary>
        static T prop<T>(object viewModel, string name) => (T)viewModel.GetType().GetProperty(name).GetValue(viewModel);

        /// <summary>The page's labelled control (the app's own Views.Forms controls) of the type that shows the title.</summary>
        static Element labelled(System.Collections.Generic.IEnumerable<Element> views, string type, string title) =>
            views.Single(e => e.GetType().Name == type && prop<string>(e, "Title") == title);

        [Fact]
        public void TheUserDisconnectsTheNestAccountAndConnectsItAgainWithThePin()
        {
            using (var app = AppHost.LogIn())
            {
                // SelectCameraVisible becoming true is the sign that the camera list has loaded.
                var page = openCameras(app, vm => prop<bool>(vm, "SelectCameraVisible"), "the camera list");
                var viewModel = page.BindingContext;
                // Checks the names and their order. Each camera is read through dynamic, by its
                // name member.
                Assert.Equal(new[] { "Flower Cam", "Veg Cam" }, prop<System.Collections.IEnumerable>(viewModel, "NestCameras").Cast<dynamic>().Select(c => (string)c.name));

                // the publicly shared camera's Public Share row opens its share page, which loads
                viewModel.GetType().GetProperty("SelectedNestCamera").SetValue(viewModel, prop<System.Collections.IEnumerable>(viewModel, "NestCameras").Cast<dynamic>().Last());
                // Setting SelectedNestCamera stands in for tapping the camera's row, which opens
                // its page.
                var shared = app.WaitFor<NestCameraPage>();
                // The Public Share row has nowhere to go until the share address has loaded.
                app.RunUntil(() => ((NestCameraViewModel)shared.BindingContext).PublicShareUri != null, "the share address");
                prop<System.Windows.Input.ICommand>(labelled(AppHost.Views(shared), "LabeledLabel", "Public Share"), "TapCommand").Execute(null);
                var share = app.WaitFor<WebViewPage>();
                Assert.Equal("Veg Cam", share.Title);
                // The host prints "[web] <address> <status>" for each load. A 200 line for the
                // page's address means the share page loaded.
                app.RunUntil(() => app.Screen.Contains($"[web] {share.Url} 200"), "the share page to load");
                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<NestCameraPage>();
                // Two backs return from the share page and the camera page to the tabs.
                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<HomeTabbedPage>();

                // The answer is queued before the tap, so the confirm dialog that Disconnect
                // raises gets "Yes" without waiting.
                app.Answer("Yes");
                app.Tap("Disconnect Camera Account");
                app.RunUntil(() => prop<bool>(viewModel, "RequestAccessVisible") && !prop<bool>(viewModel, "IsLoading"), "the connect button");

                // the app opens the authorization page in the browser; the user reads the PIN there
                var console = Console.Out;
                var browser = new StringWriter();
                Console.SetOut(browser);
                try
                {
                    app.Tap("Connect Account");
                    app.RunUntil(() => browser.ToString().Contains("Launcher: open "), "the browser to open");
                }
                finally
                {
                    // Restored in finally, so later output reaches the console even when the wait
                    // fails.
                    Console.SetOut(console);
                }

                // Captures the address up to the first whitespace.
                var address = Regex.Match(browser.ToString(), @"Launcher: open (\S+)").Groups[1].Value;
                string pin;
                using (var http = new HttpClient())
                {
                    // Fetches the authorization page from the cloud and reads the PIN that follows
                    // "PIN in the app: ". The blocking .Result holds the test's thread, the app's
                    // main thread, so the app does not run meanwhile.
                    pin = Regex.Match(http.GetStringAsync(address).Result, @"PIN in the app: (\S+)").Groups[1].Value;
                }

                // Stands in for typing the PIN into its entry.
                viewModel.GetType().GetProperty("AuthorizationPin").SetValue(viewModel, pin);
                app.Tap("Submit");
                // Done once the list is back and the PIN panel is hidden.
                app.RunUntil(() => prop<bool>(viewModel, "SelectCameraVisible") && !prop<bool>(viewModel, "SubmitAuthorizationPinVisible"), "the cameras again");
                // The disconnect's confirm dialog is the only alert allowed.
                Assert.DoesNotContain(app.Alerts, a => !a.Contains("Confirm"));
            }
        }

        [Fact]
        public void TheSameCameraTappedAgainAfterGoingBackOpensAgain()
        {
            using (var app = AppHost.LogIn())
            {
                var viewModel = openCameras(app, vm => prop<bool>(vm, "SelectCameraVisible"), "the camera list").BindingContext;
                var camera = prop<System.Collections.IEnumerable>(viewModel, "NestCameras").Cast<dynamic>().First(c => c.name == "Flower Cam");
                viewModel.GetType().GetProperty("SelectedNestCamera").SetValue(viewModel, camera);
                var first = app.WaitFor<NestCameraPage>();
                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<HomeTabbedPage>();

                // The same camera is selected a second time. NotSame shows that a new page was
                // pushed, not the first one left on screen.
                viewModel.GetType().GetProperty("SelectedNestCamera").SetValue(viewModel, camera);
                var again = app.WaitFor<NestCameraPage>();
                Assert.NotSame(first, again);
                Assert.Equal("Flower Cam", again.Title);
            }
        }

        [Fact]
        public void TheUserWatchesACameraShowsItOnTheDashboardSavesASnapshotAndSchedulesSnapshots()
        {
            using (var app = AppHost.LogIn())
            {
                var viewModel = openCameras(app, vm => prop<bool>(vm, "SelectCameraVisible"), "the camera list").BindingContext;
                // tapping the camera's row selects it
                var camera = prop<System.Collections.IEnumerable>(viewModel, "NestCameras").Cast<dynamic>().First(c => c.name == "Flower Cam");
                viewModel.GetType().GetProperty("SelectedNestCamera").SetValue(viewModel, camera);
                var cameraPage = app.WaitFor<NestCameraPage>();
                var watch = (NestCameraViewModel)cameraPage.BindingContext;
                Assert.Equal("Flower Cam", cameraPage.Title);

                // K3 as far as it runs here: the snapshot refreshes from the camera's address
                app.RunUntil(() => watch.LastImageBytes != null && watch.ImageSource != null && !watch.IsLoading, "the camera's picture");
                // The wait above leaves a picture to tap, which opens the full-screen view.
                watch.ImageTappedCommand.Execute();
                app.WaitFor<FullScreenNestCameraPage>();
                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<NestCameraPage>();

                // K4: the switch puts the camera on the dashboard
                var labels = AppHost.Views(cameraPage).ToList();
                // The control is found by its type name and Title. Single fails if there are none
                // or two.
                var toggle = labelled(labels, "LabeledSwitch", "Show on Dashboard");
                toggle.GetType().GetProperty("IsToggled").SetValue(toggle, true);
                // Read from the static app service. nest-cam-0001 is Flower Cam's device id, as
                // the dashboard check below matches it.
                Assert.Contains("nest-cam-0001", Elnorex.Mobile.App.ApplicationService.DashboardCameras);

                // K5: the snapshot goes into today's journal (read at the end)
                var save = labelled(labels, "LabeledLabel", "Journal");
                prop<System.Windows.Input.ICommand>(save, "TapCommand").Execute(null);
                // The label is back to its idle text, with its command set again, once the save
                // has finished.
                app.RunUntil(() => prop<string>(save, "Text") == "Save Snapshot" && prop<object>(save, "TapCommand") != null, "the snapshot to be saved");

                // K6: a snapshot schedule at 14:30, moved to 15:00, then deleted
                prop<System.Windows.Input.ICommand>(labelled(labels, "LabeledLabel", "Schedules"), "TapCommand").Execute(null);
                // The page's single toolbar item adds a schedule.
                var schedules = app.WaitFor<NestSchedulesPage>();
                ((IMenuItemController)schedules.ToolbarItems.Single()).Activate();
                var details = app.WaitFor<NestScheduleDetailsPage>();
                // Sets the time as the picker would, then Save returns to the list.
                details.BindingContext.GetType().GetProperty("SnapshotTime").SetValue(details.BindingContext, new TimeSpan(14, 30, 0));
                JournalJobTests.TapToolbar(app, "Save");
                app.WaitFor<NestSchedulesPage>();
                Func<string[]> rows = () => ((System.Collections.IEnumerable)prop<object>(schedules.BindingContext, "Schedules")).Cast<object>()
                    .Select(r => prop<string>(r, "FormattedSchedule")).ToArray();
                // The expected row uses the current culture's short time. For example, 14.5 hours
                // gives "2:30 PM" under en-US and "14:30" under many others.
                app.RunUntil(() => rows().SequenceEqual(new[] { DateTime.Today.AddHours(14.5).ToString("t") }), "the new schedule in the list");

                var row = ((System.Collections.IEnumerable)prop<object>(schedules.BindingContext, "Schedules")).Cast<object>().Single();
                // Selecting the only row opens it for editing. The list then holding only 15:00
                // shows that an edit replaces the schedule rather than adding one.
                schedules.BindingContext.GetType().GetProperty("SelectedSchedule").SetValue(schedules.BindingContext, row);
                details = app.WaitFor<NestScheduleDetailsPage>();
                details.BindingContext.GetType().GetProperty("SnapshotTime").SetValue(details.BindingContext, new TimeSpan(15, 0, 0));
                JournalJobTests.TapToolbar(app, "Save");
                app.WaitFor<NestSchedulesPage>();
                app.RunUntil(() => rows().SequenceEqual(new[] { DateTime.Today.AddHours(15).ToString("t") }), "the moved schedule in the list");

                // a second one at 20:00, deleted from the list (the row's Delete action)
                ((IMenuItemController)schedules.ToolbarItems.Single()).Activate();
                details = app.WaitFor<NestScheduleDetailsPage>();
                details.BindingContext.GetType().GetProperty("SnapshotTime").SetValue(details.BindingContext, new TimeSpan(20, 0, 0));
                JournalJobTests.TapToolbar(app, "Save");
                app.WaitFor<NestSchedulesPage>();
                // The second schedule makes two rows, before the evening one is picked out by its
                // time.
                app.RunUntil(() => rows().Length == 2, "the second schedule in the list");
                var evening = ((System.Collections.IEnumerable)prop<object>(schedules.BindingContext, "Schedules")).Cast<object>()
                    .Single(r => prop<string>(r, "FormattedSchedule") == DateTime.Today.AddHours(20).ToString("t"));
                // Runs the row's delete command directly. The count falling from 2 to 1 shows that
                // only that schedule went.
                prop<System.Windows.Input.ICommand>(evening, "DeleteConfirmedCommand").Execute(null);
                app.RunUntil(() => rows().Length == 1, "the second schedule to go");

                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<NestCameraPage>();
                Application.Current.MainPage.SendBackButtonPressed();
                var dashboard = JournalJobTests.OpenTab<SensorsDashboardPage>(app, "Dashboard");
                // The dashboard holds a camera view bound to a view model whose camera has the
                // Flower Cam's device id.
                app.RunUntil(() => AppHost.Views(dashboard).OfType<NestCameraView>().Any(v => (v.BindingContext as NestCameraViewModel)?.NestCamera.device_id == "nest-cam-0001"),
                    "the camera on the dashboard");
                var journal = (JournalViewModel)JournalJobTests.OpenTab<JournalPage>(app, "Journal").BindingContext;
                // One image counts only once loading has stopped, so the saved snapshot is in
                // today's journal.
                app.RunUntil(() => journal.JournalImageViewModels?.Count == 1 && !journal.ImagesAreLoading, "the snapshot in the journal");

                // read back from the service after a restart
                app.Restart();
                // After the restart the stored controller holds only 15:00: the 14:30 schedule was
                // moved and the 20:00 one deleted. A null anywhere in the chain makes == true
                // false, so the wait keeps running until the controller has loaded.
                app.RunUntil(() => Elnorex.Mobile.App.ApplicationService?.SelectedController?.NestCameraSchedules?
                    .Select(s => s.SnapshotTime).SequenceEqual(new[] { new TimeSpan(15, 0, 0) }) == true, "the stored schedule");
            }
        }
    }
}
