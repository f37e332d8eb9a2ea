/*
 * End-to-end tests of the Journal tab that drive the app through `AppHost` against the
 * `CloudFixture` service. Each test logs in and opens the tab through `openJournal`, which waits
 * until both statistics and images have loaded. It then acts through view-model commands and
 * toolbar items, waiting on each outcome with `RunUntil`. `reopenJournal` restarts the app, so a
 * check after it reads what the service stored rather than what the old view models hold.
 * `OpenTab` and `TapToolbar` are internal so other test classes can reuse them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Android.Host;
using Elnorex.Mobile.Areas.Journal.ViewModels;
using Elnorex.Mobile.Areas.Journal.Views;
using Elnorex.Mobile.Views.Controls;
using Elnorex.Mobile.Views.Pages;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>The Journal tab of the first controller (Flower Room): the day's statistics, notes and photos.</summary>
    [Collection(AppHost.Collection)]
    public class JournalJobTests : IClassFixture<CloudFixture>
    {
        /// <summary>The user logs in and taps the tab whose header reads the text.</summary>
        internal static T OpenTab<T>(AppHost app, string header) where T : View
        {
            // `Single` throws if no tab, or more than one, carries the header. Setting
            // `SelectedItem` is how the tap is made, and the cast of the content throws if `T` is
            // the wrong page type.
            var tabs = (RadTabView)app.WaitFor<HomeTabbedPage>().Content;
            var tab = tabs.Items.Single(i => i.Header.Text == header);
            tabs.SelectedItem = tab;
            return (T)tab.Content;
        }

        /// <summary>Taps the toolbar item of the page on screen that shows the text.</summary>
        internal static void TapToolbar(AppHost app, string text)
        {
            // Waits until the item exists and is enabled. `Activate` through `IMenuItemController`
            // then runs it as a tap would, so a disabled item is never activated.
            app.RunUntil(() => AndroidHostRuntime.CurrentPage.ToolbarItems.Any(t => t.Text == text && t.IsEnabled), $"the toolbar item \"{text}\"");
            ((IMenuItemController)AndroidHostRuntime.CurrentPage.ToolbarItems.First(t => t.Text == text)).Activate();
        }

        static JournalViewModel openJournal(AppHost app)
        {
            var journal = (JournalViewModel)OpenTab<JournalPage>(app, "Journal").BindingContext;
            // Both loads must be finished before a test inspects the journal. The statistics must
            // be non-empty and not loading, and the image list must be non-null and not loading.
            app.RunUntil(() => journal.SensorStatisticViewModels?.Any() == true && !journal.IsLoading
                && journal.JournalImageViewModels != null && !journal.ImagesAreLoading, "the day's journal");
            return journal;
        }

        /// <summary>The app starts again (the user stays logged in) and its journal reads the day from the service.</summary>
        static JournalViewModel reopenJournal(AppHost app)
        {
            // The current home page is captured before the restart. The wait then accepts only a
            // different `HomeTabbedPage` instance, since the old one may still be current just
            // after `Restart`.
            var home = app.WaitFor<HomeTabbedPage>();
            app.Restart();
            app.RunUntil(() => AndroidHostRuntime.CurrentPage is HomeTabbedPage again && again != home, "the home page after a restart");
            return openJournal(app);
        }

        /// <summary>
        /// `Execute` only starts the command. Async work it starts is observed afterwards through
        /// `RunUntil` waits.
        /// </summary>
        static void run(ICommand command, object parameter = null) => command.Execute(parameter);

        [Fact]
        public void TheUserReadsTheDayPicksARangeAndChartsAStatistic()
        {
            using (var app = AppHost.LogIn())
            {
                var journal = openJournal(app);
                // A single day's title is that date in the current culture's short date format
                // ("d").
                Assert.Equal(DateTime.Today.ToString("d"), journal.Title);
                Assert.Contains(journal.SensorStatisticViewModels, s => s.SensorName == "Air Temperature" && s.FormattedAvg != "N/A");
                Assert.Equal("Defoliated lower canopy; humidity watch.", Assert.Single(journal.JournalNoteViewModels).Body);

                // a statistic's row: the day's chart, a point an hour of the day (06:00-18:00) that has been by the controller's clock (UTC-7)
                var rows = AppHost.Views(OpenTab<JournalPage>(app, "Journal")).OfType<ListView>().Single();
                // Taps the first statistic row, which opens its chart page.
                rows.NotifyRowTapped(0, null);
                var chartPage = app.WaitFor<SensorStatisticChartPage>();
                var chart = AppHost.Views(chartPage).OfType<StyledDateTimeChart>().Single();
                app.RunUntil(() => chart.Series.Count == 3, "the chart's series");
                // `Enumerable.Range(6, 12)` yields the hours 6 to 17, and only those already
                // reached on the UTC-7 clock count. At 09:30 there, hours 6, 7, 8 and 9 qualify,
                // so series 1 must hold 4 points.
                Assert.Equal(Enumerable.Range(6, 12).Count(h => DateTime.Today.AddHours(h) <= DateTime.UtcNow.AddHours(-7)), chart.Series[1].ItemsSource.Cast<object>().Count());

                // a page over the chart and back: the chart shows its three series, once
                chartPage.Navigation.PushModalAsync(new ContentPage());
                app.RunUntil(() => AndroidHostRuntime.CurrentPage != chartPage, "the page over the chart");
                chartPage.Navigation.PopModalAsync();
                app.WaitFor<SensorStatisticChartPage>();
                // A wait that never succeeds just runs the loop for two seconds. Any series added
                // again after the modal closes would show up before the count is checked.
                AndroidHostRuntime.RunUntil(() => false, TimeSpan.FromSeconds(2));
                Assert.Equal(3, chart.Series.Count);
                // Back closes the chart and returns to the journal.
                Application.Current.MainPage.SendBackButtonPressed();

                // the calendar (the toolbar's item): the first tap picks a day, the second closes the range
                TapToolbar(app, "Calendar");
                RadCalendar calendar = null;
                app.RunUntil(() => (calendar = (AndroidHostRuntime.CurrentPage as ContentPage)?.Content as RadCalendar) != null, "the calendar");
                calendar.SelectedDate = DateTime.Today.AddDays(-2);
                var first = calendar;
                // Picking the first date replaces the calendar page with a new instance. The test
                // waits for that new one, and for the day's load, before picking the range's end.
                app.RunUntil(() => (calendar = (AndroidHostRuntime.CurrentPage as ContentPage)?.Content as RadCalendar) != first && !journal.IsLoading, "a fresh calendar, the day loaded");
                calendar.SelectedDate = DateTime.Today;
                // The range from two days ago to today holds two notes, against the single note of
                // today alone.
                app.RunUntil(() => journal.JournalNoteViewModels.Count == 2 && !journal.IsLoading, "the range's notes");
                Assert.Equal($"{DateTime.Today.AddDays(-2):d} - {DateTime.Today:d}", journal.Title);
                Assert.Contains(journal.JournalNoteViewModels, n => n.Body == "Flipped to 12/12 lighting.");
            }
        }

        [Fact]
        public void TheUserAddsANoteThenEditsAndDeletesIt()
        {
            using (var app = AppHost.LogIn())
            {
                var journal = openJournal(app);
                journal.AddNoteText = "Raised the lights 10 cm.";
                run(journal.AddNoteCommand);
                app.RunUntil(() => journal.JournalNoteViewModels.Any(n => n.Body == "Raised the lights 10 cm."), "the new note");
                // A successful add clears the entry text.
                Assert.Equal(string.Empty, journal.AddNoteText);

                run(journal.JournalNoteViewModels.Single(n => n.Body == "Raised the lights 10 cm.").ViewDetailsCommand);
                var note = (JournalNoteViewModel)app.WaitFor<NoteDetailsPage>().BindingContext;
                // an emptied note: the service refuses it, and after Back its row keeps the former text
                note.BodyDraft = "";
                // The alert's reply is given before the tap that raises it.
                app.Answer("OK");
                TapToolbar(app, "Save");
                app.RunUntil(() => app.Alerts.Any() && !note.IsSaving, "the refusal");
                Application.Current.MainPage.SendBackButtonPressed();
                app.WaitFor<HomeTabbedPage>();
                // The refused save leaves the note's shown text at its last saved value.
                Assert.Equal("Raised the lights 10 cm.", note.ShortBody);

                run(note.ViewDetailsCommand);
                app.WaitFor<NoteDetailsPage>();
                note.BodyDraft = "Raised the lights 15 cm.";
                TapToolbar(app, "Save");
                app.WaitFor<HomeTabbedPage>();

                // read back from the service: the tab reloads the day when the controller is chosen again
                journal = reopenJournal(app);
                app.RunUntil(() => journal.JournalNoteViewModels.Any(n => n.Body == "Raised the lights 15 cm."), "the edited note after a reload");

                run(journal.JournalNoteViewModels.Single(n => n.Body == "Raised the lights 15 cm.").ViewDetailsCommand);
                app.WaitFor<NoteDetailsPage>();
                // Confirms the delete question asked after the Delete tap.
                app.Answer("Yes");
                TapToolbar(app, "Delete");
                app.WaitFor<HomeTabbedPage>();
                journal = reopenJournal(app);
                Assert.DoesNotContain(journal.JournalNoteViewModels, n => n.Body.StartsWith("Raised"));
                // Only the other note on the day is left after the delete.
                Assert.Single(journal.JournalNoteViewModels);
            }
        }

        [Fact]
        public void TheUserUploadsAPhotoViewsItAndDeletesIt()
        {
            // A fresh file name for each run, from a GUID in "N" format (32 hex digits, no
            // hyphens).
            var png = Path.Combine(Path.GetTempPath(), "elnorex-photo-" + Guid.NewGuid().ToString("N") + ".png");
            // a 1x1 PNG, as the phone's gallery would hand it
            File.WriteAllBytes(png, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg=="));
            // The path is set before the login so it is in place when the upload command runs.
            Environment.SetEnvironmentVariable("ELNOREX_MEDIA_PICKER_FILE", png);
            try
            {
                using (var app = AppHost.LogIn())
                {
                    var journal = openJournal(app);
                    Assert.Empty(journal.JournalImageViewModels);
                    run(journal.UploadExistingPhotoCommand);
                    // Waits for exactly one image and for the upload flag to clear. The new image
                    // is then expected to be the selection.
                    app.RunUntil(() => journal.JournalImageViewModels?.Count == 1 && !journal.PhotoIsUploading, "the uploaded photo");
                    Assert.Same(journal.JournalImageViewModels[0], journal.SelectedJournalImageViewModel);
                    Assert.Empty(app.Alerts);

                    run(journal.SelectedJournalImageViewModel.ViewDetailsCommand);
                    app.WaitFor<ImageDetailsPage>();
                    app.Answer("Yes");
                    TapToolbar(app, "Delete");
                    app.WaitFor<HomeTabbedPage>();
                    app.RunUntil(() => journal.JournalImageViewModels.Count == 0, "the photo to go");
                    journal = reopenJournal(app);
                    Assert.Empty(journal.JournalImageViewModels);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the variable and the file do not carry
                // over to other tests.
                Environment.SetEnvironmentVariable("ELNOREX_MEDIA_PICKER_FILE", null);
                File.Delete(png);
            }
        }
    }
}
