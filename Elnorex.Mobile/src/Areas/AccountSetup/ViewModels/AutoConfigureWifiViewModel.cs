/*
 * Drives a controller setup wizard whose Screen state moves from Welcome, through a device-type
 * choice on iOS, to a permission request and then to Scan. The next step, GoToBlufiScreen and the
 * two device-type commands set which transports (_useWifi, _useBluetooth) apply, and then
 * checkPermissionsRequired either shows the permission screen with a message or calls beginScan,
 * which runs requestWifiScan. A scan merges Wi-Fi SSIDs that match known controller prefixes with
 * nearby Bluetooth devices that report a serial number, giving one sorted AccessPoints list.
 * Setting SelectedAccessPoint connects through the Bluetooth or the Wi-Fi path and pushes the
 * connected page. Tick re-runs the permission check while the permission screen is showing, and
 * results and failures are sent as named messages through the application service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Mobile.Areas.AccountSetup.Models;
using Elnorex.Mobile.Areas.AccountSetup.Services;
using Elnorex.Mobile.Areas.AccountSetup.Views;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Exceptions;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    public class AutoConfigureWifiViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IPageFactory _pageFactory;

        private readonly IConfigureWifiService _configureWifiService;
        private readonly IBlufiService _blufiService;
        /// <summary>
        /// Always a ConfigureWifiBlufiService built in the constructor, and used only for access
        /// points that carry a Bluetooth device.
        /// </summary>
        private readonly IConfigureWifiService _configureBlufiService;

        private readonly INavigation _navigation;

        public bool IsIosDevice { get => Device.RuntimePlatform == Device.iOS; }

        /// <summary>
        /// False when the view model is constructed with updateControllerWiFiOnly set.
        /// </summary>
        public bool CanSetupEthernetDevice { get; private set; }

        public AsyncCommand RequestWifiScanCommand { get; }
        public Command NextCommand { get; }
        public Command BarcodeSetupCommand { get; }
        public Command SelectNewBluetoothDeviceCommand { get; }

        public Command SelectLegacyWiFiDeviceCommand { get; }

        public Command GrandPermissionCommand { get; }

        private Screen _currentScreen;
        /// <summary>
        /// The four Show* flags are derived from this value, so the setter raises change notices
        /// for them too; without those notices, bound views would keep showing the previous screen.
        /// </summary>
        public Screen CurrentScreen
        {
            get => _currentScreen;
            set
            {
                if (_currentScreen != value)
                {
                    _currentScreen = value;
                    OnPropertyChanged(nameof(CurrentScreen));
                    OnPropertyChanged(nameof(ShowWelcomeScreen));
                    OnPropertyChanged(nameof(ShowPickDeviceTypeScreen));
                    OnPropertyChanged(nameof(ShowRequestPermissionScreen));
                    OnPropertyChanged(nameof(ShowScanScreen));
                }
            }
        }
        public bool ShowWelcomeScreen { get => CurrentScreen == Screen.Welcome; }
        public bool ShowPickDeviceTypeScreen { get => CurrentScreen == Screen.PickDeviceType; }
        public bool ShowRequestPermissionScreen { get => CurrentScreen == Screen.RequestPermission; }
        public bool ShowScanScreen { get => CurrentScreen == Screen.Scan; }

        private string _warningMessage;

        public string WarningMessage
        {
            get => _warningMessage;
            set
            {
                if (_warningMessage != value)
                {
                    _warningMessage = value;
                    OnPropertyChanged(nameof(WarningMessage));
                    OnPropertyChanged(nameof(ShowWarningMessage));
                }
            }
        }

        public bool ShowWarningMessage
        {
            // A null, empty or whitespace-only message counts as no warning.
            get => !string.IsNullOrWhiteSpace(WarningMessage);
        }

        /// <summary>
        /// Together with _useBluetooth, records which transports the wizard uses; getStarted and
        /// the device-type commands set it, and checkPermissionsRequired and beginScan read it.
        /// </summary>
        private bool _useWifi;

        private bool _useBluetooth;

        private string _permissionDescription;

        public string PermissionDescription
        {
            get => _permissionDescription;
            set
            {
                if (_permissionDescription != value)
                {
                    _permissionDescription = value;
                    OnPropertyChanged(nameof(PermissionDescription));
                }
            }
        }

        /// <summary>
        /// Set while Tick is awaiting a permission check, so that a call arriving in the meantime
        /// returns at once instead of starting a second overlapping check.
        /// </summary>
        private bool _inTick;

        private bool _grantPermissionButtonEnabled;

        public bool GrantPermissionButtonEnabled
        {
            get => _grantPermissionButtonEnabled;
            set
            {
                if (_grantPermissionButtonEnabled != value)
                {
                    _grantPermissionButtonEnabled = value;
                    OnPropertyChanged(nameof(GrantPermissionButtonEnabled));
                }
            }
        }

        /// <summary>
        /// Reset and recomputed on every checkPermissionsRequired call; grantPermission requests
        /// permissions only when this flag or _needToRequestBluetooth is set.
        /// </summary>
        private bool _needToRequestWiFi;

        private bool _needToRequestBluetooth;

        private List<AccessPoint> _accessPoints;
        /// <summary>
        /// The setter has no equality check, so assigning the same list still raises a change
        /// notice.
        /// </summary>
        public List<AccessPoint> AccessPoints
        {
            get => _accessPoints;
            set
            {
                _accessPoints = value;
                OnPropertyChanged(nameof(AccessPoints));
            }
        }

        private AccessPoint _selectedAccessPoint;
        public AccessPoint SelectedAccessPoint
        {
            get => _selectedAccessPoint;
            set
            {
                _selectedAccessPoint = value;
                OnPropertyChanged(nameof(SelectedAccessPoint));
                // Clearing the selection, or picking an entry with a null or blank Ssid, only
                // raises the notice; any other entry starts a connection.
                if (string.IsNullOrWhiteSpace(SelectedAccessPoint?.Ssid))
                {
                    return;
                }
                selectAccessPoint();
            }
        }

        /// <summary>
        /// Every dependency is optional. A null Wi-Fi service skips the location permission and the
        /// SSID scan, a null Bluetooth service skips every Bluetooth step, and
        /// updateControllerWiFiOnly turns CanSetupEthernetDevice off.
        /// </summary>
        public AutoConfigureWifiViewModel(IConfigureWifiService configureWifiService = null, IApplicationService applicationService = null, IPageFactory pageFactory = null, IBlufiService blufiService = null, INavigation navigation = null, bool updateControllerWiFiOnly = false)
        {
            _configureWifiService = configureWifiService;
            _applicationService = applicationService;
            _pageFactory = pageFactory;
            _blufiService = blufiService;
            _navigation = navigation;
            CanSetupEthernetDevice = !updateControllerWiFiOnly;
            _configureBlufiService = new ConfigureWifiBlufiService();
            RequestWifiScanCommand = new AsyncCommand(requestWifiScan);
            NextCommand = new Command(next);
            BarcodeSetupCommand = new Command(onBarcodeSetup);
            SelectNewBluetoothDeviceCommand = new Command(selectNewBluetoothDevice);
            SelectLegacyWiFiDeviceCommand = new Command(selectLegacyWiFiDevice);
            GrandPermissionCommand = new Command(grantPermission);
        }

        public enum Screen
        {
            Welcome,
            PickDeviceType,
            RequestPermission,
            Scan,
        }

        /// <summary>
        /// Case-sensitive prefix match against a fixed list, so an SSID beginning with "Hydro-"
        /// passes and one beginning with "hydro-" does not.
        /// </summary>
        private static bool isControllerSsid(string ssid)
        {
            return ssid.StartsWith("Photon-") || ssid.StartsWith("Hydro-") || ssid.StartsWith("Grow-") || ssid.StartsWith("Dortadex-") || ssid.StartsWith("Fluence-") || ssid.StartsWith("Quest-") || ssid.StartsWith("Galvivel-");
        }

        private void onBarcodeSetup()
        {
            _navigation.PushAsync(new ScanRegisterControllerPage(App.CloudApiClient));
        }

        /// <summary>
        /// Checks location permission and adapter states, starts the Wi-Fi and Bluetooth scans, and
        /// publishes the merged list. Any warning is published on every exit, including early
        /// returns and failures.
        /// </summary>
        private async Task requestWifiScan()
        {
            bool blufiAvailable = false;
            bool blufiEnabled = false;
            string warnMsg = null;
            try
            {
                if (_configureWifiService != null)
                {
                    // Location permission is required only when a Wi-Fi service exists; a refusal
                    // throws, and the LocationAccessDenied handler below reports it.
                    bool hasPermission = await PermissionsManager.CheckAndRequestPermission<Permissions.LocationWhenInUse>();
                    if (!hasPermission)
                    {
                        throw new LocationAccessDenied("Permission to access this device's location is required to scan for WiFi networks.");
                    }
                }
                bool wifiIsEnabled = _configureWifiService?.IsWifiEnabled ?? false;
                if (_blufiService != null)
                {
                    blufiAvailable = await _blufiService.IsBluetoothAvailable();
                    blufiEnabled = await _blufiService.IsBluetoothEnabled();
                }
                // A disabled Bluetooth adapter is not fatal: the scan continues with Wi-Fi only
                // and the user just sees this warning.
                if (blufiAvailable && !blufiEnabled)
                {
                    warnMsg = "Bluetooth needs to be enabled to find some devices";
                }
                // With a Wi-Fi service present but Wi-Fi switched off, the whole scan is
                // abandoned, Bluetooth included, after sending WifiDisabled.
                if (!wifiIsEnabled && _configureWifiService != null)
                {
                    _applicationService.SendMessage<AutoConfigureWifiViewModel>(this, "WifiDisabled");
                    return;
                }
                _applicationService.SendMessage<AutoConfigureWifiViewModel>(this, "WifiScanRequested");
                // The SSID scan and the Bluetooth scan are both started before either is awaited,
                // so they run at the same time.
                var getSsidTask = _configureWifiService?.GetSsids();
                Task<System.Collections.ObjectModel.ObservableCollection<IBlufiDevice>> blufiTask = null;
                System.Collections.ObjectModel.ObservableCollection<IBlufiDevice> blufiDevices = null;
                if (blufiAvailable && _blufiService != null && blufiEnabled)
                {
                    blufiTask = _blufiService.ScanDevices();
                }
                IEnumerable<string> ssids = null;
                if (getSsidTask != null)
                {
                    ssids = await getSsidTask;
                }
                if (blufiTask != null)
                {
                    blufiDevices = await blufiTask;
                    // A null device list is read as missing Bluetooth permission, but that warning
                    // is set only if no earlier warning exists.
                    if (blufiDevices == null)
                    {
                        if (!await _blufiService.HasPermission())
                        {
                            if (warnMsg == null)
                            {
                                warnMsg = "Bluetooth permission must be granted to find some devices";
                            }
                        }
                    }
                }
                if (ssids == null)
                {
                    ssids = new List<string>();
                }
                // Duplicates are removed before filtering, so ["Hydro-1", "Hydro-1", "Home"] gives
                // a single Hydro-1 entry.
                IEnumerable<AccessPoint> ssidAccessPoints = ssids.Distinct().Where(isControllerSsid).Select((s) =>
                {
                    return new AccessPoint()
                    {
                        Ssid = s
                    };
                });
                List<AccessPoint> accessPoints = ssidAccessPoints.ToList();
                if (blufiDevices != null)
                {
                    // Devices are connected one at a time to read a serial number; a device that
                    // returns no serial or throws is left out silently.
                    foreach (var device in blufiDevices)
                    {
                        try
                        {
                            var serialNumber = await getDortadexSerialNumber(device);
                            if (!string.IsNullOrWhiteSpace(serialNumber))
                            {
                                device.SerialNumber = serialNumber;
                                accessPoints.Add(new AccessPoint()
                                {
                                    Ssid = device.Name,
                                    BlufiDevice = device,
                                });
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                // Sorts case-insensitively by lower-cased SSID, with a null SSID sorting first.
                AccessPoints = accessPoints.OrderBy((ap) => ap.Ssid?.ToLower()).ToList();
            }
            catch (LocationAccessDenied ex)
            {
                _applicationService.SendMessage<AutoConfigureWifiViewModel, string>(this, "LocationAccessDenied", ex.Message);
            }
            catch (Exception ex)
            {
                _applicationService.SendMessage<AutoConfigureWifiViewModel, string>(this, "WifiScanFailed", ex.Message);
            }
            finally
            {
                // Runs on every exit, so a null warnMsg also clears a warning left over from an
                // earlier scan.
                WarningMessage = warnMsg;
            }
        }

        /// <summary>
        /// An entry carrying a Bluetooth device takes the Bluetooth path. Otherwise the Wi-Fi path
        /// first drops any current Bluetooth link, so only one connection is held. With neither
        /// service available the thrown exception becomes ConnectToAccessPointFailed, and because
        /// this method is async void, every error is caught here.
        /// </summary>
        private async void selectAccessPoint()
        {
            try
            {
                if (SelectedAccessPoint == null)
                {
                    return;
                }
                if (SelectedAccessPoint.BlufiDevice != null)
                {
                    var device = SelectedAccessPoint.BlufiDevice;
                    _blufiService.CurrentDevice = device;
                    await _configureBlufiService.ConnectToAccessPoint(SelectedAccessPoint.Ssid);
                    await _pageFactory.PushControllerConnectedPage();
                    return;
                }
                if (_configureWifiService != null)
                {
                    var device = _blufiService?.CurrentDevice;
                    if (device != null)
                    {
                        await device.Disconnect();
                        _blufiService.CurrentDevice = null;
                    }
                    await _configureWifiService.ConnectToAccessPoint(SelectedAccessPoint.Ssid);
                    await _pageFactory.PushControllerConnectedPage();
                    return;
                }

                throw new Exception("Failed to select the device");
            }
            catch (ConfigureWifiException ex)
            {
                _applicationService.SendMessage<AutoConfigureWifiViewModel, string>(this, "ConnectToAccessPointFailed", ex.Message);
            }
            catch (Exception ex)
            {
                _applicationService.SendMessage<AutoConfigureWifiViewModel, string>(this, "ConnectToAccessPointFailed", ex.Message);
                return;
            }
        }

        /// <summary>
        /// Returns null for a null device, a failed connect, or a blank serial. The finally block
        /// disconnects in every case, including success, so the caller gets the serial after the
        /// link is closed; exceptions from the device reach the caller.
        /// </summary>
        private async Task<string> getDortadexSerialNumber(IBlufiDevice device)
        {
            if (device == null)
            {
                return null;
            }
            try
            {
                var canConnect = await device.Connect();
                if (canConnect)
                {
                    var serial = await device.GetDortadexSerialNumber();
                    if (string.IsNullOrWhiteSpace(serial))
                    {
                        return null;
                    }
                    return serial;
                }
            }
            finally
            {
                await device.Disconnect();
            }
            return null;
        }

        /// <summary>
        /// Does nothing on the RequestPermission and Scan screens.
        /// </summary>
        private void next()
        {
            if (CurrentScreen == Screen.Welcome)
            {
                getStarted(false);
                return;
            }
            if (CurrentScreen == Screen.PickDeviceType)
            {
                checkPermissionsRequired();
                return;
            }
        }

        /// <summary>
        /// Acts only from the Welcome screen; on platforms other than iOS, getStarted ignores the
        /// flag and uses both transports.
        /// </summary>
        public void GoToBlufiScreen()
        {
            if (CurrentScreen == Screen.Welcome)
            {
                getStarted(true);
            }

        }

        /// <summary>
        /// On iOS, the Bluetooth-only route goes straight to the permission check, and the other
        /// route shows the device-type picker, whose commands choose a single transport. On other
        /// platforms both transports are used at once.
        /// </summary>
        private void getStarted(bool iosGoToBlufi)
        {
            if (IsIosDevice)
            {
                if (iosGoToBlufi)
                {
                    _useWifi = false;
                    _useBluetooth = true;
                    checkPermissionsRequired();
                    return;
                }
                else
                {
                    CurrentScreen = Screen.PickDeviceType;
                }
            }
            else
            {
                _useWifi = true;
                _useBluetooth = true;
                checkPermissionsRequired();
            }
        }

        /// <summary>
        /// Builds at most one message, in priority order: Wi-Fi disabled, Bluetooth disabled
        /// (button stays off because the user must switch the adapter on), then missing permissions
        /// (button on). An empty message moves on to beginScan. Example: Wi-Fi only, Wi-Fi on, no
        /// location permission gives a message naming Wi-Fi plus the location explanation, with the
        /// button enabled.
        /// </summary>
        private async Task checkPermissionsRequired()
        {
            string message = "";
            bool buttonEnabled = false;
            try
            {

                bool wifiIsEnabled = false;
                bool blufiAvailable = false;
                bool blufiEnabled = false;
                bool blufiPermission = false;
                bool locationPermission = await PermissionsManager.HasPermission<Permissions.LocationWhenInUse>();
                _needToRequestWiFi = false;
                _needToRequestBluetooth = false;
                if (_useWifi && _configureWifiService != null)
                {
                    wifiIsEnabled = _configureWifiService?.IsWifiEnabled ?? false;

                    if (!locationPermission)
                    {
                        _needToRequestWiFi = true;
                    }
                }
                if (_useBluetooth && _blufiService != null)
                {
                    blufiAvailable = await _blufiService.IsBluetoothAvailable();
                    blufiEnabled = await _blufiService.IsBluetoothEnabled();
                    blufiPermission = await _blufiService.HasPermission();
                    // Missing Bluetooth permission counts only when the adapter is available.
                    if (blufiAvailable && !blufiPermission)
                    {
                        _needToRequestBluetooth = true;
                    }
                }
                if (_useWifi && _configureWifiService != null && !wifiIsEnabled)
                {
                    message = "Dortadex setup requires you to enable Wi-Fi to continue.";
                }
                else if (_useBluetooth && _blufiService != null && !blufiEnabled)
                {
                    message = "Dortadex setup requires you to enable Bluetooth to continue.";
                }
                else if (_needToRequestWiFi || _needToRequestBluetooth)
                {
                    buttonEnabled = true;

                    // The location explanation is appended only when location permission is
                    // actually missing.
                    bool needLocation = !locationPermission;
                    string permString = "";
                    string permString2 = "";

                    // When both transports are needed, the second phrase names only Wi-Fi, because
                    // that sentence is about location permission.
                    if (_needToRequestWiFi && _needToRequestBluetooth)
                    {
                        permString = "Wi-Fi and Bluetooth";
                        permString2 = "Wi-Fi";
                    }
                    else if (_needToRequestWiFi)
                    {
                        permString = "Wi-Fi";
                        permString2 = "Wi-Fi";
                    }
                    else if (_needToRequestBluetooth)
                    {
                        permString = "Bluetooth";
                        permString2 = "Bluetooth";
                    }

                    message = $"Dortadex setup uses {permString} to connect to devices.";
                    if (needLocation)
                    {
                        message = message + ApplicationSettings.NewLine + ApplicationSettings.NewLine
                         + $"For apps to have access to {permString2} information, users must grant location service permission." + ApplicationSettings.NewLine + ApplicationSettings.NewLine
                         + $"Dortadex app will only use this permission to use {permString2} and not track you location.";
                    }
                }
            }
            catch (Exception)
            {
                // Any failure lands on the permission screen with the grant button disabled.
                message = "Failed to check Wi-Fi and Bluetooth permissions.  Please make sure Wi-Fi and Bluetooth are enabled and try again.";
            }
            // A non-blank message keeps the user on the permission screen; otherwise the scan
            // starts.
            if (!string.IsNullOrWhiteSpace(message))
            {
                CurrentScreen = Screen.RequestPermission;
                GrantPermissionButtonEnabled = buttonEnabled;
                PermissionDescription = message;
            }
            else
            {
                await beginScan();
            }
        }
        /// <summary>
        /// Re-evaluates permissions on each call while the permission screen shows, so the wizard
        /// moves on once the user turns on an adapter or grants a permission.
        /// </summary>
        public async Task Tick()
        {
            if (_inTick)
            {
                return;
            }
            try
            {
                _inTick = true;
                // Just checking the permission status changes.
                if (ShowRequestPermissionScreen)
                {
                    await checkPermissionsRequired();
                }
            }
            finally
            {
                _inTick = false;
            }
        }


        /// <summary>
        /// Clears the permission UI first. On iOS with Wi-Fi only, it skips the scan and opens
        /// manual setup after dropping any Bluetooth link; otherwise it switches to Scan and starts
        /// the scan command without awaiting it.
        /// </summary>
        private async Task beginScan()
        {
            GrantPermissionButtonEnabled = false;
            PermissionDescription = "";
            if (IsIosDevice && _useWifi && !_useBluetooth)
            {
                await DisconnectBlufi();
                await _navigation.PushAsync(new ManualConfigureWifiPage());
                return;
            }
            CurrentScreen = Screen.Scan;
            RequestWifiScanCommand.Execute();
        }

        /// <summary>
        /// Clears the service's current-device reference before awaiting the disconnect.
        /// </summary>
        public async Task DisconnectBlufi()
        {
            var device = _blufiService?.CurrentDevice;
            if (device != null)
            {
                _blufiService.CurrentDevice = null;
                await device.Disconnect();
            }
        }
        /// <summary>
        /// Picks Bluetooth only; from the device-type screen, next then runs the permission check.
        /// </summary>
        private void selectNewBluetoothDevice()
        {
            _useBluetooth = true;
            _useWifi = false;
            next();
        }

        /// <summary>
        /// Picks Wi-Fi only; on iOS, beginScan then routes this choice to manual configuration.
        /// </summary>
        private void selectLegacyWiFiDevice()
        {
            _useWifi = true;
            _useBluetooth = false;
            next();
        }

        /// <summary>
        /// Acts only when the last check found a missing permission. It always requests location,
        /// and requests Bluetooth permission when Bluetooth is in use, then rechecks so the screen
        /// updates or the scan starts. Cancellation and other errors are swallowed, leaving the
        /// screen as it was.
        /// </summary>
        private async void grantPermission()
        {
            if (_needToRequestWiFi || _needToRequestBluetooth)
            {
                try
                {
                    await PermissionsManager.CheckAndRequestPermission<Permissions.LocationWhenInUse>();
                    if (_useBluetooth && _blufiService != null)
                    {
                        await _blufiService.RequestPermission();
                    }

                    await checkPermissionsRequired();
                }
                catch (TaskCanceledException)
                {
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
