/*
 * Keeps a per-module cache of device state view models for the dashboard and keeps them in step
 * with state data read from the controllers. GetDeviceStateViewModels fetches the "devicesJson"
 * variable, builds new view models or refreshes cached ones, and returns the models for the
 * modules that answered. UpdateDeviceStateViewModel applies one module's pushed state only to
 * models already in the cache. Setting SelectedControllers empties the cache, and
 * SelectedControllers must be set before view models are created or manual tasks are looked up.
 * CancelAnyLongRunningUpdates and StartedUpdatingDeviceTime read and clear the per-model "update
 * in progress" timestamps that the refresh logic honours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Elnorex.Mobile.Annotations;
using Elnorex.Mobile.Areas.Dashboard.ViewModels;
using Elnorex.Mobile.Services;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Elnorex.Models.Particle;
using Elnorex.Services;
using Elnorex.Services.CloudApi.Models;
using Xamarin.Forms;
using Container = Elnorex.Services.CloudApi.Models.Container;
using DeviceResponse = Elnorex.Services.CloudApi.Models.DeviceResponse;
using ParticleDevice = Elnorex.Models.Operational.ParticleDevice;
using ParticleSensor = Elnorex.Models.Operational.ParticleSensor;
namespace Elnorex.Mobile.Areas.Dashboard.Services
{
    public class DevicesDashboardService : IDevicesDashboardService
    {
        /// <summary>
        /// Collaborators handed unchanged to every DeviceStateViewModel and ManualTaskViewModel
        /// this service creates; the scroll view may be null.
        /// </summary>
        private readonly IApplicationService _applicationService;
        private readonly IControllerService _controllerService;
        private readonly ISensorReadingFormatter _sensorReadingFormatter;
        private readonly IAlertHandler _alertHandler;
        private readonly ScrollView _scrollView;

        /// <summary>
        /// Containers used to find the owning controller and module for a new device view model,
        /// and to look up manual tasks by id.
        /// </summary>
        private IEnumerable<Container> _selectedControllers;
        /// <summary>
        /// Replacing the selection drops every cached view model, so the next
        /// GetDeviceStateViewModels call builds fresh ones from the new containers.
        /// </summary>
        public IEnumerable<Container> SelectedControllers { get => _selectedControllers; set
            {
                _selectedControllers = value;
                _deviceStateViewModels.Clear();
            } }

        /// <summary>
        /// Cache keyed first by module serial number (the "sn" of each state payload), then by
        /// device slot. Each device has at most one view model per module, and later fetches update
        /// that model in place.
        /// </summary>
        private readonly Dictionary<string, Dictionary<ParticleDevice, DeviceStateViewModel>> _deviceStateViewModels = new Dictionary<string, Dictionary<ParticleDevice, DeviceStateViewModel>>();

        public DevicesDashboardService(IApplicationService applicationService, IControllerService controllerService, ISensorReadingFormatter sensorReadingFormatter, IAlertHandler alertHandler, ScrollView scrollView = null)
        {
            _applicationService = applicationService;
            _controllerService = controllerService;
            _sensorReadingFormatter = sensorReadingFormatter;
            _alertHandler = alertHandler;
            _scrollView = scrollView;
        }

        /// <summary>
        /// Latest pending update start across all cached models, or null when none is pending.
        /// DefaultIfEmpty gives a single null for an empty sequence, and Max over nullable values
        /// ignores nulls, so an empty cache also gives null.
        /// </summary>
        public DateTimeOffset? StartedUpdatingDeviceTime
        {
            get
            {
                return _deviceStateViewModels?.SelectMany(d => d.Value.Values)?.Where(d => d != null && (d.StartedUpdatingDeviceTime.HasValue))?.Select(d => d.StartedUpdatingDeviceTime)?.DefaultIfEmpty()?.Max();
            }
        }

        /// <summary>
        /// Clears the pending-update timestamp on models whose update looks stuck, so the refresh
        /// logic stops skipping them.
        /// </summary>
        public void CancelAnyLongRunningUpdates()
        {
            // A timestamp counts as stale when it is 20 seconds or older, or when it lies in the
            // future. For example, started 25 s ago is cleared, 5 s ago is kept, and 2 s ahead of
            // now is cleared.
            const int cutOffSeconds = 20;

            var now = DateTimeOffset.UtcNow;
            var deviceStateViewModels = _deviceStateViewModels?.SelectMany(d => d.Value.Values)?.Where(d => d != null && (d.StartedUpdatingDeviceTime.HasValue && ((now - d.StartedUpdatingDeviceTime.Value).TotalSeconds < 0 || ((now - d.StartedUpdatingDeviceTime.Value).TotalSeconds >= cutOffSeconds))))?.ToArray();
            if (deviceStateViewModels?.Any() == true)
            {
                foreach (var deviceStateViewModel in deviceStateViewModels)
                {
                    deviceStateViewModel.StartedUpdatingDeviceTime = null;
                }
            }
        }

        /// <summary>
        /// Reads the device state payloads for all devices of the container and merges them into
        /// the cache. Returns null when the read gives nothing or was cancelled. Otherwise returns
        /// every cached model whose module serial appears in this response.
        /// </summary>
        public async Task<DeviceStateViewModel[]> GetDeviceStateViewModels([NotNull] Container container, CancellationToken cancellationToken = default)
        {
            var deviceIds = container.GetDeviceIds();
            // The boolean arguments are passed through to the controller service unchanged. The
            // result is a sequence of entries whose Value is one module's DeviceStates.
            var deviceStateDeviceStatesResult = await _controllerService.GetVariable<DeviceStates>(deviceIds, "devicesJson", false, cancellationToken, true);
            var deviceStateses = deviceStateDeviceStatesResult?.ToArray();
            // Cancellation is checked only after the read, so a cancelled call leaves the cache
            // untouched.
            if (deviceStateses == null || cancellationToken.IsCancellationRequested)
            {
                return null;
            }

            foreach (var deviceStates in deviceStateses.Select(s => s.Value))
            {
                var moduleSerialNumber = deviceStates.sn;
                // SingleOrDefault throws if two modules in the container share a serial number. A
                // serial with no matching module, or a module without devices, is skipped.
                var module = container.Modules.SingleOrDefault(m => m.SerialNumber == moduleSerialNumber);
                var devices = module?.Devices?.ToArray();
                if (devices == null)
                {
                    continue;
                }

                // The inner dictionary is created on first sight of a module, so later lookups by
                // serial can index it directly.
                if (!_deviceStateViewModels.ContainsKey(moduleSerialNumber))
                {
                    _deviceStateViewModels.Add(moduleSerialNumber, new Dictionary<ParticleDevice, DeviceStateViewModel>());
                }

                foreach (var device in devices)
                {
                    // A device not yet cached gets a full view model built from the payload.
                    // Cached ones are refreshed below.
                    if (!_deviceStateViewModels[moduleSerialNumber].ContainsKey(device.ParticleDevice))
                    {
                        _deviceStateViewModels[moduleSerialNumber].Add(device.ParticleDevice, getDeviceStateViewModel(device, deviceStates));
                    }
                    else
                    {
                        var deviceStateViewModel = _deviceStateViewModels[moduleSerialNumber][device.ParticleDevice];
                        // ReceivedDateTime is stamped on every response, even when the values are
                        // stale or skipped.
                        deviceStateViewModel.ReceivedDateTime = DateTimeOffset.Now;
                        // Only payloads at least as new as the model's current timestamp are
                        // applied. An equal timestamp still refreshes the model.
                        if (deviceStateViewModel.DateTime <= deviceStates.ts)
                        {
                            if (deviceStateViewModel.StartedUpdatingDeviceTime  != null)
                            {
                                // If the user started an update 0 to 3 seconds ago, the model
                                // keeps its local state, so the poll does not overwrite the change
                                // before the controller reports it. Older or future timestamps
                                // fall through and are cleared.
                                if ((DateTimeOffset.UtcNow - deviceStateViewModel.StartedUpdatingDeviceTime.Value).TotalSeconds is >= 0 and <= 3)
                                {
                                    continue;
                                }
                            }
                            deviceStateViewModel.StartedUpdatingDeviceTime = null;

                            // Unlike creation, the refresh reuses the model's existing
                            // ThrottleIsVisible instead of recomputing it from the product type
                            // and interface.
                            var moduleAllowsThrottling = module.ProductType.AllowsRuleThrottling(container.HasNutrientModule, container.FirmwareOptions.MotorControlPositioning, device.DeviceType, device.InterfaceType);
                            var showThrottleValue = deviceStateViewModel.ThrottleIsVisible;
                            var isActive = moduleAllowsThrottling && !showThrottleValue;
                            var currentState = getCurrentState(device.ParticleDevice, deviceStates);
                            var throttle = deviceStates.GetThrottle(device.ParticleDevice);
                            deviceStateViewModel.CurrentState = currentState;
                            deviceStateViewModel.IsAuto = getIsAuto(device.ParticleDevice, deviceStates);
                            // A payload without a throttle for this device resets Throttle to 0
                            // here. UpdateDeviceStateViewModel keeps the previous value instead.
                            deviceStateViewModel.Throttle = throttle.GetValueOrDefault();
                            deviceStateViewModel.Value = getValue(device, deviceStates, isActive, currentState, throttle);
                            deviceStateViewModel.DateTime = deviceStates.ts;
                        }
                    }
                }
            }

            // The filter is by module serial only, so devices of modules that did not answer this
            // time stay cached but are not returned.
            return _deviceStateViewModels.Values.SelectMany(d => d.Values).Where(d => deviceStateses.Any(s => s.Value.sn == d.ModuleSerialNumber)).ToArray();
        }

        /// <summary>
        /// Reads the "manualTasks" variable for the container's devices and turns each running task
        /// into a view model with its remaining duration. Tasks whose id is not found in any
        /// selected controller are dropped. Returns null when the read gives nothing.
        /// </summary>
        public async Task<ManualTaskViewModel[]> GetManualTaskViewModels([NotNull] Container container, CancellationToken cancellationToken = default)
        {
            var deviceIds = container.GetDeviceIds();

            var manualTaskStateDeviceStatesResult = await _controllerService.GetVariable<ManualTaskState>(deviceIds, "manualTasks", false, cancellationToken, true);
            var manualTaskStateses = manualTaskStateDeviceStatesResult?.ToArray();
            if (manualTaskStateses == null)
            {
                return null;
            }

            var manualTaskViewModels = new List<ManualTaskViewModel>();
            foreach (var manualTaskState in manualTaskStateses.Select(s => s.Value))
            {
                var manualTaskId = manualTaskState.id;
                // The search covers every selected controller, not just the container passed in.
                // The first controller that knows the id wins.
                var manualTask = _selectedControllers.Select(c => c.FindManualTask(manualTaskId)).Where(mt => mt != null).FirstOrDefault();
                if (manualTask is not null)
                {
                    var manualTaskViewModel = getManualTaskViewModel(manualTask);
                    var endDateTime = DateTimeProvider.GetDateTimeFromUnix(manualTaskState.d);
                    // Duration is the end time minus the payload's own timestamp, or minus the
                    // current UTC time when the payload has none. For example, an end of 12:01:00
                    // and a timestamp of 12:00:00 give one minute.
                    var nowDateTime = manualTaskState.ts.HasValue ? DateTimeProvider.GetDateTimeFromUnix(manualTaskState.ts.Value) : DateTime.UtcNow;
                    manualTaskViewModel.Duration = endDateTime - nowDateTime;
                    manualTaskViewModels.Add(manualTaskViewModel);
                }
            }

            return manualTaskViewModels.ToArray();
        }

        /// <summary>
        /// Applies a single module's state payload to models already in the cache and never creates
        /// new ones. Devices whose field is absent from the payload keep their current state.
        /// </summary>
        public void UpdateDeviceStateViewModel(Container container, DeviceStates deviceStates)
        {
            var moduleSerialNumber = deviceStates.sn;
            var module = container.Modules.SingleOrDefault(m => m.SerialNumber == moduleSerialNumber);
            var devices = module?.Devices?.ToArray();
            if (devices == null)
            {
                return;
            }
            // An uncached module is ignored, so a push arriving before the first
            // GetDeviceStateViewModels call for that module has no effect.
            if (!_deviceStateViewModels.ContainsKey(moduleSerialNumber))
            {
                return;
            }
            foreach (var device in devices)
            {
                if (!_deviceStateViewModels[moduleSerialNumber].ContainsKey(device.ParticleDevice))
                {
                    continue;
                }

                // Partial payloads carry only some device fields. A device whose field is missing
                // is left untouched instead of being read as off.
                if (!canUpdateState(device.ParticleDevice, deviceStates))
                {
                    continue;
                }

                var deviceStateViewModel = _deviceStateViewModels[moduleSerialNumber][device.ParticleDevice];
                // Older payloads are dropped. Unlike the polling path, there is no 3-second grace
                // for a pending user update here: the pending timestamp is cleared whenever the
                // payload applies.
                if (deviceStateViewModel.DateTime > deviceStates.ts)
                {
                    continue;
                }

                deviceStateViewModel.StartedUpdatingDeviceTime = null;

                var moduleAllowsThrottling = module.ProductType.AllowsRuleThrottling(container.HasNutrientModule, container.FirmwareOptions.MotorControlPositioning, device.DeviceType, device.InterfaceType);
                var showThrottleValue = deviceStateViewModel.ThrottleIsVisible;
                var isActive = moduleAllowsThrottling && !showThrottleValue;
                var currentState = getCurrentState(device.ParticleDevice, deviceStates);
                var throttle = deviceStates.GetThrottle(device.ParticleDevice);
                deviceStateViewModel.CurrentState = currentState;
                deviceStateViewModel.IsAuto = getIsAuto(device.ParticleDevice, deviceStates);
                // Throttle is overwritten only when the payload carries one, so a partial payload
                // does not zero it.
                if (throttle.HasValue)
                {
                    deviceStateViewModel.Throttle = throttle.Value;
                }

                deviceStateViewModel.Value = getValue(device, deviceStates, isActive, currentState, throttle);
                deviceStateViewModel.DateTime = deviceStates.ts;
            }
        }

        #region Private Methods

        /// <summary>
        /// A state counts as auto either when it equals DeviceState.Auto or when it is the value -1
        /// cast to DeviceState. A null state is not auto.
        /// </summary>
        private static bool deviceStateIsAuto(DeviceState? deviceState)
        {
            return deviceState == DeviceState.Auto || deviceState == (DeviceState)(-1);
        }

        /// <summary>
        /// The eight Aux slots read their own string fields. Every other slot is resolved by
        /// DeviceStates.GetExtendedValue, which may return null.
        /// </summary>
        private static string getBacnetValue(ParticleDevice particleDevice, DeviceStates deviceStates)
        {
            switch (particleDevice)
            {
                case ParticleDevice.AuxA: return deviceStates.abv;
                case ParticleDevice.AuxB: return deviceStates.bbv;
                case ParticleDevice.AuxC: return deviceStates.cbv;
                case ParticleDevice.AuxD: return deviceStates.dbv;
                case ParticleDevice.AuxE: return deviceStates.ebv;
                case ParticleDevice.AuxF: return deviceStates.fbv;
                case ParticleDevice.AuxG: return deviceStates.gbv;
                case ParticleDevice.AuxH: return deviceStates.hbv;

                default:
                    return deviceStates.GetExtendedValue(particleDevice);
            }
        }

        /// <summary>
        /// A raw value is converted and formatted only when the device has a unit of measure and
        /// the text parses as a decimal. Otherwise the raw text, possibly null, is returned
        /// unchanged. For example, "21.5" with a unit goes through the formatter, while "ON" comes
        /// back as "ON".
        /// </summary>
        private string getConvertedBacnetValue(DeviceResponse device, DeviceStates deviceStates)
        {
            var rawValue = getBacnetValue(device.ParticleDevice, deviceStates);

            // decimal.TryParse uses the current culture, so the accepted decimal separator follows
            // the device's locale settings.
            if (rawValue is not null && device.UnitOfMeasure.HasValue && decimal.TryParse(rawValue, out var value))
            {
                return _sensorReadingFormatter.ConvertAndFormat(value, ParticleSensor.None, device.UnitOfMeasure, device.DataPointMetric);
            }

            return rawValue;
        }

        /// <summary>
        /// Maps each device slot to its state field and reports it as on when the state is above
        /// Off. A null field compares false, so a missing state reads as off.
        /// </summary>
        private static bool getCurrentState(ParticleDevice particleDevice, DeviceStates deviceStates)
        {
            switch (particleDevice)
            {
                case ParticleDevice.CHWP: return deviceStates.ch > DeviceState.Off;
                case ParticleDevice.PHWP: return deviceStates.p > DeviceState.Off;
                case ParticleDevice.ACPMP: return deviceStates.a > DeviceState.Off;
                case ParticleDevice.BCPMP: return deviceStates.b > DeviceState.Off;
                case ParticleDevice.CCPMP: return deviceStates.c > DeviceState.Off;
                case ParticleDevice.DCPMP: return deviceStates.d > DeviceState.Off;
                case ParticleDevice.EXFM: return deviceStates.e > DeviceState.Off;
                case ParticleDevice.SUPFM: return deviceStates.f > DeviceState.Off;
                case ParticleDevice.SCRB: return deviceStates.g > DeviceState.Off;
                case ParticleDevice.WDS: return deviceStates.h > DeviceState.Off;
                case ParticleDevice.PA: return deviceStates.pa > DeviceState.Off;
                case ParticleDevice.PB: return deviceStates.pb > DeviceState.Off;
                case ParticleDevice.PC: return deviceStates.pc > DeviceState.Off;
                case ParticleDevice.P01: return deviceStates.d1 > DeviceState.Off;
                case ParticleDevice.P02: return deviceStates.d2 > DeviceState.Off;
                case ParticleDevice.P03: return deviceStates.d3 > DeviceState.Off;
                case ParticleDevice.P04: return deviceStates.d4 > DeviceState.Off;
                case ParticleDevice.P05: return deviceStates.d5 > DeviceState.Off;
                case ParticleDevice.P06: return deviceStates.d6 > DeviceState.Off;
                case ParticleDevice.P07: return deviceStates.d7 > DeviceState.Off;
                case ParticleDevice.P08: return deviceStates.d8 > DeviceState.Off;
                case ParticleDevice.P09: return deviceStates.d9 > DeviceState.Off;
                case ParticleDevice.P10: return deviceStates.d10 > DeviceState.Off;
                case ParticleDevice.P11: return deviceStates.d11 > DeviceState.Off;
                case ParticleDevice.P12: return deviceStates.d12 > DeviceState.Off;
                case ParticleDevice.P13: return deviceStates.d13 > DeviceState.Off;
                case ParticleDevice.P14: return deviceStates.d14 > DeviceState.Off;
                case ParticleDevice.P15: return deviceStates.d15 > DeviceState.Off;
                case ParticleDevice.P16: return deviceStates.d16 > DeviceState.Off;
                case ParticleDevice.SFC: return deviceStates.d17 > DeviceState.Off;
                case ParticleDevice.IS4: return deviceStates.d18 > DeviceState.Off;
                case ParticleDevice.IS5: return deviceStates.d19 > DeviceState.Off;
                case ParticleDevice.IS6: return deviceStates.d20 > DeviceState.Off;
                case ParticleDevice.IS7: return deviceStates.d21 > DeviceState.Off;
                case ParticleDevice.BL1: return deviceStates.d22 > DeviceState.Off;
                case ParticleDevice.BL2: return deviceStates.d23 > DeviceState.Off;
                case ParticleDevice.BL3: return deviceStates.d24 > DeviceState.Off;

                // Any slot not listed throws. This table, canUpdateState and getIsAuto must list
                // the same slots with the same fields, or refreshes fail for a device that
                // creation accepted.
                default:
                    throw new ArgumentOutOfRangeException(nameof(particleDevice), particleDevice, null);
            }
        }

        /// <summary>
        /// Uses the same slot-to-field mapping as getCurrentState and reports whether the payload
        /// carries that field at all.
        /// </summary>
        private static bool canUpdateState(ParticleDevice particleDevice, DeviceStates deviceStates)
        {
            switch (particleDevice)
            {
                case ParticleDevice.CHWP: return deviceStates.ch.HasValue;
                case ParticleDevice.PHWP: return deviceStates.p.HasValue;
                case ParticleDevice.ACPMP: return deviceStates.a.HasValue;
                case ParticleDevice.BCPMP: return deviceStates.b.HasValue;
                case ParticleDevice.CCPMP: return deviceStates.c.HasValue;
                case ParticleDevice.DCPMP: return deviceStates.d.HasValue;
                case ParticleDevice.EXFM: return deviceStates.e.HasValue;
                case ParticleDevice.SUPFM: return deviceStates.f.HasValue;
                case ParticleDevice.SCRB: return deviceStates.g.HasValue;
                case ParticleDevice.WDS: return deviceStates.h.HasValue;
                case ParticleDevice.PA: return deviceStates.pa.HasValue;
                case ParticleDevice.PB: return deviceStates.pb.HasValue;
                case ParticleDevice.PC: return deviceStates.pc.HasValue;
                case ParticleDevice.P01: return deviceStates.d1.HasValue;
                case ParticleDevice.P02: return deviceStates.d2.HasValue;
                case ParticleDevice.P03: return deviceStates.d3.HasValue;
                case ParticleDevice.P04: return deviceStates.d4.HasValue;
                case ParticleDevice.P05: return deviceStates.d5.HasValue;
                case ParticleDevice.P06: return deviceStates.d6.HasValue;
                case ParticleDevice.P07: return deviceStates.d7.HasValue;
                case ParticleDevice.P08: return deviceStates.d8.HasValue;
                case ParticleDevice.P09: return deviceStates.d9.HasValue;
                case ParticleDevice.P10: return deviceStates.d10.HasValue;
                case ParticleDevice.P11: return deviceStates.d11.HasValue;
                case ParticleDevice.P12: return deviceStates.d12.HasValue;
                case ParticleDevice.P13: return deviceStates.d13.HasValue;
                case ParticleDevice.P14: return deviceStates.d14.HasValue;
                case ParticleDevice.P15: return deviceStates.d15.HasValue;
                case ParticleDevice.P16: return deviceStates.d16.HasValue;
                case ParticleDevice.SFC: return deviceStates.d17.HasValue;
                case ParticleDevice.IS4: return deviceStates.d18.HasValue;
                case ParticleDevice.IS5: return deviceStates.d19.HasValue;
                case ParticleDevice.IS6: return deviceStates.d20.HasValue;
                case ParticleDevice.IS7: return deviceStates.d21.HasValue;
                case ParticleDevice.BL1: return deviceStates.d22.HasValue;
                case ParticleDevice.BL2: return deviceStates.d23.HasValue;
                case ParticleDevice.BL3: return deviceStates.d24.HasValue;

                default:
                    throw new ArgumentOutOfRangeException(nameof(particleDevice), particleDevice, null);
            }
        }

        /// <summary>
        /// Builds a new view model for a device seen for the first time, resolving its controller
        /// and module through SelectedControllers.
        /// </summary>
        private DeviceStateViewModel getDeviceStateViewModel(DeviceResponse device, DeviceStates deviceStates)
        {
            // SingleOrDefault throws if more than one selected controller holds this device. With
            // none, container and module are null and the throttle rules fall back to false or the
            // defaults below.
            var container = SelectedControllers.SingleOrDefault(c => c.Modules.Any(m => m.Devices.Contains(device)));
            var module = container?.Modules.SingleOrDefault(m => m.Devices.Contains(device));
            var moduleProductType = module?.ProductType ?? 0;
            // The product type's manual throttling rule decides visibility by default. A known
            // interface type overrides it: Analog shows the throttle and every other known type
            // hides it.
            var showThrottleValue = moduleProductType.AllowsManualThrottling(device.DeviceType, container?.FirmwareOptions.MotorControlPositioning ?? false);
            if (device.InterfaceType != InterfaceType.Unknown)
            {
                showThrottleValue = device.InterfaceType == InterfaceType.Analog;
            }
            // The null-forgiving operator relies on module being non-null only when container is,
            // since the module is taken from that container.
            var moduleAllowsThrottling = module?.ProductType.AllowsRuleThrottling(container!.HasNutrientModule, container.FirmwareOptions.MotorControlPositioning, device.DeviceType, device.InterfaceType) ?? false;
            var isActive = moduleAllowsThrottling && !showThrottleValue;
            var currentState = getCurrentState(device.ParticleDevice, deviceStates);
            var throttle = deviceStates.GetThrottle(device.ParticleDevice);
            var value = getValue(device, deviceStates, isActive, currentState, throttle);

            // Stays null when no selected controller holds the device.
            var controllerDeviceId = container?.GetControllerDeviceId(module!.ContainerGuid);

            var deviceStateViewModel = new DeviceStateViewModel(_applicationService, _controllerService, _alertHandler, _scrollView)
            {
                ControllerDeviceId = controllerDeviceId,
                Device = device,
                ModuleSerialNumber = deviceStates.sn,
                CurrentState = currentState,
                IsAuto = getIsAuto(device.ParticleDevice, deviceStates),
                Throttle = throttle.GetValueOrDefault(),
                ThrottleIsVisible = showThrottleValue,
                Value = value,
                DateTime = deviceStates.ts
            };

            return deviceStateViewModel;
        }

        /// <summary>
        /// Wraps the task response in a view model that shares this service's collaborators.
        /// </summary>
        private ManualTaskViewModel getManualTaskViewModel(ManualTaskResponse manualTask)
        {
            return new ManualTaskViewModel(_applicationService, _controllerService, _alertHandler, manualTask);
        }

        /// <summary>
        /// Same slot-to-field mapping as getCurrentState, passed through deviceStateIsAuto.
        /// </summary>
        private static bool getIsAuto(ParticleDevice particleDevice, DeviceStates deviceStates)
        {
            switch (particleDevice)
            {
                case ParticleDevice.CHWP: return deviceStateIsAuto(deviceStates.ch);
                case ParticleDevice.PHWP: return deviceStateIsAuto(deviceStates.p);
                case ParticleDevice.ACPMP: return deviceStateIsAuto(deviceStates.a);
                case ParticleDevice.BCPMP: return deviceStateIsAuto(deviceStates.b);
                case ParticleDevice.CCPMP: return deviceStateIsAuto(deviceStates.c);
                case ParticleDevice.DCPMP: return deviceStateIsAuto(deviceStates.d);
                case ParticleDevice.EXFM: return deviceStateIsAuto(deviceStates.e);
                case ParticleDevice.SUPFM: return deviceStateIsAuto(deviceStates.f);
                case ParticleDevice.SCRB: return deviceStateIsAuto(deviceStates.g);
                case ParticleDevice.WDS: return deviceStateIsAuto(deviceStates.h);
                case ParticleDevice.PA: return deviceStateIsAuto(deviceStates.pa);
                case ParticleDevice.PB: return deviceStateIsAuto(deviceStates.pb);
                case ParticleDevice.PC: return deviceStateIsAuto(deviceStates.pc);
                case ParticleDevice.P01: return deviceStateIsAuto(deviceStates.d1);
                case ParticleDevice.P02: return deviceStateIsAuto(deviceStates.d2);
                case ParticleDevice.P03: return deviceStateIsAuto(deviceStates.d3);
                case ParticleDevice.P04: return deviceStateIsAuto(deviceStates.d4);
                case ParticleDevice.P05: return deviceStateIsAuto(deviceStates.d5);
                case ParticleDevice.P06: return deviceStateIsAuto(deviceStates.d6);
                case ParticleDevice.P07: return deviceStateIsAuto(deviceStates.d7);
                case ParticleDevice.P08: return deviceStateIsAuto(deviceStates.d8);
                case ParticleDevice.P09: return deviceStateIsAuto(deviceStates.d9);
                case ParticleDevice.P10: return deviceStateIsAuto(deviceStates.d10);
                case ParticleDevice.P11: return deviceStateIsAuto(deviceStates.d11);
                case ParticleDevice.P12: return deviceStateIsAuto(deviceStates.d12);
                case ParticleDevice.P13: return deviceStateIsAuto(deviceStates.d13);
                case ParticleDevice.P14: return deviceStateIsAuto(deviceStates.d14);
                case ParticleDevice.P15: return deviceStateIsAuto(deviceStates.d15);
                case ParticleDevice.P16: return deviceStateIsAuto(deviceStates.d16);
                case ParticleDevice.SFC: return deviceStateIsAuto(deviceStates.d17);
                case ParticleDevice.IS4: return deviceStateIsAuto(deviceStates.d18);
                case ParticleDevice.IS5: return deviceStateIsAuto(deviceStates.d19);
                case ParticleDevice.IS6: return deviceStateIsAuto(deviceStates.d20);
                case ParticleDevice.IS7: return deviceStateIsAuto(deviceStates.d21);
                case ParticleDevice.BL1: return deviceStateIsAuto(deviceStates.d22);
                case ParticleDevice.BL2: return deviceStateIsAuto(deviceStates.d23);
                case ParticleDevice.BL3: return deviceStateIsAuto(deviceStates.d24);

                default:
                    throw new ArgumentOutOfRangeException(nameof(particleDevice), particleDevice, null);
            }
        }

        /// <summary>
        /// Picks the text shown for a device. A BACnet value, converted when possible, takes
        /// priority. Otherwise a throttle percentage is shown when both flag arguments are true and
        /// a throttle exists, and null is returned when neither applies.
        /// </summary>
        private string getValue(DeviceResponse device, DeviceStates deviceStates, bool showThrottleValue, bool isActive, byte? throttle)
        {
            var convertedBacnetValue = getConvertedBacnetValue(device, deviceStates);
            if (convertedBacnetValue is not null)
            {
                return convertedBacnetValue;
            }

            // The callers pass the rule-throttling flag and the current on/off state in these two
            // slots. For example, a device that is on, rule-throttled and has throttle 40 shows
            // "40%", while the same device turned off shows null.
            if (showThrottleValue && isActive && throttle.HasValue)
            {
                return $"{throttle}%";
            }

            return null;
        }

        #endregion
    }
}
