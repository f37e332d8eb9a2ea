/*
 * Drives the app through account jobs end to end, as a user's taps would. Each test starts it
 * through AppHost, usually already logged in with the seeded account, and moves between screens by
 * tapping buttons, running tap commands and setting view-model or control properties. Because the
 * app runs only while the test waits, every step that needs the app to react is followed by
 * WaitFor or RunUntil. Storage lives in the AppHost's folder and survives app.Restart, so a test
 * can check what a fresh start shows. The fake cloud's records are read under its Gate lock. The
 * AccountSteps helpers find views in the logical tree by the text their labels show.
 */
using System.Linq;
using System.Text.Json.Nodes;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Areas.Settings.Views;
using Elnorex.Mobile.Models;
using Elnorex.Mobile.ViewModels;
using Elnorex.Mobile.Views.Pages;
using Xamarin.Forms;
using Xunit;

namespace Elnorex.Tests
{
    /// <summary>The account's jobs: staying logged in, the fingerprint, the demo, the terms, deleting the account, logging out.</summary>
    [Collection(AppHost.Collection)]
    public class AccountJobTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// The xUnit class fixture: one cloud for all tests of this class, read to check the
        /// requests it received.
        /// </summary>
        readonly CloudFixture cloud;

        public AccountJobTests(CloudFixture cloud) => this.cloud = cloud;

        [Fact]
        public void ALoggedInUserIsLoggedInAgainWhenTheAppStartsAgain()
        {
            using (var app = AppHost.LogIn())
            {
                app.WaitFor<HomeTabbedPage>();

                // Restart runs MainActivity again on the same storage, so the home page comes back
                // only if the app logs in from what it stored.
                app.Restart();
                app.WaitFor<HomeTabbedPage>();
                Assert.Equal(CloudFixture.Email, Elnorex.Mobile.App.ApplicationService.EmailAddress);
                // The screen writer is kept across Restart, so this holds for both starts: no
                // dialog at any point.
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void LoggingOutShowsTheLoginPageAndTheNextStartStaysThere()
        {
            using (var app = AppHost.LogIn())
            {
                // OpenSettings waits for the gear and the menu to load. Choose then selects the
                // row as a tap would.
                AccountSteps.Choose(AccountSteps.OpenSettings(app), "Log Out");
                app.WaitFor<LoginPage>();

                app.Restart();
                var login = (LoginViewModel)app.WaitFor<LoginPage>().BindingContext;
                // After the restart the login page may still be deciding whether to log in by
                // itself. Waiting until IsAuthenticating is false lets the start finish before the
                // checks below look at the result.
                app.RunUntil(() => !login.IsAuthenticating, "the start to end");
                Assert.Null(Xamarin.Essentials.SecureStorage.GetAsync("AccessToken").Result);
                // MainPage is read directly, not through WaitFor, to show that the login page
                // stayed after the start ended.
                Assert.IsType<LoginPage>(Application.Current.MainPage);
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void OnceFingerprintLoginIsEnabledTheUserLogsInWithTheFingerprint()
        {
            using (var app = AppHost.LogIn())
            {
                var settings = AccountSteps.OpenSettings(app);
                AccountSteps.Choose(settings, "Preferences");
                var preferences = app.WaitFor<PreferencesPage>();
                // The switch's label appears only once the page has loaded. Looking for the switch
                // earlier would make Single below fail.
                app.RunUntil(() => AppHost.Views(preferences).OfType<Label>().Any(l => l.Text == "Log in with Fingerprint"), "the fingerprint switch");
                // Labelled picks the switch whose nearest holder with labels shows this text.
                // Single also fails if two switches match.
                var fingerprint = AppHost.Views(preferences).OfType<Switch>().Single(s => AccountSteps.Labelled(s, "Log in with Fingerprint"));
                fingerprint.IsToggled = true;
                app.RunUntil(() => Xamarin.Essentials.Preferences.Get("BioAuthenticationEnabled", false), "fingerprint login enabled");

                // The pop is not awaited. The WaitFor below runs the app until the settings menu
                // is back on screen.
                preferences.Navigation.PopAsync();
                AccountSteps.Choose(app.WaitFor<SettingsMenuPage>(), "Log Out");
                app.WaitFor<LoginPage>();
                // No password is entered. Reaching the home page shows that the fingerprint button
                // logs in on its own.
                app.Tap("Log In with Fingerprint or Face");
                app.WaitFor<HomeTabbedPage>();
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void TheDemoIsViewedFromTheLoginPage()
        {
            // Start, not LogIn: the demo is reached from a first run, after accepting the terms.
            using (var app = AppHost.Start())
            {
                app.WaitFor<TermsOfServicePage>();
                app.Tap("Accept");
                app.WaitFor<LoginPage>();

                app.Tap("View Demo");
                app.WaitFor<HomeTabbedPage>();
                Assert.Equal("demo@elnorex.com", Elnorex.Mobile.App.ApplicationService.EmailAddress);
                Assert.Equal("Flower Room", Elnorex.Mobile.App.ApplicationService.SelectedController.Name);
                Assert.Empty(app.Alerts);
            }
        }

        [Fact]
        public void TheTermsAreReadAgainFromPreferencesWithoutAcceptingThemAgain()
        {
            using (var app = AppHost.LogIn())
            {
                AccountSteps.Choose(AccountSteps.OpenSettings(app), "Preferences");
                AccountSteps.Touch(app.WaitFor<PreferencesPage>(), "Terms of Service");

                var terms = app.WaitFor<TermsOfServicePage>();
                // Opened from Preferences, the terms page may keep an Accept button, as long as it
                // is hidden. Shown checks the button and every holder above it.
                Assert.DoesNotContain(AppHost.Views(terms).OfType<Button>(), b => b.Text == "Accept" && AccountSteps.Shown(b));
                var webView = AppHost.Views(terms).OfType<WebView>().Single();
                // The cast fails the test if the page was given any source other than a URL.
                Assert.EndsWith("/terms", ((UrlWebViewSource)webView.Source).Url);
                // the page loads and the terms show in place of the spinner
                app.RunUntil(() => AccountSteps.Shown(webView), "the terms shown");
            }
        }

        [Fact]
        public void DeletingTheAccountSendsTheRequestAndLogsOut()
        {
            using (var app = AppHost.LogIn())
            {
                AccountSteps.Choose(AccountSteps.OpenSettings(app), "Preferences");
                AccountSteps.Touch(app.WaitFor<PreferencesPage>(), "Delete My Account");
                app.WaitFor<DeleteMyAccountPage>();

                app.Tap("Delete My Account");
                app.WaitFor<LoginPage>();
                // The first alert of the run is the one that names the account being deleted.
                Assert.Contains("Delete the account grower@example.com", app.Alerts.First());
                // The store is filled by the cloud while the app runs, so it is read under its
                // Gate lock. Single also proves the request was sent exactly once.
                lock (cloud.Store.Gate)
                    Assert.Equal(CloudFixture.Email, (string)cloud.Store.AccountDeleteRequests.Single()["UserName"]);
            }
        }
    }

    /// <summary>Resetting a forgotten password changes the seeded user's password: a cloud of its own.</summary>
    [Collection(AppHost.Collection)]
    public class PasswordResetJobTests : IClassFixture<CloudFixture>
    {
        /// <summary>
        /// A separate class fixture gives this class a cloud of its own. The changed password
        /// therefore never reaches AccountJobTests' cloud.
        /// </summary>
        readonly CloudFixture cloud;

        public PasswordResetJobTests(CloudFixture cloud) => this.cloud = cloud;

        [Fact]
        public void AForgottenPasswordIsResetWithTheMailedCodeAndTheNewPasswordLogsIn()
        {
            using (var app = AppHost.Start())
            {
                app.WaitFor<TermsOfServicePage>();
                app.Tap("Accept");
                // "Forgot password?" is a label with a tap gesture, not a button, so Touch runs
                // its command.
                AccountSteps.Touch(app.WaitFor<LoginPage>(), "Forgot password?");

                var reset = app.WaitFor<ResetPasswordPage>();
                AppHost.Views(reset).OfType<Entry>().First(e => e.Placeholder == "E-mail address").Text = CloudFixture.Email;
                app.Tap("Send Code");
                JsonNode mail = null;
                // The lambda keeps the newest mail in mail while polling under the lock. The next
                // lines read the code from that captured mail.
                app.RunUntil(() => { lock (cloud.Store.Gate) return (mail = cloud.Store.Mail.LastOrDefault()) != null; }, "the code mailed");
                var entries = AppHost.Views(reset).OfType<Entry>().ToList();
                entries.Single(e => e.Placeholder == "Code").Text = (string)mail["Code"];
                entries.Single(e => e.Placeholder == "New password").Text = "Bloom-2025!";
                // Tap only finds visible buttons, and Reset Password sits in the panel with the
                // Code entry. The wait lets that panel show before the tap.
                app.RunUntil(() => AccountSteps.Shown(entries.Single(e => e.Placeholder == "Code")), "the code panel");
                app.Tap("Reset Password");
                // Success shows as a label that becomes visible, so the wait checks both its text
                // and Shown.
                app.RunUntil(() => AppHost.Views(reset).OfType<Label>().Any(l => l.Text == "Your password has been updated." && AccountSteps.Shown(l)), "the password updated");

                AccountSteps.Touch(reset, "Back to Log In");
                var login = (LoginViewModel)app.WaitFor<LoginPage>().BindingContext;
                login.EmailAddress = CloudFixture.Email;
                login.Password = "Bloom-2025!";
                app.Tap("Log In");
                // Reaching the home page proves that the cloud accepted the new password.
                app.WaitFor<HomeTabbedPage>();
                Assert.Empty(app.Alerts);
            }
        }
    }

    /// <summary>What the user's finger does on the screens of these jobs.</summary>
    static class AccountSteps
    {
        /// <summary>Taps the gear of the home page's tab and returns the settings menu.</summary>
        public static SettingsMenuPage OpenSettings(AppHost app)
        {
            var home = app.WaitFor<HomeTabbedPage>();
            // Toolbar items are added after the home page loads. The gear is then picked by its
            // icon file, and Activate runs it as a tap would.
            app.RunUntil(() => home.ToolbarItems.Any(), "the gear");
            ((IMenuItemController)home.ToolbarItems.First(i => i.IconImageSource is FileImageSource f && f.File == "settings.png")).Activate();
            var settings = app.WaitFor<SettingsMenuPage>();
            // The menu's ItemsSource is set only once the menu has loaded, so Choose must not run
            // before this.
            app.RunUntil(() => AppHost.Views(settings).OfType<ListView>().Single().ItemsSource != null, "the settings menu");
            return settings;
        }

        /// <summary>Taps the menu row of the settings menu.</summary>
        public static void Choose(SettingsMenuPage settings, string name)
        {
            var list = AppHost.Views(settings).OfType<ListView>().Single();
            // Single fails if no row, or more than one row, has this name.
            list.SelectedItem = list.ItemsSource.Cast<SimpleMenuItem>().Single(i => i.Name == name);
        }

        /// <summary>The list's row that shows the text.</summary>
        public static object Row(ListView list, string text) => list.ItemsSource.Cast<object>().First(item =>
        {
            // Each item is bound to a fresh cell built from the list's template, so a row is found
            // by the text it would show, not by the item's type. First fails if no row shows it.
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return AppHost.Views(cell.View).OfType<Label>().Any(l => l.Text == text);
        });

        /// <summary>Taps the innermost shown view that shows the text and runs a tap's command.</summary>
        public static void Touch(Element page, string text)
        {
            // Every holder of a matching label matches too. Views lists holders before their
            // contents, so the last tap command found is the innermost. For example, in a Frame
            // holding a StackLayout holding the Label, a command on the StackLayout wins over one
            // on the Frame. Last fails when no tap command is found.
            var tap = AppHost.Views(page).OfType<View>()
                .Where(v => Shown(v) && AppHost.Views(v).OfType<Label>().Any(l => l.Text == text))
                .SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Where(g => g.Command != null))
                .Last();
            // Runs the command with its parameter directly, as the gesture would.
            tap.Command.Execute(tap.CommandParameter);
        }

        /// <summary>Whether the innermost of the views holding the element that shows a label shows this text.</summary>
        public static bool Labelled(Element element, string text)
        {
            // Climbs from the parent. The first holder that contains any label decides, by whether
            // one of its labels shows the text. Views covers every descendant, so the sibling
            // label of a switch in a Grid decides for that switch.
            for (var holder = element.Parent; holder != null; holder = holder.Parent)
            {
                var labels = AppHost.Views(holder).OfType<Label>().ToList();
                if (labels.Any())
                    return labels.Any(l => l.Text == text);
            }
            // No holder with any label: false.
            return false;
        }

        /// <summary>Whether the element and all that hold it are visible.</summary>
        public static bool Shown(Element element)
        {
            // An element that is not a VisualElement, such as a cell, cannot hide anything, so
            // only visual elements are checked.
            for (; element != null; element = element.Parent)
                if (element is VisualElement view && !view.IsVisible)
                    return false;
            return true;
        }
    }
}
