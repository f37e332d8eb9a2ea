/*
 * Runs the login screen. A user can sign in with typed credentials, with a fixed demo account, by
 * restoring a saved token at startup, or through device biometrics. Every successful path ends in
 * loadControllersAndSetMainPage, which loads the customer, organizations and controllers into the
 * shared IApplicationService and then replaces the main page. IsAuthenticating is the busy flag
 * that each entry point raises when work begins and lowers on its failure paths. Exceptions go to
 * processAuthenticationFailed, which clears the flag and shows an alert.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Services.CloudApi;
using Elnorex.Services.CloudApi.Models;
using OneSignalSDK.Xamarin;
using Xamarin.Forms;
using Elnorex.Mobile.Resources;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.ViewModels
{
	public class LoginViewModel : BaseViewModel
	{
		private readonly ILoginService _loginService;
		private readonly ICloudApiClient _cloudApiClient;
		private readonly IApplicationService _applicationService;
		private readonly IAlertHandler _alertHandler;
		private readonly IPageFactory _pageFactory;
		private readonly IBiometricService _bioService;
		/// <summary>
		/// Both DemoCommand and isDemoEmailAddress use this address, so a demo login does not
		/// switch off the demo option.
		/// </summary>
		const string _demoEmailAddress = "demo@elnorex.com";

		/// <summary>
		/// The demo button shows only when the app setting enables it and a real login has not yet
		/// set ViewDemoIsDisabled.
		/// </summary>
		public bool ViewDemoIsVisible => !_applicationService.ViewDemoIsDisabled && ApplicationSettings.DemoEnabled;

		private bool _isAuthenticating;
		/// <summary>
		/// The setter raises a change only when the value differs, so repeated assignments on
		/// failure paths do not re-notify the view.
		/// </summary>
		public bool IsAuthenticating
		{
			get => _isAuthenticating;
			set
			{
				if (value == _isAuthenticating) return;

				_isAuthenticating = value;

				OnPropertyChanged();
			}
		}

		private bool _showBioAuthenticationLogin;
		public bool ShowBioAuthenticationLogin
		{
			get => _showBioAuthenticationLogin;
			set
			{
				if (value == _showBioAuthenticationLogin) return;

				_showBioAuthenticationLogin = value;

				OnPropertyChanged();
			}
		}

		private string _emailAddress;
		public string EmailAddress
		{
			get => _emailAddress;
			set
			{
				_emailAddress = value;
				OnPropertyChanged();
			}
		}

		private string _password;
		public string Password
		{
			get => _password;
			set
			{
				_password = value;
				OnPropertyChanged();
			}
		}

		public AsyncCommand LogInCommand { get; }
		public AsyncCommand DemoCommand { get; }
		public ICommand ForgotPasswordCommand { get; }
		public AsyncCommand BioAuthLoginCommand { get; }

		/// <summary>
		/// When bioService is null, the biometric steps in Start and logIn are skipped.
		/// </summary>
		public LoginViewModel(
			ILoginService loginService = null,
			ICloudApiClient cloudApiClient = null,
			IApplicationService applicationService = null,
			IAlertHandler alertHandler = null,
			IPageFactory pageFactory = null,
			IBiometricService bioService = null)
		{
			_loginService = loginService;
			_cloudApiClient = cloudApiClient;
			_applicationService = applicationService;
			_alertHandler = alertHandler;
			_pageFactory = pageFactory;
			_bioService = bioService;

			// Pre-fills the form with the email address the application service has stored.
			EmailAddress = applicationService?.EmailAddress;
			ShowBioAuthenticationLogin = false;

			// The lambda reads EmailAddress and Password when the command runs, not when it is
			// built, so later edits in the form are used.
			LogInCommand = new AsyncCommand(() => logIn(EmailAddress, Password));
			DemoCommand = new AsyncCommand(() => logIn(_demoEmailAddress, "<demo-password>"));
			ForgotPasswordCommand = new Command(() => _applicationService.MainPage = pageFactory?.GetResetPasswordNavigationPage());
			BioAuthLoginCommand = new AsyncCommand(BioAuthLogin);
		}

		/// <summary>
		/// Example: a token exists but has expired, and the stored biometric credentials log in
		/// again. The token is then checked once more. If biometrics is enabled, the user is
		/// prompted. Cancelling the prompt clears the flag and returns without navigating.
		/// </summary>
		public async Task Start()
		{
			if (_bioService != null)
			{
				var authenticationType = await _bioService.SupportedAuthenticationType();

				// Only fingerprint or face support shows the biometric button; any other type
				// hides it.
				ShowBioAuthenticationLogin = authenticationType == BioAuthenticationType.Fingerprint || authenticationType == BioAuthenticationType.Face;
			}
			else
				ShowBioAuthenticationLogin = false;

			// Without a saved token there is nothing to restore, so the login form stays in place.
			var exists = await _loginService.TokenExists();
			if (!exists)
			{
				IsAuthenticating = false;
				return;
			}

			IsAuthenticating = true;
			try
			{
				var isTokenValid = await _loginService.IsTokenValid();
				if (!isTokenValid)
				{
					if (_bioService != null)
					{
						var loginSucceeded = await _bioService.LoginUsingBioAuthenticationCredentials(_loginService);

						if (!loginSucceeded)
							IsAuthenticating = false;
						else
						{
							// A successful credential login is checked against the token again
							// before continuing.
							isTokenValid = await _loginService.IsTokenValid();
							if (!isTokenValid)
								IsAuthenticating = false;
						}
					}
					else
						IsAuthenticating = false;
				}

				// Here IsAuthenticating also records whether every step before this one has
				// passed.
				if (IsAuthenticating)
				{
					if (_bioService != null)
					{
						var isEnabled = await _bioService.IsEnabled();
						if (isEnabled)
						{
							var completed = await _bioService.ConfirmBioAuthentication();
							// The result is nullable, and only an explicit false aborts; a null
							// result continues to load.
							if (completed == false)
							{
								IsAuthenticating = false;
								return;
							}
						}
					}

					// Passes false so a silent restore does not prompt for push notifications.
					await loadControllersAndSetMainPage(_applicationService.EmailAddress, false);
				}
			}
			catch (Exception exception)
			{
				processAuthenticationFailed(exception);
			}
		}

		private async Task logIn(string emailAddress, string password)
		{
			try
			{
				IsAuthenticating = true;

				var success = await _loginService.Authenticate(emailAddress, password);
				if (success)
				{
					// Credentials are stored for later biometric login only after the server
					// accepts them.
					if (_bioService != null)
						await _bioService.SaveCredentialsSecurely(emailAddress, password);

					await loadControllersAndSetMainPage(emailAddress, true);
				}
				else
					IsAuthenticating = false;
			}
			catch (Exception exception)
			{
				processAuthenticationFailed(exception);
			}
		}

		/// <summary>
		/// The finally block clears the busy flag on every exit, including after a successful
		/// navigation.
		/// </summary>
		private async Task BioAuthLogin()
		{
			try
			{
				var isEnabled = await _bioService.IsEnabled();
				if (isEnabled)
				{
					IsAuthenticating = true;

					var completed = await _bioService.ConfirmBioAuthentication();
					// A null or false confirmation ends quietly, with no alert.
					if (completed.GetValueOrDefault())
					{
						var loginSucceeded = await _bioService.LoginUsingBioAuthenticationCredentials(_loginService);
						if (loginSucceeded)
							loginSucceeded = await _loginService.IsTokenValid();
							
						if (loginSucceeded)
							await loadControllersAndSetMainPage(_applicationService.EmailAddress, true);
						else
							await _alertHandler.DisplayAlert(ErrorMessages.AuthorizationFailed);
					}
				}
				else
				{
					// If biometrics is not enabled, the message depends on hardware support:
					// fingerprint or face gives AvailableButNotEnabled, otherwise NotEnabled.
					var supportedAuthenticationType = await _bioService.SupportedAuthenticationType();
					var bioFailureMessageType = BioFailureMessageType.NotEnabled;
					if (supportedAuthenticationType == BioAuthenticationType.Fingerprint || supportedAuthenticationType == BioAuthenticationType.Face)
						bioFailureMessageType = BioFailureMessageType.AvailableButNotEnabled;

					var message = await _bioService.GetMessage(bioFailureMessageType);
					await _alertHandler.DisplayAlert(message);
				}
			}
			catch (Exception exception)
			{
				processAuthenticationFailed(exception);
			}
			finally
			{
				IsAuthenticating = false;
			}
		}

		private static bool isDemoEmailAddress(string emailAddress)
		{
			return emailAddress?.Equals(_demoEmailAddress, StringComparison.OrdinalIgnoreCase) ?? false;
		}

		/// <summary>
		/// The customer is loaded first because IsDomainAdmin decides whether organizations are
		/// fetched, and that state is set before the controller list is filtered.
		/// </summary>
		private async Task loadControllersAndSetMainPage(string emailAddress, bool oneSignalPrompt)
		{
			var isDemoEmail = isDemoEmailAddress(emailAddress);

			var customer = await _cloudApiClient.GetMyCustomer();
			// A null customer gives false flags and a null organization id.
			_applicationService.IsDomainAdmin = customer?.IsDomainAdmin ?? false;
			_applicationService.AllowManualTaskTrigger = customer?.AllowManualTaskTrigger ?? false;
			_applicationService.CustomerOrganizationId = customer?.OrganizationId;

			App.PushNotificationService?.SetUserTags(customer);

			if (_applicationService.IsDomainAdmin)
			{
				// The stored organization is kept if it is still listed; otherwise the first one
				// by name is chosen. An empty list leaves the selection null.
				var organizations = (await _cloudApiClient.GetOrganizations()).OrderBy(org => org.Name).ToArray();
				var selectedOrganizationId = _applicationService.SelectedOrganizationId;
				var selectedOrganization = organizations.FirstOrDefault(org => org.Id == selectedOrganizationId);
				if (selectedOrganization == null)
					selectedOrganization = organizations.FirstOrDefault();

				_applicationService.Organizations = organizations;
				_applicationService.SelectedOrganizationId = selectedOrganization?.Id;
			}
			else
			{
				_applicationService.Organizations = null;
				_applicationService.SelectedOrganizationId = null;
			}

			var controllers = await _cloudApiClient.GetControllers(true);

			var controllersRequiresSubscription = await _applicationService.CheckIfRequiresSubscription(controllers, _alertHandler, _pageFactory);

			// When a subscription is required, everything below is skipped, including the page
			// change.
			if(!controllersRequiresSubscription)
			{
				controllers = App.FilterByOrganization(controllers, _applicationService);

				var controllersOrderedList = new ObservableCollection<ControllerResponse>(controllers.OrderBy(c => c.Name));
				Guid? selectedControllerId = null;
				Container selectedController = null;

				var controllerGroup = _applicationService.SelectedControllerGroup;
				// A stored controller that is still listed is kept. Otherwise the first controller
				// by name is chosen when no group is set or the group matches none. If the group
				// matches some controllers, no controller is selected, so the group selection
				// applies.
				if (_applicationService.SelectedControllerId != null
					&& controllersOrderedList.Any(c => c.Id == _applicationService.SelectedControllerId))
					selectedControllerId = _applicationService.SelectedControllerId;
				else if (string.IsNullOrEmpty(controllerGroup) || controllersOrderedList.All(c => c.GroupName == null)
					|| controllersOrderedList.All(c => c.GroupName != controllerGroup))
					selectedControllerId = controllersOrderedList.FirstOrDefault()?.Id;

				// Clears a stored group that no loaded controller belongs to.
				if (!string.IsNullOrEmpty(controllerGroup) && controllersOrderedList.All(c => c.GroupName != controllerGroup))
					_applicationService.SelectedControllerGroup = null;

				if (selectedControllerId != null)
					selectedController = await _cloudApiClient.GetContainer(true, selectedControllerId.GetValueOrDefault());

				// A real account that owns at least one controller hides the demo option.
				if (!isDemoEmail && controllersOrderedList.Any())
					_applicationService.ViewDemoIsDisabled = true;

				_applicationService.Controllers = controllersOrderedList;
				_applicationService.SelectedController = selectedController;
				_applicationService.HasCameras = customer?.HasCameras ?? false;

				if (customer != null)
					await App.MixPanelService.Login(customer.Id, customer.EmailAddress);

				_applicationService.MainPage = _pageFactory.GetRootPage();

				// Only interactive logins prompt for push notifications. Exceptions from the
				// prompt are ignored because the root page is already set.
				if (oneSignalPrompt && ApplicationSettings.IsOneSignalConfigured)
				{
					try
					{
						await OneSignal.Default.PromptForPushNotificationsWithUserResponse(true);
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void processAuthenticationFailed(Exception exception)
		{
			// The flag is cleared first so the form is usable again while the alert shows; the
			// alert call is not awaited.
			IsAuthenticating = false;
			_alertHandler.DisplayAlert(exception);
		}
	}
}
