/*
 * Checks the first-run gate: a fresh install shows the terms, accepting them leads to the login
 * page, and a restart on the same storage goes straight to login.
 */
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Views.Pages;
using Xunit;

namespace Elnorex.Tests
{
    [Collection(AppHost.Collection)]
    public class AppStartTests
    {
        [Fact]
        public void MainActivityShowsTheTermsOfServiceOnAFirstRunAndTheLoginPageOnceTheyAreAccepted()
        {
            using (var app = AppHost.Start())
            {
                app.WaitFor<TermsOfServicePage>();

                app.Tap("Accept");
                app.WaitFor<LoginPage>();

                app.Restart();
                app.WaitFor<LoginPage>();
                Assert.Empty(app.Alerts);
            }
        }
    }
}
