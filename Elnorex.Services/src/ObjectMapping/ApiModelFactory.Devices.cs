/*
 * The part of ApiModelFactory that maps a device entity to its response: its settings, what its
 * module lets it do (throttling, proportional control, types), its BACnet unit in the user's
 * units and, unless rules are kept at controller level, its own rules.
 */
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Operational;
using Device = Elnorex.Models.Operational.Device;
using ManualTask = Elnorex.Models.Operational.ManualTask;

namespace Elnorex.Services.ObjectMapping
{
    public partial class ApiModelFactory
    {
        /// <summary>
        /// disableDeviceLevelRules empties all four rule lists while the device's own settings
        /// still map. moduleIsShared leaves AvailableDeviceTypes null, not empty.
        /// supportsMotorControlPositioning only feeds the three Allows checks.
        /// </summary>
        public DeviceResponse CreateDevice(Device device, bool disableDeviceLevelRules, bool supportsMotorControlPositioning = false, bool moduleIsShared = false)
        {
            // A device without a module still maps, and the module fields below then become null.
            var module = device.Module;
            // With no module, ProductType.Unknown is what the AllowsManualThrottling,
            // AllowsRuleThrottling and AllowsProportionalControl checks see.
            var productType = module?.ProductType ?? ProductType.Unknown;
            // Null for devices with no BACnet object, which makes the unit, metric, converted
            // unit, suffix and source sensor fields null as well.
            var bacnetDevice = device.BacnetDevice;
            var unitOfMeasure = bacnetDevice?.UnitOfMeasure;
            var dataPointMetric = bacnetDevice?.DataPointMetric;
            // Conversion needs both the unit and the metric. With only a unit, the stored unit is
            // kept as the converted one. The suffix below is taken from whichever unit results
            // here.
            var convertedUnitOfMeasure = unitOfMeasure.HasValue && dataPointMetric.HasValue
                ? _sensorReadingConverter.GetConvertedUnitOfMeasure(unitOfMeasure.Value, dataPointMetric.Value)
                : unitOfMeasure;

            // Each rule list drops entries that carry a DeleteTimestamp, and a null collection on
            // the device gives an empty list rather than null, so callers can enumerate every list
            // without checks.
            return new DeviceResponse
            {
                Guid = device.Guid,
                Name = device.Name,
                ParticleDevice = device.ParticleDevice,
                DeviceType = device.DeviceType,
                Wattage = device.Wattage,
                NutrientCostPerGallon = device.NutrientCostPerGallon,
                DosingRatio = device.DosingRatio,
                MaxGallonsPerHour = device.MaxGallonsPerHour,
                HeAndersonPumpHead = device.HeAndersonPumpHead,
                HeAndersonDialPosition = device.HeAndersonDialPosition,
                IsShared = device.IsShared,
                AllowsManualThrottling = productType.AllowsManualThrottling(device.DeviceType, supportsMotorControlPositioning),
                AllowsRuleThrottling = productType.AllowsRuleThrottling(device, supportsMotorControlPositioning),
                AllowsProportionalControl = productType.AllowsProportionalControl(supportsMotorControlPositioning, module?.VendorProductName),
                DataPointMetric = dataPointMetric,
                UnitOfMeasure = unitOfMeasure,
                ConvertedUnitOfMeasure = convertedUnitOfMeasure,
                BacnetValueSuffix = convertedUnitOfMeasure.HasValue ? _sensorReadingConverter.GetSuffix(convertedUnitOfMeasure.Value) : null,
                Schedules = disableDeviceLevelRules
                    ? new List<DeviceScheduleResponse>()
                    : device.DeviceSchedules?.Where(s => !s.DeleteTimestamp.HasValue).Select(CreateDeviceSchedule).ToList() ?? new List<DeviceScheduleResponse>(),
                SensorTriggers = disableDeviceLevelRules
                    ? new List<DeviceSensorTriggerResponse>()
                    : device.DeviceSensorTriggers?.Where(t => !t.DeleteTimestamp.HasValue).Select(CreateDeviceSensorTrigger).ToList() ?? new List<DeviceSensorTriggerResponse>(),
                Timers = disableDeviceLevelRules
                    ? new List<DeviceTimerResponse>()
                    : device.DeviceTimers?.Where(t => !t.DeleteTimestamp.HasValue).Select(CreateDeviceTimer).ToList() ?? new List<DeviceTimerResponse>(),
                ManualTasks = disableDeviceLevelRules
                    ? new List<ManualTaskResponse>()
                    : device.ManualTasks?.Where(t => !t.DeleteTimestamp.HasValue).Select(t => createManualTask(t, device)).ToList() ?? new List<ManualTaskResponse>(),
                AvailableDeviceTypes = moduleIsShared ? null : getAvailableDeviceTypes(module, device),
                sourceSensorId = bacnetDevice?.SourceSensor?.Guid,
                sourceSensorUpdateFrequency = bacnetDevice?.SourceSensorUpdateFrequency,
                InterfaceType = device.InterfaceType,
                SliderStepSize = device.SliderStepSize,
                SolutionType = device.SolutionType,
                MinimumLightingVoltage = device.MinimumLightingVoltage,
                InactiveLightingVoltage = device.InactiveLightingVoltage,
                ModuleId = module?.Guid,
                ModuleSerialNumber = module?.SerialNumber,
                ModuleProductType = module?.ProductType,
                ModuleIsShared = moduleIsShared,
                SortId = device.SortId
            };
        }

        /// <summary>
        /// The device comes from the caller rather than from the task, and its BACnet object is
        /// used to convert the task's BACnet value. A task with no rule group gets Guid.Empty as
        /// its RuleGroupId, and IsActive comes from IsRuleActive on the task.
        /// </summary>
        ManualTaskResponse createManualTask(ManualTask manualTask, Device device)
            => new ManualTaskResponse
            {
                Id = manualTask.Guid,
                DatabaseId = manualTask.Id,
                RuleGroupId = manualTask.RuleGroup?.Guid ?? default,
                DeviceId = device.Guid,
                DosingRecipeId = manualTask.DosingRecipe?.Guid,
                Throttle = manualTask.Throttle,
                BacnetValue = getConvertedBacnetValue(manualTask.BacnetValue, device.BacnetDevice),
                IsDeviceOverride = manualTask.IsDeviceOverride,
                IsActive = manualTask.IsRuleActive()
            };
    }
}
