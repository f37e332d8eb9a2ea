/*
 * Waits for a controller to report a Wi-Fi connection, then chooses how the app talks to it and
 * exposes that choice and progress flags to a bound view. Start polls the wifi service up to five
 * times. On success, DetectServiceType picks Blufi, Http or Tcp from the service and the firmware
 * version of the matching known controller. If no type can be picked, Start sets Tcp and shows a
 * switch for UseLegacyComms, which is only a view over ControllerWifiServiceType.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;
using Elnorex.Mobile.Annotations;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.Areas.AccountSetup.Services;

using System.Linq;
using Elnorex.Models.Api;

namespace Elnorex.Mobile.Areas.AccountSetup.ViewModels
{
    internal class ControllerConnectedViewModel : INotifyPropertyChanged
    {
        private readonly IConfigureControllerWifiService _configureControllerWifiService;
        private readonly IApplicationService _applicationService;

        private bool _isConnecting;
        public bool IsConnecting
        {
            get => _isConnecting;
            set
            {
                _isConnecting = value;
                OnPropertyChanged();
            }
        }

        private bool _isConnected;
        public bool IsConnected
        {
            get => _isConnected;
            set
            {
                _isConnected = value;
                OnPropertyChanged();
            }
        }

        private bool _isError;
        public bool IsError
        {
            get => _isError;
            set
            {
                _isError = value;
                OnPropertyChanged();
            }
        }

        private bool _showLegacySwitch = false;
        public bool ShowLegacySwitch
        {
            get => _showLegacySwitch;
            set
            {
                _showLegacySwitch = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Has no field of its own: true means Http and false means Tcp, so a Blufi type reads as
        /// false, and setting false from Blufi switches to Tcp.
        /// </summary>
        public bool UseLegacyComms
        {
            get => ControllerWifiServiceType == ConfigureControllerWifiServiceType.Http;
            set
            {
                if (value)
                {
                    ControllerWifiServiceType = ConfigureControllerWifiServiceType.Http;
                }
                else
                {
                    ControllerWifiServiceType = ConfigureControllerWifiServiceType.Tcp;
                }
            }
        }

        private ConfigureControllerWifiServiceType _controllerWifiServiceType;
        public ConfigureControllerWifiServiceType ControllerWifiServiceType
        {
            get => _controllerWifiServiceType;
            set
            {
                _controllerWifiServiceType = value;
                OnPropertyChanged();
                // UseLegacyComms is raised here because it has no setter logic of its own that
                // notifies; without this line a bound switch would not follow type changes made by
                // Start.
                OnPropertyChanged(nameof(UseLegacyComms));
            }
        }

        public ControllerConnectedViewModel(IConfigureControllerWifiService configureControllerWifiService, IApplicationService applicationService)
        {
            _configureControllerWifiService = configureControllerWifiService;
            _applicationService = applicationService;
            // Sets the field directly, so no notification is raised during construction; Tcp is
            // also the fallback Start uses.
            _controllerWifiServiceType = ConfigureControllerWifiServiceType.Tcp;
        }

        public async Task Start()
        {
            // The flag is set before the first await, so a second call during a run returns at
            // once instead of starting a parallel polling loop.
            if (IsConnecting) return;

            IsConnecting = true;
            IsConnected = false;
            IsError = false;
            ShowLegacySwitch = false;

            // A Delay(2000) follows every failed check, including the fifth, so an error is
            // reported only after five checks and five delays.
            for (int i = 0; i < 5; i++)
            {
                if (await _configureControllerWifiService.IsConnected())
                {
                    var serviceType = await DetectServiceType();
                    if (serviceType != null)
                    {
                        ControllerWifiServiceType = serviceType.Value;
                        ShowLegacySwitch = false;
                    }
                    else
                    {
                        // Detection gave no answer, so Tcp is the default and the user may switch
                        // to legacy (Http) manually.
                        ControllerWifiServiceType = ConfigureControllerWifiServiceType.Tcp;
                        ShowLegacySwitch = true;
                    }

                    IsConnecting = false;
                    IsConnected = true;

                    return;
                }

                await _applicationService.Delay(2000);
            }

            IsConnecting = false;
            IsError = true;
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns null when there is no matching controller, when no firmware version is found on
        /// either the metadata or the controller, or when any step throws.
        /// </summary>
        private async Task<ConfigureControllerWifiServiceType?> DetectServiceType()
        {
            // The empty catch turns any failure, such as GetDeviceId throwing, into the null
            // result.
            try
            {
                // Blufi is chosen before any device lookup.
                if (_configureControllerWifiService.IsBlufi) return ConfigureControllerWifiServiceType.Blufi;

                var deviceId = await _configureControllerWifiService.GetDeviceId();
                var controller = _applicationService.Controllers.FirstOrDefault(c => c.HasDeviceId(deviceId));
                if (controller is not null)
                {
                    // A version from the metadata entry whose device id matches, ignoring case,
                    // takes priority over the controller-level version.
                    int? controllerFirmwareVersion = null;
                    if (controller.ControllerMetadata is not null)
                    {
                        foreach (var controllerMetadata in controller.ControllerMetadata)
                        {
                            if (string.Equals(controllerMetadata.ControllerDeviceId, deviceId, StringComparison.OrdinalIgnoreCase))
                            {
                                controllerFirmwareVersion = controllerMetadata.FirmwareVersion;
                                break;
                            }
                        }
                    }

                    // Example: no matching metadata entry and a controller FirmwareVersion of 150
                    // gives 150, which is below 200, so Http is returned; a matching metadata
                    // version of 210 gives Tcp whatever the controller-level value is.
                    if (controllerFirmwareVersion is null) controllerFirmwareVersion = controller.FirmwareVersion;
                    if (controllerFirmwareVersion is not null)
                    {
                        if (controllerFirmwareVersion < 200)
                        {
                            return ConfigureControllerWifiServiceType.Http;
                        }

                        return ConfigureControllerWifiServiceType.Tcp;
                    }
                }
            }
            catch { }

            return null;
        }
    }
}
