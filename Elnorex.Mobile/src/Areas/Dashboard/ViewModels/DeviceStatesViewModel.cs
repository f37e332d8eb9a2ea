/*
 * Holds the device rows shown for one module and fills them from the updater's DeviceStatesUpdated
 * event while monitoring is on. The list is taken only while it is null or empty. Rows are kept
 * only if they belong to this module, are not batteries, and are not used as the open or close
 * device of any supplied motor control. StartMonitoring and StopMonitoring should be paired, since
 * each Start adds another subscription.
 */
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Mobile.Areas.Dashboard.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi.Models;

namespace Elnorex.Mobile.Areas.Dashboard.ViewModels
{
    public class DeviceStatesViewModel : BaseViewModel
    {
        private readonly IDeviceStatesUpdater _deviceStatesUpdater;
        private readonly IEnumerable<MotorControlResponse> _motorControls;
        private IEnumerable<DeviceStateViewModel> _deviceStates;

        protected string ModuleSerialNumber { get; }

        public IEnumerable<DeviceStateViewModel> DeviceStates
        {
            get => _deviceStates;
            set
            {
                _deviceStates = value;
                OnPropertyChanged(nameof(DeviceStates));
            }
        }

        public DeviceStatesViewModel(string moduleSerialNumber, IEnumerable<DeviceStateViewModel> deviceStates,
            IDeviceStatesUpdater deviceStatesUpdater, IEnumerable<MotorControlResponse> motorControls = null)
        {
            ModuleSerialNumber = moduleSerialNumber;
            _deviceStates = deviceStates;
            _deviceStatesUpdater = deviceStatesUpdater;
            _motorControls = motorControls;
        }

        public void StartMonitoring()
        {
            _deviceStatesUpdater.DeviceStatesUpdated += deviceStatesUpdater_OnSensorReadingsUpdated;
        }

        public void StopMonitoring()
        {
            _deviceStatesUpdater.DeviceStatesUpdated -= deviceStatesUpdater_OnSensorReadingsUpdated;
        }

        private void deviceStatesUpdater_OnSensorReadingsUpdated(object sender,
            DeviceStatesUpdatedEventArgs eventArgs)
        {
            // Once the list holds any row, later events are ignored. If filtering leaves nothing,
            // the next event tries again.
            if (DeviceStates != null && DeviceStates.Any()) return;

            // ToList materializes the filtered rows, so the eligibility check is not re-run each
            // time DeviceStates is enumerated.
            DeviceStates = eventArgs.DeviceStates.Where(deviceStateIsEligible).ToList();
        }

        private bool deviceStateIsEligible(DeviceStateViewModel deviceState)
        {
            var deviceModuleSerialNumber = deviceState.ModuleSerialNumber;
            var device = deviceState.Device;

            // Each row's Device must be non-null here. When no motor controls were given, no
            // device is excluded on their account.
            return deviceModuleSerialNumber == ModuleSerialNumber &&
                   device.DeviceType != DeviceType.Battery &&
                   (_motorControls == null || _motorControls.All(c => c.OpenDeviceId != device.Guid &&
                                                                      c.CloseDeviceId != device.Guid));
        }
    }
}
