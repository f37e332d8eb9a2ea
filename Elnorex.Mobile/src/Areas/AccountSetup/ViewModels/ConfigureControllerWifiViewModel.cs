/*
 * Sends Wi-Fi credentials to a controller through IConfigureControllerWifiService. Start clears
 * the selection and reloads the access-point list. Choosing an access point fetches its security
 * type and, in the background, the controller's public key. SetAccessPointCommand then reads the
 * device id and configures the selected SSID with the entered password. Progress and errors are
 * sent as named messages through the application service, and two visibility flags derived from
 * the list and the selection switch the view between list, empty notice and form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Elnorex.Mobile.Areas.AccountSetup.Models;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    class ConfigureControllerWifiViewModel : BaseViewModel
    {
        private readonly IConfigureControllerWifiService _configureControllerWifiService;
        private readonly IApplicationService _applicationService;

        private List<AccessPoint> _accessPoints;
        private AccessPoint _selectedAccessPoint;
        private string _securityType;
        private string _deviceId;
        private string _password = "";
        private bool _hidePassword = true;

        public ICommand TogglePasswordVisibilityCommand { get; protected set; }

        public AsyncCommand RefreshAccessPointsCommand { get; protected set; }

        public ICommand SetAccessPointCommand { get; protected set; }

        public List<AccessPoint> AccessPoints
        {
            get => _accessPoints;
            set
            {
                _accessPoints = value;
                OnPropertyChanged(nameof(AccessPoints));
                OnPropertyChanged(nameof(AccessPointsVisible));
                OnPropertyChanged(nameof(NoNetworksFoundVisible));
            }
        }
        /// <summary>
        /// Moves the IsSelected flag from the old entry to the new one. Selecting a non-null entry
        /// triggers the service lookups and an AccessPointSelected message, while clearing to null
        /// only updates the flags.
        /// </summary>
        public AccessPoint SelectedAccessPoint
        {
            get => _selectedAccessPoint;
            set
            {
                if (_selectedAccessPoint != null)
                {
                    _selectedAccessPoint.IsSelected = false;
                }
                _selectedAccessPoint = value;
                if (_selectedAccessPoint != null)
                {
                    _selectedAccessPoint.IsSelected = true;
                }
                OnPropertyChanged(nameof(SelectedAccessPoint));
                OnPropertyChanged(nameof(AccessPointsVisible));
                OnPropertyChanged(nameof(NoNetworksFoundVisible));
                if (_selectedAccessPoint != null)
                {
                    selectAccessPoint();
                    _applicationService.SendMessage<ConfigureControllerWifiViewModel>(this, "AccessPointSelected");
                }
            }
        }

        /// <summary>
        /// The list is hidden once a selection exists. "No networks" shows only for a loaded, empty
        /// list, so while AccessPoints is null during a refresh neither flag is true.
        /// </summary>
        public bool AccessPointsVisible => AccessPoints != null && AccessPoints.Any() && SelectedAccessPoint == null;
        public bool NoNetworksFoundVisible => AccessPoints != null && !AccessPoints.Any()
            && SelectedAccessPoint == null;

        public string SecurityType
        {
            get => _securityType;
            set
            {
                // Skips only an identical non-null value, so assigning null always stores it and
                // raises a notice.
                if (value != null && value.Equals(_securityType, StringComparison.Ordinal))
                {
                    return;
                }
                _securityType = value;
                OnPropertyChanged(nameof(SecurityType));
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                _password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        public bool HidePassword
        {
            get => _hidePassword;
            set
            {
                if (value == _hidePassword) { return; }
                _hidePassword = value;
                OnPropertyChanged(nameof(HidePassword));
            }
        }

        public string DeviceId
        {
            get => _deviceId;
            set
            {
                // Compares ordinally and raises a notice only when the id actually changes.
                if (value.Equals(_deviceId, StringComparison.Ordinal)) { return; }
                _deviceId = value;
                OnPropertyChanged(nameof(DeviceId));
            }
        }

        public ConfigureControllerWifiViewModel(IConfigureControllerWifiService configureControllerWifiService = null, IApplicationService applicationService = null)
        {
            _configureControllerWifiService = configureControllerWifiService;
            _applicationService = applicationService;

            TogglePasswordVisibilityCommand = new Command(() => HidePassword = !HidePassword);
            RefreshAccessPointsCommand = new AsyncCommand(refreshAccessPoints);
            SetAccessPointCommand = new Command(setAccessPointCommand);
        }

        public async Task Start()
        {
            SelectedAccessPoint = null;
            await refreshAccessPoints();
        }

        /// <summary>
        /// The {0} placeholder receives a short description of the step that failed.
        /// </summary>
        private const string _unexpectedErrorTemplate = "There was an unexpected error {0}. Please try again, and if you continue to experience problems, reset your controller.";
        private static string getPublicKeyErrorMessage()
        {
            return string.Format(_unexpectedErrorTemplate, "retrieving details about the selected access point");
        }
        /// <summary>
        /// Clears the list and the selection first, so both visibility flags are false while
        /// loading. On failure AccessPoints stays null and an error message is sent, and
        /// AccessPointRefreshCompleted is sent in both cases.
        /// </summary>
        private async Task refreshAccessPoints()
        {
            _applicationService.SendMessage<ConfigureControllerWifiViewModel>(this, "AccessPointRefreshStarted");
            AccessPoints = null;
            SelectedAccessPoint = null;
            try
            {
                IEnumerable<string> ssids = await _configureControllerWifiService.RefreshAccessPoints();
                // Creates one AccessPoint per returned SSID, keeping the service's order and any
                // duplicates.
                AccessPoints = ssids.Select((ap) =>
                {
                    return new AccessPoint() { Ssid = ap };
                }).ToList();

            }
            catch (Exception)
            {
                _applicationService.SendMessage<ConfigureControllerWifiViewModel, string>(
                    this,
                    "SelectAccessPointError",
                    string.Format(_unexpectedErrorTemplate, "retrieving the list of available WiFi networks")
                );
            }
            _applicationService.SendMessage<ConfigureControllerWifiViewModel>(this, "AccessPointRefreshCompleted");
        }

        /// <summary>
        /// The security type is read synchronously. The public-key fetch runs on the thread pool so
        /// the SelectedAccessPoint setter does not wait for it, and a false result or an
        /// HttpRequestException sends the same error message.
        /// </summary>
        private void selectAccessPoint()
        {
            SecurityType = _configureControllerWifiService.GetSecurityType(SelectedAccessPoint?.Ssid);
            Task.Run(async () => {
                try
                {
                    if (!await _configureControllerWifiService.GetPublicKey())
                    {
                        _applicationService.SendMessage<ConfigureControllerWifiViewModel, string>(this, "SelectAccessPointError", getPublicKeyErrorMessage());
                    }
                }
                catch (HttpRequestException)
                {
                    _applicationService.SendMessage<ConfigureControllerWifiViewModel, string>(this, "SelectAccessPointError", getPublicKeyErrorMessage());
                }
            });
        }
        /// <summary>
        /// Turns a null password into an empty string, reads the device id before configuring, and
        /// reports any exception as SelectAccessPointError.
        /// </summary>
        private async void setAccessPointCommand()
        {
            try
            {
                if (Password == null)
                {
                    Password = "";
                }
                _applicationService.SendMessage<ConfigureControllerWifiViewModel>(this, "SelectAccessPointStarted");
                DeviceId = await _configureControllerWifiService.GetDeviceId();
                await _configureControllerWifiService.ConfigureAccessPoint(SelectedAccessPoint?.Ssid, Password);
                _applicationService.SendMessage<ConfigureControllerWifiViewModel>(this, "SelectAccessPointSucceeded");
            }
            catch (Exception)
            {
                _applicationService.SendMessage<ConfigureControllerWifiViewModel, string>(this, "SelectAccessPointError", string.Format(_unexpectedErrorTemplate, "setting your access point"));
            }
        }
    }
}
