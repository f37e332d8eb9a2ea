/*
 * Links the signed-in user to the OneSignal push service. Register sets the user's email address
 * as the external user id, and SetUserTags attaches organization and subscription tags that
 * notifications can be targeted by. Both are async void methods, so callers can't await them. Both
 * return early when OneSignal isn't configured and catch every exception, so a caller never sees a
 * failure or learns when the call has finished.
 */
using System;
using Elnorex.Models.Api;
using Elnorex.Services;
using Elnorex.Services.API;
using Newtonsoft.Json;
using OneSignalSDK.Xamarin;

namespace Elnorex.Mobile.Services
{
    public class PushNotificationService : IPushNotificationService
    {
        public async void Register()
        {
            try
            {
                if (!ApplicationSettings.IsOneSignalConfigured)
                {
                    return;
                }

                IApplicationService appService = App.ApplicationService;
                var emailAddress = App.ApplicationService.EmailAddress;
                var apiAccessToken = await appService.GetApiAccessToken();

                // Registration needs both values to be non-blank, so a blank access token stops it
                // even when the email is known.
                if (string.IsNullOrWhiteSpace(emailAddress) || string.IsNullOrWhiteSpace(apiAccessToken))
                {
                    return;
                }

                await OneSignal.Default.SetExternalUserId(emailAddress);
            }
            catch (Exception)
            {
                //Swallow
            }
        }

        public async void SetUserTags(CustomerResponse customer)
        {
            try
            {
                if (!ApplicationSettings.IsOneSignalConfigured || customer == null)
                {
                    return;
                }

                var organizationId = customer.OrganizationId.ToString();
                var activeSubscription = customer.HasPaidSubscription;
                var lockedOut = customer.IsLockedOut;
                // The tag is lowercase "true" only when the customer pays and isn't locked out, so
                // a paying but locked-out customer is tagged "false".
                var hasActiveSubscription = (activeSubscription && !lockedOut).ToString().ToLower();

                var tags = new System.Collections.Generic.Dictionary<string, object>
                {
                    { "organization_id", organizationId },
                    { "has_active_subscription", hasActiveSubscription}
                };
                await OneSignal.Default.SendTags(tags);
            }
            catch (Exception)
            {
                //Swallow
            }
        }
    }
}
