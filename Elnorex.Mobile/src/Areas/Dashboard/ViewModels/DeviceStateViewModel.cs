/*
 * Backs one device row on the dashboard: it holds the device's on/off, auto and throttle state,
 * picks the icons for each, and turns the Off, Auto, On and Throttle commands into a
 * "switchDevice" function call on the controller. Each command first calls
 * checkIfDeviceControlsLocked, which shows an alert and stops the command when the controller is
 * read-only or dashboard controls are locked. sendSwitchCommand raises IsSwitching for the
 * duration of the call, which holds back icon notifications until IsAuto and CurrentState are both
 * updated. When IsSwitching falls, the icons refresh once. On iOS, changes to ThrottleIsUpdating
 * also restore the scroll position of an optional ScrollView.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Resources;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    /// <summary>
    /// Device must be set before DisplayName or IconImageSource is read, because both dereference
    /// it.
    /// </summary>
    public class DeviceStateViewModel : BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        private readonly IControllerService _controllerService;
        private readonly IAlertHandler _alertHandler;
        private readonly ScrollView _scrollView;
        private string _moduleSerialNumber;
        private bool _currentState;
        private bool _isSwitching;
        private bool _isAuto;
        private byte _throttle;
        private bool _throttleIsVisible;
        private bool _throttleIsUpdating;
        private bool _deviceControlsAreLocked;
        private bool _hideManualControls;
        private string _value;
        /// <summary>
        /// Set when a switch command starts and again after the post succeeds. Only the failure
        /// paths in this class reset it to null, so IsBusy can stay true after IsSwitching clears.
        /// </summary>
        private DateTimeOffset? _startedUpdatingDeviceTime;
        public DateTimeOffset DateTime { get; set; }

        /// <summary>
        /// Defaults to the local time at construction.
        /// </summary>
        public DateTimeOffset ReceivedDateTime { get; set; } = DateTimeOffset.Now;

        public string ControllerDeviceId { get; set; }

        public DeviceResponse Device { get; set; }

        public string ModuleSerialNumber
        {
            get => _moduleSerialNumber;
            // HideManualControls is recomputed only here, and the check reads Device. Set Device
            // before ModuleSerialNumber, or the result falls back to the module product-type
            // lookup.
            set
            {
                _moduleSerialNumber = value;
                HideManualControls = getHideManualControls();
            }
        }

        public ImageSource IconImageSource => getIconImageSource();

        public string DisplayName => Device.Name;

        public bool CurrentState
        {
            get => _currentState;
            set
            {
                // While a switch is in flight, the three icon notifications are skipped here. The
                // IsSwitching setter raises them once the switch has finished.
                if (_currentState == value) return;
                _currentState = value;
                OnPropertyChanged(nameof(CurrentState));
                if (IsSwitching) return;
                OnPropertyChanged(nameof(OffIconImageSource));
                OnPropertyChanged(nameof(AutoIconImageSource));
                OnPropertyChanged(nameof(OnIconImageSource));
            }
        }

        public bool IsAuto
        {
            get => _isAuto;
            set
            {
                if (_isAuto == value) return;
                _isAuto = value;
                OnPropertyChanged(nameof(IsAuto));
                if (IsSwitching) return;
                OnPropertyChanged(nameof(OffIconImageSource));
                OnPropertyChanged(nameof(AutoIconImageSource));
                OnPropertyChanged(nameof(OnIconImageSource));
            }
        }

        public double Throttle
        {
            get => _throttle;
            set
            {
                // The cast truncates any fraction, so 42.7 is stored as 42. Unlike the other
                // setters, this one raises PropertyChanged even when the value is unchanged.
                _throttle = (byte)value;
                OnPropertyChanged(nameof(Throttle));
            }
        }

        public bool ThrottleIsVisible
        {
            get => _throttleIsVisible;
            set
            {
                if (value == _throttleIsVisible) return;
                _throttleIsVisible = value;
                OnPropertyChanged(nameof(ThrottleIsVisible));
            }
        }

        public bool ThrottleIsUpdating
        {
            get => _throttleIsUpdating;
            set
            {
                // The offset is read before any notification fires, so it reflects the position
                // before any layout change that listeners make.
                var currentScrollY = _scrollView?.ScrollY ?? 0;

                if (_throttleIsUpdating != value)
                {
                    _throttleIsUpdating = value;
                    OnPropertyChanged(nameof(ThrottleIsUpdating));
                    // The message is broadcast under the property's name with the new bool as its
                    // payload, so subscribers outside the binding also learn of the change.
                    MessagingCenter.Send(this, nameof(ThrottleIsUpdating), value);
                }

                // The restore runs on iOS even when the value did not change.
                if (_scrollView == null || Xamarin.Forms.Device.RuntimePlatform != Xamarin.Forms.Device.iOS) return;

                // The setter cannot await, so the restore is started and left to run on its own.
                ScrollToAsync(currentScrollY);
            }
        }

        private async void ScrollToAsync(double scrollY)
        {
            if (_scrollView != null)
            {
                // The 10 ms delay lets the pending change settle before the old offset is
                // reapplied.
                await Task.Delay(10);
                await _scrollView.ScrollToAsync(0, scrollY, false);
            }
        }

        public bool IsSwitching
        {
            get => _isSwitching;
            set
            {
                if (_isSwitching == value) return;
                _isSwitching = value;
                OnPropertyChanged(nameof(IsSwitching));
                OnPropertyChanged(nameof(IsBusy));
                // Turning on only raises IsSwitching and IsBusy. Turning off also refreshes the
                // icons whose notifications the CurrentState and IsAuto setters held back.
                if (_isSwitching) return;
                OnPropertyChanged(nameof(OffIconImageSource));
                OnPropertyChanged(nameof(AutoIconImageSource));
                OnPropertyChanged(nameof(OnIconImageSource));
            }
        }

        public DateTimeOffset? StartedUpdatingDeviceTime
        {
            get => _startedUpdatingDeviceTime;
            set
            {
                if (_startedUpdatingDeviceTime == value) return;
                _startedUpdatingDeviceTime = value;
                OnPropertyChanged(nameof(StartedUpdatingDeviceTime));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// The row counts as busy while a command is in flight, and also whenever
        /// StartedUpdatingDeviceTime still holds a value.
        /// </summary>
        public bool IsBusy => IsSwitching || StartedUpdatingDeviceTime != null;

        public bool IsReadOnly => _applicationService.SelectedControllerIsReadOnly;

        public bool HideManualControls
        {
            get => _hideManualControls;
            set
            {
                if (_hideManualControls == value) return;
                _hideManualControls = value;
                OnPropertyChanged(nameof(HideManualControls));
            }
        }

        public bool DeviceControlsAreLocked
        {
            get => _deviceControlsAreLocked;
            set
            {
                if (_deviceControlsAreLocked == value) return;
                _deviceControlsAreLocked = value;
                OnPropertyChanged(nameof(DeviceControlsAreLocked));
            }
        }

        public string Value
        {
            get => _value;
            set
            {
                if (_value == value) return;
                _value = value;
                OnPropertyChanged(nameof(Value));
            }
        }

        public FileImageSource OffIconImageSource => getOffIconImageSource();

        public FileImageSource AutoIconImageSource => getAutoIconImageSource();

        public FileImageSource OnIconImageSource => getOnIconImageSource();

        /// <summary>
        /// The row is twice the standard height when the throttle control is shown.
        /// </summary>
        public double Height => ThrottleIsVisible ? Styles.ListViewRowHeight * 2 : Styles.ListViewRowHeight;

        public AsyncCommand OffCommand { get; set; }

        public AsyncCommand AutoCommand { get; set; }

        public AsyncCommand OnCommand { get; set; }

        public AsyncCommand ThrottleCommand { get; set; }

        public DeviceStateViewModel(IApplicationService applicationService, IControllerService controllerService,
            IAlertHandler alertHandler, ScrollView scrollView = null)
        {
            _applicationService = applicationService;
            _controllerService = controllerService;
            _alertHandler = alertHandler;
            _scrollView = scrollView;
            // The lock state is written straight to the field, so no notification is raised. It is
            // computed from the same two flags that checkIfDeviceControlsLocked tests.
            if (applicationService != null)
            {
                _deviceControlsAreLocked =
                    _applicationService.SelectedControllerIsReadOnly || _applicationService.LockDashboardDeviceControls;
            }
            OffCommand = new AsyncCommand(off);
            AutoCommand = new AsyncCommand(auto);
            OnCommand = new AsyncCommand(on);
            ThrottleCommand = new AsyncCommand(updateThrottle);
        }

        private async Task auto()
        {
            if (await checkIfDeviceControlsLocked()) return;
            // Sending null makes sendSwitchCommand send "auto".
            if (IsAuto) return;
            await sendSwitchCommand(null);
        }

        private async Task<bool> checkIfDeviceControlsLocked()
        {
            // The read-only check comes first, so a read-only controller shows
            // OverrideDevicesDenied even when controls are also locked.
            if (_applicationService.SelectedControllerIsReadOnly)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.OverrideDevicesDenied);
                return true;
            }

            if (_applicationService.LockDashboardDeviceControls)
            {
                await _alertHandler.DisplayAlert(ErrorMessages.DeviceControlsLocked);
                return true;
            }

            return false;
        }

        private async Task off()
        {
            if (await checkIfDeviceControlsLocked()) return;
            // The command does nothing only when the device is already off in manual mode. Off
            // while in auto is still sent.
            if (!CurrentState && !IsAuto) return;
            // Throttle is zeroed first so that the state sent is "false" rather than a number.
            Throttle = 0;
            await sendSwitchCommand(false);
        }

        private async Task on()
        {
            if (await checkIfDeviceControlsLocked()) return;
            if (CurrentState && !IsAuto) return;
            // With the throttle at 100, the state sent is "100" rather than "true".
            Throttle = 100;
            await sendSwitchCommand(true);
        }

        private FileImageSource getAutoIconImageSource()
        {
            // When not in auto the neutral icon is shown; in auto the icon follows CurrentState.
            if (!IsAuto) return (FileImageSource)ImageSource.FromFile("neutralauto.png");
            return CurrentState ? (FileImageSource)ImageSource.FromFile("onauto.png") : (FileImageSource)ImageSource.FromFile("offauto.png");
        }

        private bool getHideManualControls()
        {
            // A null Device is treated the same as an Unknown interface type.
            var interfaceType = Device?.InterfaceType ?? InterfaceType.Unknown;

            if (interfaceType == InterfaceType.Unknown)
            {
                // This looks up the selected controller's module whose serial matches this row. If
                // there is no service, controller or matching module, the product type is null and
                // the controls are not hidden.
                var deviceProductType = _applicationService?.SelectedController?.Modules
                    .FirstOrDefault(m => m.SerialNumber == _moduleSerialNumber)?.ProductType;

                return deviceProductType == ProductType.Aeroponics1 ||
                       deviceProductType == ProductType.Aeroponics2;
            }

            return interfaceType == InterfaceType.IrrigationController ||
                   interfaceType == InterfaceType.Motor;
        }

        private ImageSource getIconImageSource()
        {
            // Any device type not listed falls through to the outlet icon.
            switch (Device.DeviceType)
            {
                case DeviceType.AirPump:
                    return ImageSource.FromFile("pump.png");
                case DeviceType.GrowLight:
                    return ImageSource.FromFile("sun.png");
                case DeviceType.GrowLight30W:
                case DeviceType.GrowLight40W:
                case DeviceType.GrowLight440W:
                case DeviceType.GrowLight480W:
                case DeviceType.GrowLight680W:
                case DeviceType.GrowLight780W:
                case DeviceType.GrowLight80W:
                case DeviceType.GrowLight120W:
                case DeviceType.GrowLight90W:
                case DeviceType.GrowLight110W:
                case DeviceType.GrowLight150W:
                case DeviceType.GrowLight160W:
                case DeviceType.BloomLight30W:
                case DeviceType.BloomLight80W:
                    return ImageSource.FromFile("sun.png");
                case DeviceType.Fan:
                    return ImageSource.FromFile("fan.png");
                case DeviceType.Heater:
                    return ImageSource.FromFile("heater.png");
                case DeviceType.Cooler:
                    return ImageSource.FromFile("ac.png");
                case DeviceType.Humidifier:
                case DeviceType.Dehumidifier:
                    return ImageSource.FromFile("humidifier.png");
                case DeviceType.Ethylene:
                    return ImageSource.FromFile("burner.png");
                case DeviceType.Co2Regulator:
                    return ImageSource.FromFile("regulator.png");
                case DeviceType.Chiller:
                    return ImageSource.FromFile("chiller.png");
                case DeviceType.Exhaust:
                    return ImageSource.FromFile("exhaust.png");
                case DeviceType.Irrigation:
                    return ImageSource.FromFile("irrigation.png");
                case DeviceType.AeroChem:
                case DeviceType.Doser:
                    return ImageSource.FromFile("doser.png");
                case DeviceType.Fill:
                    return ImageSource.FromFile("fill.png");
                case DeviceType.Drain:
                    return ImageSource.FromFile("drain.png");
                case DeviceType.Motor:
                    return ImageSource.FromFile("electricmotor.png");
                case DeviceType.Aeroponics1:
                case DeviceType.Aeroponics2:
                    return ImageSource.FromFile("dry.png");
                case DeviceType.DrainValve:
                case DeviceType.FillValve:
                case DeviceType.AutomaticDrainValve:
                case DeviceType.SmartValve:
                    return ImageSource.FromFile("valve.png");
                default:
                    return ImageSource.FromFile("outlet.png");
            }
        }

        private FileImageSource getOffIconImageSource()
        {
            // The off icon is active only in manual mode while the device is off.
            if (IsAuto || CurrentState) return (FileImageSource)ImageSource.FromFile("offinactive.png");

            return (FileImageSource)ImageSource.FromFile("offactive.png");
        }

        private FileImageSource getOnIconImageSource()
        {
            // The on icon is active only in manual mode while the device is on.
            if (IsAuto || !CurrentState) return (FileImageSource)ImageSource.FromFile("oninactive.png");

            return (FileImageSource)ImageSource.FromFile("onactive.png");
        }

        private async Task sendSwitchCommand(bool? currentState)
        {
            IsSwitching = true;
            StartedUpdatingDeviceTime = DateTimeOffset.UtcNow;

            try
            {
                // Traced: null gives "auto"; false gives "false"; true with _throttle 0 gives
                // "true" (bool.ToString then lowercased); true with _throttle 60 gives "60".
                var state = currentState != null && currentState.Value && _throttle > 0
                    ? _throttle.ToString()
                    : currentState?.ToString().ToLower() ?? @"auto";
                // For example, serial "A1", a ParticleDevice value of 3 and state "60" give
                // "A1,3,60".
                var functionParameter = $"{ModuleSerialNumber},{(int)Device.ParticleDevice},{state}";
                await _controllerService.PostFunctionCall(ControllerDeviceId, "switchDevice", functionParameter);
                StartedUpdatingDeviceTime = DateTimeOffset.UtcNow;

                // Local state changes only after the post returns without throwing. A manual
                // command always clears auto.
                IsAuto = currentState == null;

                if (currentState != null)
                    CurrentState = currentState.Value;
            }
            catch (HttpRequestException)
            {
                // Both failure paths clear the timestamp, so IsBusy can drop once IsSwitching
                // falls.
                StartedUpdatingDeviceTime = null;
                await _alertHandler.DisplayAlert(ErrorMessages.ControllerCouldNotBeReachedTemporary);
            }
            catch (Exception e)
            {
                StartedUpdatingDeviceTime = null;
                await _alertHandler.DisplayAlert(e);
            }

            // These run after success or a handled failure. They are skipped only if an alert call
            // itself throws. IsSwitching is cleared here, after IsAuto and CurrentState are set,
            // so the icons refresh once with the final state.
            IsSwitching = false;
            ThrottleIsUpdating = false;
        }

        private async Task updateThrottle()
        {
            if (await checkIfDeviceControlsLocked()) return;
            // The slider position picks manual on or off: 0 sends "false", and any positive value
            // sends that value as a number. On success the device also leaves auto.
            await sendSwitchCommand(_throttle > 0);
        }
    }
}
