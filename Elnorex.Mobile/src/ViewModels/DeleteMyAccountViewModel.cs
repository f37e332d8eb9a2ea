/*
 * Asks the cloud to delete the user's account. After the user confirms, the request is sent for the
 * logged-in e-mail address; once it is received the user is told so and logged out. Cancel goes
 * back.
 */
using System;
using System.Threading.Tasks;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Xamarin.Forms;

namespace Elnorex.Mobile.ViewModels
{
    public class DeleteMyAccountViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IAlertHandler _alertHandler;
        /// <summary>
        /// Used by Cancel to pop this page, and handed to the factory that builds the login page.
        /// </summary>
        private readonly INavigation _navigation;
        private bool _isProcessing;

        public DeleteMyAccountViewModel(IApplicationService applicationService, ICloudApiClient cloudApiClient,
            IAlertHandler alertHandler, INavigation navigation)
        {
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
            _navigation = navigation;

            // The delete runs only from this command; the confirmation comes first, so no request
            // is sent until the user agrees.
            DeleteAccountCommand = new AsyncCommand(deleteAccount);
            CancelCommand = new AsyncCommand(() => _navigation.PopAsync());
        }

        /// <summary>
        /// Read from the application service each time, so the prompt and the request both use the
        /// address of the user logged in now.
        /// </summary>
        public string EmailAddress => _applicationService.EmailAddress;

        public bool IsProcessing
        {
            get => _isProcessing;
            private set
            {
                // Setting the same value again raises no PropertyChanged, so views are not
                // refreshed for no change.
                if (value == _isProcessing)
                    return;
                _isProcessing = value;
                OnPropertyChanged();
            }
        }

        public AsyncCommand DeleteAccountCommand { get; }

        public AsyncCommand CancelCommand { get; }

        private async Task deleteAccount()
        {
            // A refusal leaves everything as it was: no request is sent, the busy flag stays off
            // and the user stays logged in.
            if (!await _alertHandler.Confirm($"Delete the account {EmailAddress} and all its data? This cannot be undone."))
                return;

            IsProcessing = true;
            try
            {
                await _cloudApiClient.PostAccountDeleteRequest(new AccountDeleteRequest { UserName = EmailAddress });
            }
            catch (Exception exception)
            {
                // On failure the flag is cleared before the error is shown, the token is kept and
                // the user stays on this page.
                IsProcessing = false;
                await _alertHandler.DisplayAlert(exception);
                return;
            }

            // Awaited before the token is cleared, so the user sees the message while still on
            // this page.
            await _alertHandler.DisplayAlert("Your request to delete your account has been received. You will now be logged out.");
            await _applicationService.SetApiAccessToken(null);
            // Setting MainPage replaces the whole page tree with the login page, so back cannot
            // return to the account pages.
            _applicationService.MainPage = new PageFactory(_navigation).GetLoginPage();
            IsProcessing = false;
        }
    }
}
