/*
 * Backs the page that creates, edits or deletes a motor control, which names an open device and a
 * close device with a duration for each. The constructor captures the selected controller and the
 * module's existing motor control, builds the device and device-type pick lists, and prefills the
 * fields when a module is given. Saving validates the fields and builds a MotorControl request. It
 * then either creates the control or updates it and copies the new values onto the cached module.
 * Deleting asks for confirmation and removes the module from the controller's module list. Both
 * send "MotorControlsUpdated" and pop the page only on success.
 */
using Elnorex.Models.Operational;
using Elnorex.Mobile.Commands;
using Elnorex.Mobile.Services;
using Elnorex.Mobile.ViewModels;
using Elnorex.Services.CloudApi.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DialogPrompts = Elnorex.Mobile.Resources.DialogPrompts;
using Container = Elnorex.Services.CloudApi.Models.Container;

namespace Elnorex.Mobile.Areas.Settings.ViewModels
{
    internal class MotorControlDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared across instances and used only for the fallback list of device types.
        /// </summary>
        private readonly static Elnorex.Services.DeviceTypeService _deviceTypeService = new Elnorex.Services.DeviceTypeService();

        private readonly IApplicationService _applicationService;
        private readonly Services.IModulesService _moduleService;
        private readonly INavigation _navigation;
        private readonly IAlertHandler _alertHandler;
        /// <summary>
        /// Snapshot of the controller selected when the page was built; requests use its Guid and
        /// device id lookup.
        /// </summary>
        private readonly Container _controller;
        private readonly ModuleResponse _module;
        /// <summary>
        /// Null when there is no existing motor control, which makes save create instead of update.
        /// </summary>
        private readonly Elnorex.Models.Api.MotorControlResponse _motorControl;
        private string _name;
        private bool _isProcessing;
        private bool _isSaving;

        public string Name
        {
            get => _name;
            set
            {
                if (_name == value) return;

                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string DeviceType { get; set; }

        public DeviceResponse OpenDevice { get; set; }

        public TimeSpan? OpenDuration { get; set; }

        public DeviceResponse CloseDevice { get; set; }

        public TimeSpan? CloseDuration { get; set; }

        /// <summary>
        /// Built once in the constructor and not refreshed while the page is open.
        /// </summary>
        public IList<DeviceResponse> Devices { get; }

        public IList<string> DeviceTypes { get; }

        public AsyncCommand SaveCommand { get; }

        public AsyncCommand DeleteConfirmedCommand { get; }

        public bool IsProcessing
        {
            get => _isProcessing;
            private set
            {
                if (_isProcessing == value) return;

                _isProcessing = value;
                OnPropertyChanged(nameof(IsProcessing));
            }
        }

        public bool IsSaving
        {
            get => _isSaving;
            private set
            {
                if (_isSaving == value) return;

                _isSaving = value;
                OnPropertyChanged(nameof(IsSaving));
            }
        }

        public MotorControlDetailsViewModel(ModuleResponse module, IApplicationService applicationService, Services.IModulesService moduleService, INavigation navigation, IAlertHandler alertHandler)
        {
            _applicationService = applicationService;
            _moduleService = moduleService;
            _navigation = navigation;
            _alertHandler = alertHandler;
            _controller = applicationService?.SelectedController;
            _module = module;
            _motorControl = module?.MotorControl;

            // Must run after _controller and _motorControl are assigned, because isEligibleDevice
            // reads both.
            Devices = getMotorControlDevices();
            DeviceTypes = getMotorControlDeviceTypes(module);

            SaveCommand = new AsyncCommand(save);
            DeleteConfirmedCommand = new AsyncCommand(delete);

            // With no module, every field is left empty for a new entry.
            if (module == null) return;

            Name = module.Name;
            // With no devices, the enum's default value is used. The stored type is its
            // description text, which save converts back with GetFromDescription.
            DeviceType = (module.Devices?.FirstOrDefault()?.DeviceType).GetValueOrDefault().ToDescription();
            // Devices are matched by Guid within Devices. The current open and close devices are
            // always eligible, so they are found whenever their module is still present and is not
            // a peristaltic doser.
            OpenDevice = Devices.FirstOrDefault(d => d.Guid == _motorControl?.OpenDeviceId);
            OpenDuration = _motorControl?.OpenDuration;
            CloseDevice = Devices.FirstOrDefault(d => d.Guid == _motorControl?.CloseDeviceId);
            CloseDuration = _motorControl?.CloseDuration;
        }

        private async Task delete()
        {
            // Cancelling returns before any state changes.
            var confirmed = await _alertHandler.Confirm(DialogPrompts.ConfirmDelete);
            if (!confirmed) return;

            IsProcessing = true;

            try
            {
                // The controller's device id is looked up from the module's ContainerGuid.
                var controllerDeviceId = _controller.GetControllerDeviceId(_module.ContainerGuid);
                await _moduleService.DeleteMotorControl(controllerDeviceId, _module.Guid);
                var modules = _applicationService.SelectedController.Modules;
                // Removes the cached module locally, so views reading SelectedController.Modules
                // no longer see it.
                modules.Remove(modules.FirstOrDefault(m => m.Guid == _module.Guid));
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
                // IsProcessing is reset only on failure; on success the page is popped while still
                // processing.
                IsProcessing = false;
                return;
            }

            _applicationService.SendMessage(this, "MotorControlsUpdated");
            await _navigation.PopAsync();
        }

        /// <summary>
        /// Collects devices from every module except peristaltic dosers and keeps the eligible
        /// ones. A controller with no module list yields an empty array.
        /// </summary>
        private DeviceResponse[] getMotorControlDevices()
            => _applicationService.SelectedController
                .Modules?.Where(m => m.ProductType != ProductType.PeristalticDoser)
                .SelectMany(m => m.Devices)
                .Where(isEligibleDevice)
                .ToArray() ?? new DeviceResponse[0];

        private static List<string> getMotorControlDeviceTypes(ModuleResponse module)
        {
            // Falls back to the peristaltic doser types when the module is null or reports no
            // available types.
            var availableDeviceTypes = module?.GetAvailableDeviceTypes();

            if (availableDeviceTypes == null || !availableDeviceTypes.Any())
                availableDeviceTypes = _deviceTypeService.GetTypesForDevice(ProductType.PeristalticDoser).ToArray();

            return availableDeviceTypes.Select(t => t.ToDescription()).ToList();
        }

        private bool isEligibleDevice(DeviceResponse device)
        {
            // The control's own open and close devices stay selectable when editing, even if their
            // type is not a motor.
            if (device.Guid == _motorControl?.OpenDeviceId || device.Guid == _motorControl?.CloseDeviceId)
                return true;

            // A device used by any other motor control is excluded. For example, device D used as
            // another control's close device cannot be picked here.
            if ((_controller?.MotorControls ?? new Elnorex.Models.Api.MotorControlResponse[0]).Any(c => c.OpenDeviceId == device.Guid || c.CloseDeviceId == device.Guid))
                return false;

            // Otherwise, only motor device types are offered.
            return device.DeviceType.IsMotor();
        }

        private async Task save()
        {
            var validationFailed = await validateFields();
            // validateFields returns true when a check failed, and it has already shown the
            // reason.
            if (validationFailed) return;

            IsSaving = true;

            try
            {
                // Validation has rejected null devices and durations, so .Guid and .Value are read
                // directly here.
                var motorControl = new Elnorex.Models.Api.MotorControl
                {
                    ControllerId = _controller.Guid,
                    Name = _name,
                    DeviceType = DeviceType.GetFromDescription(),
                    OpenDeviceId = OpenDevice.Guid,
                    OpenDuration = OpenDuration.Value,
                    CloseDeviceId = CloseDevice.Guid,
                    CloseDuration = CloseDuration.Value
                };

                // Creating needs only the controller device id; updating also needs the module's
                // Guid.
                if (_motorControl == null)
                {
                    var controllerDeviceId = _controller.GetControllerDeviceId(_module?.ContainerGuid);
                    await _moduleService.CreateMotorControl(controllerDeviceId, motorControl);
                }
                else await updateMotorControl(motorControl);

                _applicationService.SendMessage(this, "MotorControlsUpdated");

                await _navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await _alertHandler.DisplayAlert(ex);
            }

            // IsSaving is cleared after both success and a caught failure.
            IsSaving = false;
        }

        private async Task updateMotorControl(Elnorex.Models.Api.MotorControl motorControl)
        {
            var controllerDeviceId = _controller.GetControllerDeviceId(_module.ContainerGuid);
            await _moduleService.UpdateMotorControl(controllerDeviceId, _module.Guid, motorControl);

            // The server update is awaited first, so the cached module and motor control change
            // only when it succeeded. Other views then see the new values without reloading.
            _module.Name = _name;
            _motorControl.OpenDeviceId = OpenDevice.Guid;
            _motorControl.OpenDuration = OpenDuration.Value;
            _motorControl.CloseDeviceId = CloseDevice.Guid;
            _motorControl.CloseDuration = CloseDuration.Value;

            // Only the first device is renamed and retyped; a module without devices gets just the
            // name change.
            var device = _module.Devices.FirstOrDefault();

            if (device == null) return;

            device.Name = _name;
            device.DeviceType = DeviceType.GetFromDescription();
        }

        /// <summary>
        /// Checks run in order and stop at the first failure, showing one alert at a time.
        /// </summary>
        private async Task<bool> validateFields()
        {
            if (string.IsNullOrWhiteSpace(_name))
            {
                await _alertHandler.DisplayAlert("Please enter a motor control name to continue.");
                return true;
            }

            if (OpenDevice == null)
            {
                await _alertHandler.DisplayAlert("Please select an open device to continue.");
                return true;
            }

            if (!OpenDuration.HasValue)
            {
                await _alertHandler.DisplayAlert("Please enter an open duration to continue.");
                return true;
            }

            if (CloseDevice == null)
            {
                await _alertHandler.DisplayAlert("Please select a close device to continue.");
                return true;
            }

            if (!CloseDuration.HasValue)
            {
                await _alertHandler.DisplayAlert("Please enter a close duration to continue.");
                return true;
            }

            // A save already in progress counts as a failure without an alert, so a second tap
            // does nothing.
            if (IsSaving) return true;

            return false;
        }
    }
}
