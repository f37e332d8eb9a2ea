/*
 * Tests the subscription gate on `ApplicationService`. A controller that needs an upgrade is
 * refused with one alert and a login page. After `HasPaidSubscription` is set on the same
 * controller, it passes with no new alert. The service is put into the app-wide `AppServices` for
 * the test and removed in `finally`.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Xamarin.Forms;
using Xunit;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Tests
{
    /// <summary>
    /// The gate shows its refusal through the app's pages and statics, which belong to the process: it runs in the
    /// collection of the tests that start the app.
    /// </summary>
    [Collection("App")]
    public class MobileSubscriptionGateTests
    {
        [Fact]
        public async Task ControllerWithoutPaidSubscriptionIsRefusedAndTheUserIsTold()
        {
            // Forms and a current `Application` must exist before the service creates pages such
            // as the login page.
            Forms.Init(new Android.App.Activity(), null);
            Application.Current = new Application();
            var controller = new ControllerResponse { Id = Guid.NewGuid(), RequiresSubscriptionUpgrade = true };
            var service = new ApplicationService
            {
                Controllers = new ObservableCollection<ControllerResponse> { controller },
                SelectedController = new Container { Guid = controller.Id }
            };
            var appServices = Elnorex.Mobile.App.AppServices;
            // The app-wide services are shared by the process, so the `finally` block clears this
            // assignment even if an assertion fails.
            appServices.ApplicationService = service;
            var alerts = new AlertRecorder();
            try
            {
                Assert.False(service.SelectedControllerHasPaidSubscription);
                // True means the controller was refused. The refusal records exactly one message,
                // the upgrade description, and sets the main page to the login page.
                Assert.True(await service.CheckIfRequiresSubscription(new[] { controller }, alerts, new PageFactory()));
                Assert.Equal(new[] { ErrorMessages.ProSubscriptionRequiredDescription }, alerts.Messages);
                Assert.IsType<Elnorex.Mobile.Views.Pages.LoginPage>(service.MainPage);

                // The flag is changed on the same object the service holds in `Controllers`, so
                // both checks below see it.
                controller.HasPaidSubscription = true;

                Assert.True(service.SelectedControllerHasPaidSubscription);
                Assert.False(await service.CheckIfRequiresSubscription(new[] { controller }, alerts, new PageFactory()));
                // Still only the first message: a controller that passes raises no alert.
                Assert.Single(alerts.Messages);
            }
            finally
            {
                appServices.ApplicationService = null;
            }
        }

        /// <summary>
        /// Records every alert's message in order. `Confirm` always answers true and
        /// `DisplayPrompt` returns null. An exception is recorded by its `Message`, with the prefix
        /// put in front when one is given.
        /// </summary>
        class AlertRecorder : IAlertHandler
        {
            public List<string> Messages { get; } = new List<string>();

            public Task<bool> Confirm(string message) => Task.FromResult(true);

            public Task DisplayAlert(string message) => record(message);

            public Task DisplayAlert(string title, string message, string cancel) => record(message);

            public Task DisplayAlert(Exception exception) => record(exception.Message);

            public Task DisplayAlert(Exception exception, string prefix) => record(prefix + exception.Message);

            public Task<string> DisplayPrompt(string title, string message, string accept, string cancel) => Task.FromResult<string>(null);

            Task record(string message)
            {
                Messages.Add(message);
                return Task.CompletedTask;
            }
        }
    }
}
