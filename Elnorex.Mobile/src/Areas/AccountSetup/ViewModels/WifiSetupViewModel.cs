/*
 * Runs a Bluetooth setup flow across three panels (pick device, configure, pick SSID), with
 * ShowPickDevice, ShowConfigureDevice and ShowPickSSID choosing which panel is visible. Load
 * checks Bluetooth, runs the device scan and stores the results in Devices. Tick is meant to be
 * called repeatedly: it connects to each scanned device in turn, reads its serial number and adds
 * a DeviceWrapper to DevicesConfirmed. Picking a confirmed device reads its current WiFi settings
 * into SSID and Password. ScanWiFi can fill AllSSIDs for the user to pick from, and Save writes
 * the settings back and navigates away. IsBusy is the shared guard: SelectTheDevice, Save and
 * ScanWiFi return early while it is set, and each clears it in a finally block.
 */
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using Elnorex.Mobile.Commands;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Elnorex.Mobile.Helpers;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    public class WifiSetupViewModel : BaseViewModel
    {
        private IBlufiService _blufiService;
        private ObservableCollection<IBlufiDevice> _devices;
        private ObservableCollection<DeviceWrapper> _devicesConfirmed;

        /// <summary>
        /// Keeps one wrapper per scanned device, so each device's serial number and last query time
        /// survive between Tick calls. Assigning a new Devices collection clears it.
        /// </summary>
        private Dictionary<IBlufiDevice, DeviceWrapper> _deviceSNLookup = new Dictionary<IBlufiDevice, DeviceWrapper>();

        private IAlertHandler _alertHandler;
        /// <summary>
        /// Starts true so the device list counts as loading until Load finishes or the first device
        /// is confirmed.
        /// </summary>
        private bool _isBusy = true;
        private string _errorMessage;
        private DeviceWrapper _selectedDevice;
        private bool _showPickDevice = true;
        private bool _showConfigureDevice = false;
        private bool _showPickSSID = false;

        /// <summary>
        /// Set only after SelectTheDevice has read the device's status; Save does nothing while it
        /// is null.
        /// </summary>
        private IBlufiDevice _deviceToConfigure;

        public bool ShowPickDevice
        {
            get => _showPickDevice;
            set
            {
                if (_showPickDevice != value)
                {
                    _showPickDevice = value;
                    OnPropertyChanged(nameof(ShowPickDevice));
                }
            }
        }

        private INavigation _navigation;
        private string[] _allSSIDs;
        private string _ssid = "";
        private string _password = "";
        private bool _canScanSSIDs = false;

        public WifiSetupViewModel(IBlufiService blufiService, IAlertHandler alertHandler, INavigation navigation)
        {
            _blufiService = blufiService;
            _alertHandler = alertHandler;
            _navigation = navigation;
            SaveCommand = new AsyncCommand(Save);
            WiFiCommand = new AsyncCommand(ScanWiFi);
        }

        public bool CanScanSSIDs
        {
            get => _canScanSSIDs;
            set
            {
                if (_canScanSSIDs != value)
                {
                    _canScanSSIDs = value;
                    OnPropertyChanged(nameof(CanScanSSIDs));
                }
            }
        }
        public bool ShowConfigureDevice
        {
            get => _showConfigureDevice;
            set
            {
                if (_showConfigureDevice != value)
                {
                    _showConfigureDevice = value;
                    OnPropertyChanged(nameof(ShowConfigureDevice));
                }
            }
        }
        public bool ShowPickSSID
        {
            get => _showPickSSID;
            set
            {
                if (_showPickSSID != value)
                {
                    _showPickSSID = value;
                    OnPropertyChanged(nameof(ShowPickSSID));
                }
            }
        }

        public string SSID
        {
            get => _ssid;
            set
            {
                if (_ssid != value)
                {
                    _ssid = value;
                    OnPropertyChanged(nameof(SSID));
                }
            }
        }
        public string SelectedPickSSID
        {
            get => _selectedPickSSID;
            set
            {
                if (_selectedPickSSID != value)
                {
                    _selectedPickSSID = value;
                    OnPropertyChanged(nameof(SelectedPickSSID));
                    // Reacts only while the SSID panel is showing and the pick is not blank. It
                    // copies the name into SSID and returns to the configure panel.
                    if (this.ShowPickSSID && !string.IsNullOrWhiteSpace(_selectedPickSSID))
                    {
                        this.SSID = this.SelectedPickSSID;
                        this.ShowPickSSID = false;
                        this.ShowConfigureDevice = true;
                    }
                }
            }
        }
        public string Password
        {
            get => _password;
            set
            {
                if (_password != value)
                {
                    _password = value;
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    OnPropertyChanged(nameof(IsBusy));
                    // IsNotBusy is derived from IsBusy, so it is raised here as well.
                    OnPropertyChanged(nameof(IsNotBusy));
                }
            }
        }

        public DeviceWrapper SelectedDevice
        {
            get => _selectedDevice;
            set
            {
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    OnPropertyChanged(nameof(SelectedDevice));
                    // Every change starts a connection attempt. SelectTheDevice sets this property
                    // back to null, which calls it again; that call returns early because there is
                    // no device.
                    SelectTheDevice();
                }
            }
        }

        public bool IsNotBusy => !IsBusy;

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    OnPropertyChanged(nameof(ErrorMessage));
                    OnPropertyChanged(nameof(HasError));
                    OnPropertyChanged(nameof(NoError));
                }
            }
        }

        public bool HasError => !string.IsNullOrWhiteSpace(ErrorMessage);
        public bool NoError => !HasError;

        public ObservableCollection<IBlufiDevice> Devices
        {
            get => _devices;
            set
            {
                if (_devices != value)
                {
                    _devices = value;
                    OnPropertyChanged(nameof(Devices));
                    // Confirmed wrappers belong to the old scan, so the confirmed list and the
                    // lookup are reset together.
                    DevicesConfirmed = null;
                    _deviceSNLookup.Clear();
                }
            }
        }

        public ObservableCollection<DeviceWrapper> DevicesConfirmed
        {
            get => _devicesConfirmed;
            set
            {
                if (_devicesConfirmed != value)
                {
                    // Moves the CollectionChanged handler from the old collection to the new one,
                    // so additions to a replaced collection no longer update this view model.
                    if (_devicesConfirmed != null)
                    {
                        _devicesConfirmed.CollectionChanged -= Devices_CollectionChanged;
                    }
                    _devicesConfirmed = value;

                    if (_devicesConfirmed != null)
                    {
                        _devicesConfirmed.CollectionChanged += Devices_CollectionChanged;
                    }
                    OnPropertyChanged(nameof(DevicesConfirmed));
                }
            }
        }


        public string[] AllSSIDs
        {
            get => _allSSIDs;
            set
            {
                if (_allSSIDs != value)
                {
                    _allSSIDs = value;
                    OnPropertyChanged(nameof(AllSSIDs));
                }
            }
        }
        public AsyncCommand SaveCommand { get; }
        public AsyncCommand WiFiCommand { get; }



        public async Task Load()
        {
            try
            {
                // Puts the screen back on the device panel with empty settings before any
                // Bluetooth call.
                IsBusy = true;
                SSID = "";
                Password = "";
                ShowConfigureDevice = false;
                ShowPickSSID = false;
                ShowPickDevice = true;
                this.SelectedDevice = null;
                this.ErrorMessage = null;
                Devices = null;
                if (_blufiService == null)
                {
                    ErrorMessage = "Bluetooth service not initialised";
                    return;
                }
                var available = await _blufiService.IsBluetoothAvailable();
                var enabled = await _blufiService.IsBluetoothEnabled();
                var hasPermission = await _blufiService.HasPermission();
                // Availability is checked before enabled state, so a missing adapter reports "not
                // available" and not "needs to be enabled".
                if (!available)
                {
                    ErrorMessage = "Bluetooth not available";
                    return;
                }

                if (!enabled)
                {
                    ErrorMessage = "Bluetooth needs to be enabled to proceed";
                    return;
                }
                this.CanScanSSIDs = await _blufiService.CanScanSsids();

                var results = await _blufiService.ScanDevices();



                // The Devices setter has just set DevicesConfirmed to null, so the UpdateIfBusy
                // call below leaves IsBusy unchanged. The finally block decides it instead.
                Devices = results;
                UpdateIfBusy();
            }
            catch (Exception ex)
            {
                ErrorMessage = "Failed to initialise";
            }
            finally
            {
                // Stays busy only while the scan returned an empty collection, so the screen keeps
                // waiting for devices. Example: an early return when Bluetooth is disabled leaves
                // Devices null, so IsBusy becomes false; three scanned devices also give false.
                IsBusy = Devices != null && Devices.Count == 0;
            }
        }

        /// <summary>
        /// Stops the device scan, then disconnects every scanned device that is still connected.
        /// Busy is cleared whether or not this succeeds.
        /// </summary>
        public async Task Stop()
        {
            if (_blufiService == null)
            {
                return;
            }
            try
            {
                await _blufiService.StopScanDevices();
                var devices = this.Devices;
                if (devices != null)
                {
                    foreach (var device in devices)
                    {
                        if (device.IsConnected)
                        {
                            await device.Disconnect();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = "Failed to stop";
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Raised when a confirmed device is added. The first addition ends the busy state through
        /// UpdateIfBusy.
        /// </summary>
        private void Devices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateIfBusy();
            OnPropertyChanged(nameof(Devices));
            OnPropertyChanged(nameof(DevicesConfirmed));
        }


        /// <summary>
        /// Clears the busy flag only when it is set and at least one device has been confirmed. It
        /// never sets the flag.
        /// </summary>
        private void UpdateIfBusy()
        {
            if (IsBusy)
            {
                if (DevicesConfirmed != null)
                {
                    if (DevicesConfirmed.Count > 0)
                    {
                        IsBusy = false;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a scanned device with the serial number read from it and the time of the last read
        /// attempt.
        /// </summary>
        public class DeviceWrapper : BaseViewModel
        {
            public IBlufiDevice Device { get; private set; }
            public DateTimeOffset? LastQueriesSerialNumber { get; set; }

            private string _serialNumber;
            public string SerialNumber
            {
                get => _serialNumber;
                set
                {
                    if (_serialNumber != value)
                    {
                        _serialNumber = value;
                        OnPropertyChanged(nameof(SerialNumber));
                        // DisplayName is built from the serial number, so it changes with it.
                        OnPropertyChanged(nameof(DisplayName));
                    }
                }
            }
            public string DisplayName => BlufiHelper.GetDisplayName(SerialNumber);

            public DeviceWrapper(IBlufiDevice device)
            {
                Device = device;
            }

            /// <summary>
            /// Returns false once a serial number is known and true if the device has never been
            /// queried. Otherwise it allows a new query after more than 3 seconds. Example: last
            /// tried 2 s ago gives false; 4 s ago gives true. Math.Abs also lets a query through if
            /// the clock has moved back by more than 3 s.
            /// </summary>
            public bool CanQuerySerialNumber()
            {
                if (!string.IsNullOrWhiteSpace(SerialNumber))
                {
                    return false;
                }
                if (!LastQueriesSerialNumber.HasValue)
                {
                    return true;
                }
                TimeSpan timespan = (DateTimeOffset.UtcNow - LastQueriesSerialNumber.Value);
                return Math.Abs(timespan.TotalSeconds) > 3;
            }
        }

        private async void SelectTheDevice()
        {
            var device = this.SelectedDevice?.Device;
            if (device == null)
            {
                return;
            }

            // Ignores picks while a scan or another operation holds the busy flag.
            if (this.IsBusy)
            {
                return;
            }

            string error = null;
            try
            {
                IsBusy = true;
                SSID = "";
                Password = "";
                // Clears the selection straight away so the same device can be picked again later.
                // The reentrant setter call returns early because the device is null.
                this.SelectedDevice = null;
                _deviceToConfigure = null;

                var success = await device.Connect();

                if (success)
                {

                    var info = await device.GetStatus();
                    if (info == null)
                    {
                        error = $"Failed to connect to device '{device.Name}'";
                    }
                    else
                    {
                        // Remembered only after a status read succeeds, so Save always targets a
                        // device whose settings were loaded.
                        this._deviceToConfigure = device;
                        SSID = info.SSID;
                        // A null password becomes empty so the bound field and the change check
                        // compare strings.
                        Password = info.Password ?? "";
                        this.ShowPickDevice = false;
                        this.ShowConfigureDevice = true;
                    }
                }
                else
                {
                    error = $"Failed to connect to device '{device.Name}'";
                }
            }
            catch (Exception ex)
            {
                error = "Failed to select the device";
            }
            finally
            {
                // Runs on every path, so the device is never left connected after a pick. Save
                // reconnects on its own.
                await device.Disconnect();
                SelectedDevice = null;
                IsBusy = false;
            }

            if (!string.IsNullOrWhiteSpace(error))
            {
                // The alert is posted to the main thread because this async void method can resume
                // off it.
                Device.BeginInvokeOnMainThread(async () => await _alertHandler.DisplayAlert(error));
            }
        }

        private async Task Save()
        {

            var device = this._deviceToConfigure;
            if (device == null)
            {
                return;
            }

            if (this.IsBusy)
            {
                return;
            }
            var success = false;
            string msg = null;
            try
            {
                IsBusy = true;
                // Opens a fresh connection, since SelectTheDevice disconnected after reading the
                // status.
                success = await device.Connect();

                if (success)
                {
                    success = await device.ConfigureWifi(SSID, Password);
                    if (!success)
                    {
                        msg = "Failed to configure the device";
                    }
                    else
                    {
                        msg = "Successfully saved";
                    }
                }
                else
                {
                    msg = "Failed to connect to device";
                }
            }
            catch (Exception ex)
            {
                success = false;
                msg = "Failed to select the device";
            }
            finally
            {
                await device.Disconnect();
                IsBusy = false;
            }

            
            if (!string.IsNullOrWhiteSpace(msg))
            {
                await _alertHandler.DisplayAlert(msg);
            }

            // Leaves the page only after a confirmed write, and only after the user has dismissed
            // the message.
            if (success)
            {
                await _navigation.PopAsync();
            }
        }

        private async Task ScanWiFi()
        {

            if (this.IsBusy)
            {
                return; 
            }
            try
            {
                IsBusy = true;
                // Shows the SSID panel before the scan starts, so the user sees the list panel
                // while it loads.
                this.ShowConfigureDevice = false;
                this.ShowPickDevice = false;
                this.ShowPickSSID = true;
                // Resetting the pick means that choosing the same network name as last time still
                // counts as a change in SelectedPickSSID.
                this.SelectedPickSSID = null;

                var results = await _blufiService.ScanForSSIDs();
                if (results == null)
                {
                    // With no result, the screen goes back to the configure panel and AllSSIDs is
                    // left unchanged.
                    this.ShowConfigureDevice = true;
                    this.ShowPickSSID = false;
                    return;
                }
                 
                // Removes repeated names, since the same network can appear more than once.
                // Example: ["A", "B", "A"] gives ["A", "B"].
                var items = results.Distinct().ToArray();
                this.AllSSIDs = items;
                if (!items.Any())
                {
                    await _alertHandler.DisplayAlert("No WiFi networks found");
                    this.ShowConfigureDevice = true;
                    this.ShowPickSSID = false; 
                }
            }
            catch (Exception ex)
            {
                this.ShowConfigureDevice = true;
                this.ShowPickSSID = false;
                await _alertHandler.DisplayAlert("Failed to scan for WiFi networks");
            }
            finally
            {
                IsBusy = false;
            }
        }

        private string _selectedPickSSID;

        public async Task Tick()
        {
            try
            {
                if (DevicesConfirmed == null)
                {
                    // Created on the first tick after Load or a device reset, which also attaches
                    // the change handler.
                    DevicesConfirmed = new ObservableCollection<DeviceWrapper>();
                }
                var devices = Devices;
                var confirmed = DevicesConfirmed;

                if (devices == null || confirmed == null)
                {
                    return;
                }


                foreach (var device in devices)
                {
                    // Newly scanned devices get a wrapper; known devices keep theirs, along with
                    // any serial number already read.
                    if (!_deviceSNLookup.ContainsKey(device))
                    {
                        _deviceSNLookup[device] = new DeviceWrapper(device);
                    }
                }
                // Sorts never-queried devices first, then queried devices from the oldest attempt,
                // so each device gets its turn. Example: A never queried, B tried 10 s ago, C
                // tried 5 s ago gives A, B, C. ToArray takes a snapshot, so clearing the lookup
                // during an await does not break the loop.
                var order = _deviceSNLookup.OrderBy(x => x.Value.LastQueriesSerialNumber != null ? 1 : 0)
                    .ThenBy(x => x.Value.LastQueriesSerialNumber)
                    .ToArray();
                foreach (var pair in order)
                {
                    var wrapper = pair.Value;
                    if (wrapper.CanQuerySerialNumber())
                    {
                        // Stamped before connecting, so a failed attempt also waits out the
                        // 3-second gap before the next try.
                        wrapper.LastQueriesSerialNumber = DateTimeOffset.UtcNow;

                        try
                        {
                            var device = pair.Key;
                            try
                            {
                                var succeeded = await device.Connect();


                                if (succeeded)
                                {
                                    var serialNumber = await device.GetDortadexSerialNumber();
                                    // If Devices was replaced during the awaits, this is null and
                                    // the serial number from the old scan is dropped.
                                    confirmed = DevicesConfirmed; // try getting it again - may have been reset by device option change
                                    if (confirmed != null && !string.IsNullOrWhiteSpace(serialNumber))
                                    {
                                        wrapper.SerialNumber = serialNumber;
                                        // Prevents duplicate entries if the same wrapper is read
                                        // again after its collection was replaced.
                                        if (!confirmed.Contains(wrapper))
                                        {
                                            confirmed.Add(wrapper);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // Disconnects after every attempt, whether it succeeded or not,
                                // before moving to the next device.
                                await device.Disconnect();
                            }
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
