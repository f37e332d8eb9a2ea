/*
 * Drives the logged-in app through Settings, Configure Modules and a module's details page, then
 * changes a sensor or device and reads back what the service stored. The view models are reached
 * by property name through get and set, so each step changes them the way a binding would, and a
 * renamed property fails only when the test runs. openRow carries each test from the dashboard to
 * the row's own page. After saving or calibrating, reload restarts the app and returns the
 * selected controller, so the asserts check service data rather than the edited view model. Tests
 * on the Veg Room call choose before openRow, because openRow works on whichever controller is
 * selected.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Android.Host;
using Elnorex.Mobile.Areas.Modules.Views;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>Settings → Configure Modules → a module → a sensor or device of the first controller (Flower Room).</summary>
    [Collection(AppHost.Collection)]
    public class ModulesJobTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// One CloudFixture instance is shared by every test in this class, so changes a test
        /// writes into its store stay there for the class's other tests.
        /// </summary>
        readonly CloudFixture cloud;

        public ModulesJobTests(CloudFixture cloud) => this.cloud = cloud;

        // the Modules area's view models and rows are the app's internal types: read as the bindings read them
        static object get(object item, string name) => item.GetType().GetProperty(name).GetValue(item);

        /// <summary>
        /// Writes through the property's setter, so the setter's own code runs as it would for a
        /// binding. An unknown name makes GetProperty return null, and the call then throws
        /// NullReferenceException.
        /// </summary>
        static void set(object item, string name, object value) => item.GetType().GetProperty(name).SetValue(item, value);

        /// <summary>Gear on the dashboard → "Configure Modules" → the module → the row (sensor or device) of that name.</summary>
        static Page openRow(AppHost app, string module, string row, string list)
        {
            // The settings page is reached from the dashboard's gear, and the "Configure Modules"
            // entry is chosen on it.
            AccountSteps.Choose(AccountSteps.OpenSettings(app), "Configure Modules");

            var modules = app.WaitFor<ModulesPage>();
            // Single() requires exactly one ModulesView on the page; its BindingContext is the
            // modules view model whose properties are read below.
            var modulesView = AppHost.Views(modules).OfType<ModulesView>().Single().BindingContext;
            object moduleRow = null;
            // The assignment inside the lambda keeps the matched row for the next line. The ?.
            // covers a Modules list that is still null while loading. The Name match is exact, and
            // if names repeat, the first one wins.
            app.RunUntil(() => (moduleRow = ((IEnumerable)get(modulesView, "Modules"))?.Cast<object>().FirstOrDefault(m => (string)get(m, "Name") == module)) != null, "the module " + module);
            set(modulesView, "SelectedModule", moduleRow);

            // Selecting the module is what the test expects to push ModuleDetailsPage; it waits
            // for that page before reading its lists.
            var details = app.WaitFor<ModuleDetailsPage>();
            object target = null;
            // list names the details view model's collection, either "Sensors" or "Devices", and
            // row is matched against each item's Name in the same way as the module.
            app.RunUntil(() => (target = ((IEnumerable)get(details.BindingContext, list))?.Cast<object>().FirstOrDefault(r => (string)get(r, "Name") == row)) != null, "the row " + row);
            ((ICommand)get(target, "SelectCommand")).Execute(null);
            // The wait ends only when the current page is neither this details page nor any other
            // ModuleDetailsPage, so it returns the page that SelectCommand opened.
            app.RunUntil(() => AndroidHostRuntime.CurrentPage != details && !(AndroidHostRuntime.CurrentPage is ModuleDetailsPage), "the row's page");
            // The caller casts the result, so a row that opens a different page type fails there
            // with InvalidCastException.
            return AndroidHostRuntime.CurrentPage;
        }

        /// <summary>The app starts again (the user stays logged in): the first controller as the service now tells it.</summary>
        static Elnorex.Services.CloudApi.Models.Container reload(AppHost app)
        {
            // The old Application is kept so the wait can tell the restarted instance apart from
            // it.
            var before = Application.Current;
            app.Restart();
            // All three conditions must hold together: a new Application, the home page showing,
            // and a controller selected.
            app.RunUntil(() => Application.Current != before && AndroidHostRuntime.CurrentPage is HomeTabbedPage
                && Elnorex.Mobile.App.ApplicationService.SelectedController != null, "the home page after a restart");
            // The returned Container is the one loaded after the restart, so its values come from
            // the service and not from the edited view model.
            return Elnorex.Mobile.App.ApplicationService.SelectedController;
        }

        /// <summary>The flyout: the user picks the controller of that name.</summary>
        static void choose(AppHost app, string controller)
        {
            app.WaitFor<HomeTabbedPage>();
            // The flyout list comes from ControllerListJobTests, and the row is found by the
            // controller's name.
            var rooms = ControllerListJobTests.OpenFlyout(app);
            rooms.SelectedItem = AccountSteps.Row(rooms, controller);
            // Waiting on IsSelectedControllerChanging as well as the name keeps openRow from
            // starting before the switch has finished.
            app.RunUntil(() => Elnorex.Mobile.App.ApplicationService.SelectedController?.Name == controller
                && !Elnorex.Mobile.App.ApplicationService.IsSelectedControllerChanging, "the controller " + controller);
        }

        [Fact]
        public void TheUserRenamesASensorAndOffsetsItsReading()
        {
            using (var app = AppHost.LogIn())
            {
                // The dashboard reading is taken before the offset, for the comparison after
                // reload.
                var before = DashboardJobTests.Reading(app, "Air Temperature");
                var page = (SensorDetailsPage)openRow(app, "Flower Room Controller", "Air Temperature", "Sensors");
                var sensor = page.BindingContext;
                // The offset can only be set when adjustment is enabled on this sensor, so this is
                // checked first.
                Assert.True((bool)get(sensor, "AdjustmentIsEnabled"));
                set(sensor, "Name", "Canopy Air");
                // the stepper moves the offset in steps: three steps up
                var offset = 3 * (float)get(sensor, "StepValue");
                set(sensor, "Adjustment", offset);
                // Saving should return to ModuleDetailsPage with no alert; an error dialog would
                // show up in app.Alerts.
                JournalJobTests.TapToolbar(app, "Save");
                app.WaitFor<ModuleDetailsPage>();
                Assert.Empty(app.Alerts);

                // Single() over every module's sensors requires exactly one sensor with this Guid.
                var stored = reload(app).Modules.SelectMany(m => m.Sensors).Single(s => s.Guid == new Guid("5e000000-0000-4000-8000-000000000111"));
                Assert.Equal("Canopy Air", stored.Name);
                // The offset is stored as CalibrationIntercept. For example, a StepValue of 0.5
                // gives an offset and an intercept of 1.5.
                Assert.Equal(offset, stored.CalibrationIntercept);
                // the controller reads with the offset (the reading drifts by less than a degree meanwhile)
                Assert.InRange(DashboardJobTests.Reading(app, "Canopy Air") - before, (decimal)offset - 1, (decimal)offset + 1);
            }
        }

        [Fact]
        public void TheUserEditsADevice()
        {
            using (var app = AppHost.LogIn())
            {
                // Power Bank is a module on the first controller, and its devices are read from
                // the "Devices" list.
                var page = (DeviceDetailsPage)openRow(app, "Power Bank", "Exhaust Fan", "Devices");
                var device = page.BindingContext;
                set(device, "Name", "Exhaust Fan North");
                JournalJobTests.TapToolbar(app, "Save");
                app.WaitFor<ModuleDetailsPage>();
                Assert.Empty(app.Alerts);

                // The device is found by Guid, so the rename is checked on the same record.
                var stored = reload(app).Modules.SelectMany(m => m.Devices).Single(d => d.Guid == new Guid("de000000-0000-4000-8000-000000000122"));
                Assert.Equal("Exhaust Fan North", stored.Name);
            }
        }

        [Fact]
        public void TheUserCalibratesThePhProbeInTwoSolutions()
        {
            using (var app = AppHost.LogIn())
            {
                // The Reservoir Controller module is on the Veg Room, so that controller is
                // selected first.
                choose(app, "Veg Room");

                var details = openRow(app, "Reservoir Controller", "pH", "Sensors");
                // The control is found by its type name and text; Single() fails if the text
                // appears on more than one LabeledLabel.
                var calibrate = AppHost.Views(details).Single(e => e.GetType().Name == "LabeledLabel" && (string)get(e, "Text") == "Two-point calibration");
                ((ICommand)get(calibrate, "TapCommand")).Execute(null);
                var calibration = app.WaitFor<CalibrateSensorPage>().BindingContext;

                // the probe in the first solution, then in the second: each reading as the controller reports it
                app.RunUntil(() => get(calibration, "MeasuredAdc1") != null, "the first solution's reading");
                // Continue is tapped only after the first reading has arrived.
                app.Tap("Continue");
                // the user moves the probe into the second solution: the controller's probe reads pH 4 from now on
                lock (cloud.Store.Gate)
                    cloud.Store.Part("Sensors", new Guid("5e000000-0000-4000-8000-000000000212"))["Value"] = 4.0m;
                // The second reading must differ from the first, so a repeat of the first value is
                // not taken as the second solution's reading. Equals compares the boxed values.
                app.RunUntil(() => get(calibration, "MeasuredAdc2") != null && !Equals(get(calibration, "MeasuredAdc2"), get(calibration, "MeasuredAdc1")),
                    "the second solution's reading");
                app.Tap("Continue");
                // IsComplete turns true once the controller has accepted both points.
                app.RunUntil(() => (bool)get(calibration, "IsComplete"), "the calibration to finish");
                Assert.Empty(app.Alerts);
                app.Tap("Finished");

                app.WaitFor<SensorDetailsPage>();

                // the service keeps the new slope and intercept (the seed's probe had none)
                var ph = reload(app).Modules.SelectMany(m => m.Sensors).Single(s => s.Guid == new Guid("5e000000-0000-4000-8000-000000000212"));
                // Both values are expected to be set after the calibration.
                Assert.NotNull(ph.CalibrationSlope);
                Assert.NotNull(ph.CalibrationIntercept);
            }
        }

        [Fact]
        public void TheUserSetsTheCo2SensorToAKnownValue()
        {
            using (var app = AppHost.LogIn())
            {
                // the seed's controller calibrated its CO2 before: the app offers calibration to a value
                var details = openRow(app, "Flower Room Controller", "CO2", "Sensors");
                var label = AppHost.Views(details).Single(e => e.GetType().Name == "LabeledLabel" && (string)get(e, "Text") == "Set to a value");
                // This choice is visible only when the sensor allows calibration to a value, so
                // the test waits for it before tapping.
                app.RunUntil(() => ((VisualElement)label).IsVisible, "the calibrate-to-value choice");
                ((ICommand)get(label, "TapCommand")).Execute(null);
                var calibration = app.WaitFor<CalibrateToValuePage>().BindingContext;
                // the value field shows the value Update Sensor would send (CO2 has no unit to show after it)
                var field = AppHost.Views(AndroidHostRuntime.CurrentPage).Single(e => e.GetType().Name == "LabeledEntry");
                // The entry's text equals the view model value's ToString() with nothing after it,
                // because this sensor has no unit to show.
                Assert.Equal(get(calibration, "CalibrationValue").ToString(), AppHost.Views(field).OfType<Entry>().Single().Text);
                // Update Sensor is tapped only after a current reading has arrived.
                app.RunUntil(() => !string.IsNullOrEmpty((string)get(calibration, "CurrentReading")), "the current reading");
                set(calibration, "CalibrationValue", 800);
                app.Tap("Update Sensor");
                // The timeout is 60 seconds, longer than the default wait, because completion
                // depends on the controller taking the calibration.
                app.RunUntil(() => (bool)get(calibration, "IsComplete"), "the controller to take the calibration", TimeSpan.FromSeconds(60));
                Assert.Empty(app.Alerts);
                app.Tap("Finished");
                app.WaitFor<SensorDetailsPage>();

                var co2 = reload(app).Modules.SelectMany(m => m.Sensors).Single(s => s.Guid == new Guid("5e000000-0000-4000-8000-000000000114"));
                // The stored CalibrationValue should match the 800 that was entered.
                Assert.Equal(800, co2.CalibrationValue);
            }
        }

        [Fact]
        public void TheUserCalibratesATakktProbeInTwoSteps()
        {
            using (var app = AppHost.LogIn())
            {
                choose(app, "Veg Room");
                var details = openRow(app, "Takkt Probe", "Takkt pH", "Sensors");
                var label = AppHost.Views(details).Single(e => e.GetType().Name == "LabeledLabel" && (string)get(e, "Text") == "Calibrate input");
                // The calibrate-input choice is visible only for this kind of probe.
                app.RunUntil(() => ((VisualElement)label).IsVisible, "the calibrate-input choice");
                ((ICommand)get(label, "TapCommand")).Execute(null);
                var calibration = app.WaitFor<CalibrateNorrorexPage>().BindingContext;
                // IsMultiStep is true for this probe, so the page runs Lock Step 1 and then Lock
                // Step 2.
                Assert.True((bool)get(calibration, "IsMultiStep"));
                app.RunUntil(() => !string.IsNullOrEmpty((string)get(calibration, "CurrentReading")), "the probe's reading");

                // the field untouched: Lock Step 1 asks for a value
                app.Answer("OK");
                // The "OK" answer above is queued before the tap, so the alert the empty field
                // raises is dismissed.
                app.Tap("Lock Step 1");
                app.RunUntil(() => (bool)get(calibration, "IsNotBusy"), "the first lock's answer");
                // Assert.Single requires that this alert is the only one so far.
                Assert.Contains("Please enter a value", Assert.Single(app.Alerts));

                // the probe in the first solution (pH 7), then in the second (pH 4)
                set(calibration, "CalibrationValue", "7");
                // the field shows the value with the probe's unit
                var field = AppHost.Views(AndroidHostRuntime.CurrentPage).Single(e => e.GetType().Name == "LabeledEntry");
                // The entry shows the value followed by the probe's unit, here "7 pH".
                Assert.Equal("7 pH", AppHost.Views(field).OfType<Entry>().Single().Text);
                app.Tap("Lock Step 1");
                // Step is compared through ToString(), by enum name, together with IsNotBusy, so
                // the lock has also finished.
                app.RunUntil(() => get(calibration, "Step").ToString() == "Step2" && (bool)get(calibration, "IsNotBusy"), "the second step");
                set(calibration, "CalibrationValue", "4");
                app.Answer("OK");
                app.Tap("Lock Step 2");
                // Two alerts make up the whole run: the earlier empty-field alert, then the result
                // of Lock Step 2.
                app.RunUntil(() => app.Alerts.Count() == 2, "the calibration's end");
                Assert.Contains("Successfully calibrated the sensor", app.Alerts.Last());
                // The button text back at "Lock Step 1" shows the page has returned to the first
                // step after success.
                Assert.Equal("Lock Step 1", get(calibration, "CalibrateButtonText"));

                // the probe, still in the second solution, reads it (drifting by up to 4%)
                app.RunUntil(() => decimal.TryParse((string)get(calibration, "CurrentReading"), out var ph) && ph >= 3.8m && ph <= 4.2m, "the probe reading pH 4");
            }
        }

        [Fact]
        public void TheUserScalesAnAnalogInput()
        {
            using (var app = AppHost.LogIn())
            {
                choose(app, "Veg Room");
                var details = openRow(app, "Reservoir Controller", "Analog Input", "Sensors");
                // The cast to View gives access to IsVisible for the wait on the next line.
                var label = (View)AppHost.Views(details).Single(e => e.GetType().Name == "LabeledLabel" && (string)get(e, "Text") == "Configure analog input");
                app.RunUntil(() => label.IsVisible, "the analog input's choice");
                ((ICommand)get(label, "TapCommand")).Execute(null);
                var scale = app.WaitFor<ScaleAnalogSensorPage>().BindingContext;

                // the input's 0-1000 mV read as a level of 0-100
                var metrics = (System.Collections.Generic.IList<string>)get(scale, "DataPointMetrics");
                set(scale, "SelectedDataPointMetricIndex", metrics.IndexOf(metrics.First(m => m.Contains("Level"))));
                set(scale, "SelectedUnitOfMeasureIndex", 0);
                // The minimum and maximum fields appear only after a metric and a unit have been
                // chosen, so the test waits for them.
                app.RunUntil(() => (bool)get(scale, "CalibrationIsVisible"), "the scale's range");
                set(scale, "MinimumValue", 0m);
                set(scale, "MaximumValue", 100m);
                JournalJobTests.TapToolbar(app, "Save");
                // Leaving ScaleAnalogSensorPage is the sign that the save has finished.
                app.RunUntil(() => !(AndroidHostRuntime.CurrentPage is ScaleAnalogSensorPage), "the save");
                Assert.Empty(app.Alerts);

                var input = reload(app).Modules.SelectMany(m => m.Sensors).Single(s => s.Guid == new Guid("5e000000-0000-4000-8000-000000000215"));
                Assert.NotNull(input.CalibrationDataPointMetric);
                // Scaling 0 to 1000 mV onto 0 to 100 gives a slope of 100 / 1000 = 0.1 and an
                // intercept of 0; the third argument compares to 4 decimal places.
                Assert.Equal(0.1f, input.CalibrationSlope.Value, 4);
                Assert.Equal(0f, input.CalibrationIntercept.Value, 4);
                // the controller reads the input's 500 mV (drifting by up to 4%) on the new scale
                Assert.InRange(DashboardJobTests.Reading(app, "Analog Input"), 47, 53);
            }
        }
    }
}
