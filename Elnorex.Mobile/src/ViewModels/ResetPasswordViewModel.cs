/*
 * Runs a password-reset screen as three panels that take turns through visibility flags: ask for a
 * code, enter the code and a new password, and a finished state. Asking posts the stored e-mail
 * address to the cloud API, while skipping goes straight to the code panel without a call. The
 * reset sends the e-mail, token and new password together. On failure an alert is shown and the
 * hidden panel comes back so the user can try again. Busy flags wrap each API call, and the log-in
 * command leaves the screen in one of two ways depending on where it was opened from.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Annotations;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;

namespace Elnorex.Mobile.ViewModels
{
    internal class ResetPasswordViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Set once at construction; it decides whether logIn pops navigation or replaces the
        /// application's main page.
        /// </summary>
        private readonly bool _isFromLoginPage;
        private readonly IApplicationService _applicationService;
        private readonly ICloudApiClient _cloudApiClient;
        private readonly IAlertHandler _alertHandler;
        private readonly IPageFactory _pageFactory;

        private bool _isRequesting;
        private bool _isUpdating;
        /// <summary>
        /// True by default so the request panel is the first one shown; the other two panels start
        /// hidden.
        /// </summary>
        private bool _requestPasswordResetIsVisible = true;
        private bool _resetPasswordIsVisible;
        private bool _passwordUpdatedIsVisible;

        private string _emailAddress;
        private string _passwordResetToken;
        private string _newPassword;

        /// <summary>
        /// Each setter skips equal values, so a binding writing back the same text raises no
        /// PropertyChanged event.
        /// </summary>
        public string EmailAddress
        {
            get => _emailAddress;
            set
            {
                if (value == _emailAddress)
                    return;
                _emailAddress = value;
                OnPropertyChanged(nameof(EmailAddress));
            }
        }

        public string PasswordResetToken
        {
            get => _passwordResetToken;
            set
            {
                if (value == _passwordResetToken)
                    return;
                _passwordResetToken = value;
                OnPropertyChanged(nameof(PasswordResetToken));
            }
        }

        public string NewPassword
        {
            get => _newPassword;
            set
            {
                if (value == _newPassword)
                    return;
                _newPassword = value;
                OnPropertyChanged(nameof(NewPassword));
            }
        }

        public bool IsRequesting
        {
            get => _isRequesting;
            set
            {
                if (value == _isRequesting)
                    return;
                _isRequesting = value;
                OnPropertyChanged(nameof(IsRequesting));
            }
        }

        public bool IsUpdating
        {
            get => _isUpdating;
            set
            {
                if (value == _isUpdating)
                    return;
                _isUpdating = value;
                OnPropertyChanged(nameof(IsUpdating));
            }
        }

        public bool RequestPasswordResetIsVisible
        {
            get => _requestPasswordResetIsVisible;
            set
            {
                if (value == _requestPasswordResetIsVisible)
                    return;
                _requestPasswordResetIsVisible = value;
                OnPropertyChanged(nameof(RequestPasswordResetIsVisible));
            }
        }

        public bool ResetPasswordIsVisible
        {
            get => _resetPasswordIsVisible;
            set
            {
                if (value == _resetPasswordIsVisible)
                    return;
                _resetPasswordIsVisible = value;
                OnPropertyChanged(nameof(ResetPasswordIsVisible));
            }
        }

        public bool PasswordUpdatedIsVisible
        {
            get => _passwordUpdatedIsVisible;
            set
            {
                if (value == _passwordUpdatedIsVisible)
                    return;
                _passwordUpdatedIsVisible = value;
                OnPropertyChanged(nameof(PasswordUpdatedIsVisible));
            }
        }

        public AsyncCommand RequestPasswordResetCommand { get; }
        public ICommand SkipRequestCommand { get; }
        public AsyncCommand ResetPasswordCommand { get; }
        public AsyncCommand LogInCommand { get; }

        public ResetPasswordViewModel(bool isFromLoginPage, IApplicationService applicationService,
            ICloudApiClient cloudApiClient, IAlertHandler alertHandler, IPageFactory pageFactory = null)
        {
            _isFromLoginPage = isFromLoginPage;
            _applicationService = applicationService;
            _cloudApiClient = cloudApiClient;
            _alertHandler = alertHandler;
            _pageFactory = pageFactory;
            // The e-mail is copied from the application service once; later changes to the service
            // do not reach this field.
            _emailAddress = applicationService.EmailAddress;
            RequestPasswordResetCommand = new AsyncCommand(requestPasswordReset);
            SkipRequestCommand = new Command(skipRequest);
            ResetPasswordCommand = new AsyncCommand(resetPassword);
            LogInCommand = new AsyncCommand(logIn);
        }

        private async Task logIn()
        {
            // When not opened from the login page, the screen is popped off the navigation stack;
            // otherwise the root page is swapped for a new login page.
            if (!_isFromLoginPage)
            {
                await _pageFactory.PopNavigation();
                return;
            }

            _applicationService.MainPage = _pageFactory.GetLoginPage();
        }

        private async Task requestPasswordReset()
        {
            // Hiding the request panel before awaiting the API takes its button away, so the
            // request cannot be sent twice while the first is pending.
            RequestPasswordResetIsVisible = false;
            IsRequesting = true;
            // Uses the current field value, so any edit the user made through EmailAddress is what
            // gets sent.
            var request = new PasswordResetRequest
            {
                Username = _emailAddress
            };
            try
            {
                await _cloudApiClient.PostPasswordResetRequest(request);
                // Only success opens the code panel; the request panel stays hidden.
                ResetPasswordIsVisible = true;
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception);
                // Runs only after the alert task completes, which brings back the request panel
                // for another try.
                RequestPasswordResetIsVisible = true;
            }

            // Reached on both paths because the catch handles the exception, so the busy flag is
            // cleared after a success and after a failure.
            IsRequesting = false;
        }

        private async Task resetPassword()
        {
            ResetPasswordIsVisible = false;
            IsUpdating = true;
            // The token and password are sent as bound, with no checks here; empty or null values
            // go to the API unchanged.
            var request = new PasswordReset
            {
                Username = _emailAddress,
                Token = _passwordResetToken,
                NewPassword = _newPassword
            };
            try
            {
                await _cloudApiClient.PostPasswordReset(request);
                // On success only the finished panel is shown, so LogInCommand is the only way
                // onward.
                PasswordUpdatedIsVisible = true;
            }
            catch (Exception exception)
            {
                await _alertHandler.DisplayAlert(exception);
                ResetPasswordIsVisible = true;
            }

            IsUpdating = false;
        }

        /// <summary>
        /// Runs synchronously and makes no API call; it does the same panel switch as a successful
        /// request.
        /// </summary>
        private void skipRequest()
        {
            RequestPasswordResetIsVisible = false;
            ResetPasswordIsVisible = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setters pass nameof explicitly, so CallerMemberName only fills the name when a call
        /// leaves it out.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
