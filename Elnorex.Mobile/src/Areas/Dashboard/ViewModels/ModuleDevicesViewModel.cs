/*
 * Groups the device-state view models for one module, one per serial number, and exposes their
 * device states as a single flattened list that is announced again whenever any child's
 * DeviceStates changes. A timer checks every five seconds whether the selected controller is
 * connected over TCP. StartMonitoring and StopMonitoring resume and pause that timer together with
 * each child. Locking or unlocking writes the app-wide dashboard lock and pushes the result to
 * every device state.
 */
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using Xamarin.Forms;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    public class ModuleDevicesViewModel : Mobile.ViewModels.BaseViewModel
    {
        private readonly IApplicationService _applicationService;
        /// <summary>
        /// Null when no controller service was given, which is why the monitoring methods use
        /// null-conditional calls.
        /// </summary>
        private readonly Timer _isConnectedWithTcpTimer;
        private bool _isConnectedWithTcp;

        public IEnumerable<DeviceStatesViewModel> DeviceStatesViewModels { get; }

        /// <summary>
        /// Rebuilt on every read, skipping children whose DeviceStates is null.
        /// </summary>
        public IEnumerable<DeviceStateViewModel> DeviceStateViewModels
        {
            get
            {
                return DeviceStatesViewModels
                    .Where(m => m.DeviceStates != null)
                    .SelectMany(m => m.DeviceStates);
            }
        }

        public string ModuleName { get; }
        public bool IsFirstModule { get; }
        public IEnumerable<string> SerialNumbers { get; }
        public bool IsConnectedWithTcp
        {
            get { return _isConnectedWithTcp; }
            set
            {
                if (_isConnectedWithTcp == value)
                {
                    return;
                }

                _isConnectedWithTcp = value;

                OnPropertyChanged(nameof(IsConnectedWithTcp));
            }
        }
        public bool DeviceControlsAreLocked
        {
            // A read-only controller always reads as locked, whatever the dashboard lock holds.
            get { return _applicationService.LockDashboardDeviceControls || _applicationService.SelectedControllerIsReadOnly; }
            set
            {
                // Both locking and unlocking are ignored for a read-only controller.
                if (_applicationService.SelectedControllerIsReadOnly)
                {
                    return;
                }

                _applicationService.LockDashboardDeviceControls = value;

                // update all of the children at the same time to prevent a bunch of value changes/prevents
                // alert dialogs arriving in weird order due to awaiting setting a device state
                foreach (var deviceStateViewModel in DeviceStateViewModels)
                {
                    // The read-only case has already returned, so this equals the new lock value.
                    deviceStateViewModel.DeviceControlsAreLocked =
                        _applicationService.SelectedControllerIsReadOnly ||
                        _applicationService.LockDashboardDeviceControls;
                }

                OnPropertyChanged(nameof(DeviceControlsAreLocked));
            }
        }

        public bool IsVisible { get; }
        public ICommand ConnectedWithTcpCommand { get; }
        public ICommand LockDeviceControlsCommand { get; }
        public ICommand UnlockDeviceControlsCommand { get; }

        public ModuleDevicesViewModel(string moduleName,
            bool isFirstModule,
            IEnumerable<string> serialNumbers,
            bool isVisible,
            IDeviceStatesUpdater deviceStatesUpdater,
            IApplicationService applicationService,
            IControllerService controllerService,
            IAlertHandler alertHandler)
        {
            _applicationService = applicationService;

            ModuleName = moduleName;
            IsFirstModule = isFirstModule;
            SerialNumbers = serialNumbers;
            IsVisible = isVisible;
            // Materialized once so that every enumeration yields the same children; a lazy Select
            // would build new view models and handlers on each pass.
            DeviceStatesViewModels = SerialNumbers.Select(s => getDeviceStatesViewModel(deviceStatesUpdater, s)).ToArray();
            ConnectedWithTcpCommand = new AsyncCommand(async () =>
            {
                await alertHandler.DisplayAlert("You are currently connected to your controller locally.");
            });
            LockDeviceControlsCommand = new Command(lockDeviceControls);
            UnlockDeviceControlsCommand = new Command(unlockDeviceControls);

            if (controllerService == null)
            {
                return;
            }

            // The device id is read once here, and the timer keeps polling that id.
            var selectedControllerDeviceId = _applicationService.SelectedController?.DeviceId;
            // A due time of 0 starts polling at once, before StartMonitoring is called.
            // System.Threading.Timer runs the callback on a thread-pool thread, so
            // IsConnectedWithTcp changes are raised from there.
            _isConnectedWithTcpTimer = new Timer((s) =>
            {
                IsConnectedWithTcp = controllerService.GetIsConnectedWithTcp(selectedControllerDeviceId);
            }, null, 0, 5000);
        }

        public void StartMonitoring()
        {
            // Resumes polling immediately with the same five-second period.
            _isConnectedWithTcpTimer?.Change(0, 5000);

            foreach (var deviceStatesViewModel in DeviceStatesViewModels)
            {
                deviceStatesViewModel.StartMonitoring();
            }
        }

        public void StopMonitoring()
        {
            // An infinite due time and period pause the timer without disposing it, so
            // StartMonitoring can resume it.
            _isConnectedWithTcpTimer?.Change(Timeout.Infinite, Timeout.Infinite);

            foreach (var deviceStatesViewModel in DeviceStatesViewModels)
            {
                deviceStatesViewModel.StopMonitoring();
            }
        }
        
        /// <summary>
        /// Builds the child for one serial number and passes its DeviceStates changes on as a
        /// change of the flattened DeviceStateViewModels list.
        /// </summary>
        private DeviceStatesViewModel getDeviceStatesViewModel(IDeviceStatesUpdater deviceStatesUpdater, string moduleSerialNumber)
        {
            var deviceStatesViewModel = new DeviceStatesViewModel(moduleSerialNumber, null, deviceStatesUpdater, _applicationService.SelectedController?.MotorControls);

            deviceStatesViewModel.PropertyChanged += (s, args) =>
            {
                if (args.PropertyName == nameof(DeviceStatesViewModel.DeviceStates))
                {
                    OnPropertyChanged(nameof(DeviceStateViewModels));
                }
            };

            return deviceStatesViewModel;
        }
        
        /// <summary>
        /// Targets of the lock and unlock commands; both go through the DeviceControlsAreLocked
        /// setter and its read-only guard.
        /// </summary>
        private void lockDeviceControls()
        {
            DeviceControlsAreLocked = true;
        }

        private void unlockDeviceControls()
        {
            DeviceControlsAreLocked = false;
        }
    }
}
