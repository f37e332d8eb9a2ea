/*
 * Holds one controller's configuration as a serializable model: its schedule window, time zone,
 * LED and dosing options, and the modules, rules, timers and recipes attached to it. It also
 * answers lookups over that configuration. Device IDs and controller Guids are resolved through
 * ControllerMetadata by static helpers on ControllerMetadataResponse, with the container's own
 * DeviceId and Guid as fallbacks. The members marked JsonIgnore recompute their views from Modules
 * on each read and are left out of JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api;
using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;
using Newtonsoft.Json;

namespace Elnorex.Services.CloudApi.Models
{
    public class Container
    {
        public Guid Guid { get; set; }
        public string Name { get; set; }
        public string DeviceId { get; set; }
        public TimeSpan DayStartTime { get; set; }
        public TimeSpan DayEndTime { get; set; }
        public string CountryCode { get; set; }
        public string TimeZoneId { get; set; }
        public decimal TimeZoneOffset { get; set; }
        public bool TimeZoneObservesDaylightSaving { get; set; }
        public decimal? ShutdownTemperature { get; set; }
        public byte LedBrightness { get; set; }
        public DayNightOption LedDayNightOption { get; set; }
        public bool EnableInlineDosing { get; set; }
        public bool EnableAnalogLightingOverride { get; set; }
        public bool EnableMotorControls { get; set; }
        public bool EnableStrokePumpDosing { get; set; }
        public bool IsSharedController { get; set; }
        public TimeSpan? NutrientDosingRunTime { get; set; }
        public TimeSpan? NutrientDosingWaitTime { get; set; }
        public int? FirmwareVersion { get; set; }
        public IList<ModuleResponse> Modules { get; set; }
        public IList<ModuleResponse> SharedModules { get; set; }
        public IList<DeviceScheduleResponse> Schedules { get; set; }
        public IList<DeviceSensorTriggerResponse> SensorTriggers { get; set; }
        public IList<DeviceTimerResponse> Timers { get; set; }
        public IList<ManualTaskResponse> ManualTasks { get; set; }
        public IList<NestCameraScheduleResponse> NestCameraSchedules { get; set; }
        public IList<RuleGroupResponse> RuleGroups { get; set; }
        public IList<RuleGroupFolderResponse> RuleGroupFolders { get; set; }
        public IList<DosingRecipeResponse> DosingRecipes { get; set; }
        public IList<DosingRecipeResponse> SharedDosingRecipes { get; set; }
        /// <summary>
        /// This is a public field rather than a property; Json.NET still serializes public fields
        /// by default.
        /// </summary>
        public ControllerFirmwareOptions FirmwareOptions;
        public bool IsRoom { get; set; }
        public IList<ControllerMetadataResponse> ControllerMetadata { get; set; }

        public UnitOfMeasure? TempUnitOfMeasure { get; set; }
        public UnitOfMeasure? TdsUnitOfMeasure { get; set; }

        public override string ToString()
        {
            return Name;
        }

        [JsonIgnore]
        public ModuleResponse[] ControllerModules
        {
            get
            {
                var deviceIds = GetDeviceIds();
                // Keeps the modules whose SerialNumber appears in GetDeviceIds(). The match is
                // exact and case-sensitive, unlike HasDeviceId. A null Modules gives an empty
                // array.
                return Modules?.Where(m => deviceIds.Contains(m.SerialNumber)).ToArray() ?? new ModuleResponse[0];
            }
        }

        [JsonIgnore]
        public IEnumerable<MotorControlResponse> MotorControls
        {
            get
            {
                // Returns null, not an empty sequence, when Modules is null; otherwise it lazily
                // yields each module's non-null MotorControl.
                return Modules?.Select(m => m.MotorControl).Where(c => c != null);
            }
        }

        [JsonIgnore]
        public bool HasNutrientModule
        {
            get
            {
                // Comparing with true turns the null from a missing Modules list into false.
                return Modules?.Any(m => m.ProductType.IsNutrientModule()) == true;
            }
        }

        /// <summary>
        /// Rebuilt on every read, so each access returns a new list.
        /// </summary>
        [JsonIgnore]
        public IEnumerable<DeviceResponse> AnalogExpansionLightDevices => getAnalogExpansionLightDevices();

        /// <summary>
        /// Collects devices in two passes: AnalogExpansion modules add devices whose type IsLight,
        /// then AnalogExpansion2 and AnalogExpansion3 modules add IsAnalogLighting devices. The
        /// result keeps that order, and a null Modules gives an empty list.
        /// </summary>
        private IEnumerable<DeviceResponse> getAnalogExpansionLightDevices()
        {
            var lightDevices = new List<DeviceResponse>();

            if (Modules == null)
            {
                return lightDevices;
            }

            var ledAmberBlue = Modules.Where(m => m.ProductType == ProductType.AnalogExpansion)
                .SelectMany(m => m.Devices.Where(d => d.DeviceType.IsLight()));
            lightDevices.AddRange(ledAmberBlue);

            var analogDevices = Modules.Where(m => m.ProductType == ProductType.AnalogExpansion2 || m.ProductType == ProductType.AnalogExpansion3)
                                               .SelectMany(m => m.Devices.Where(d => d.DeviceType.IsAnalogLighting()));


            lightDevices.AddRange(analogDevices);

            return lightDevices;
        }

        public ManualTaskResponse FindManualTask(int manualTaskId)
        {
            // Matches DatabaseId first. Only if no task matches does it take the first task whose
            // ControllerMetadata holds that DatabaseRuleId. Null ManualTasks or no match gives
            // null.
            return ManualTasks?.FirstOrDefault(t => t.DatabaseId == manualTaskId) ?? 
                   ManualTasks?.FirstOrDefault(mt => mt.ControllerMetadata != null && mt.ControllerMetadata.Any(cm => cm.DatabaseRuleId == manualTaskId));
        }

        public string[] GetDeviceIds()
        {
            // Passes the container's own DeviceId along with the metadata, where GetEdgeDeviceIds
            // passes null.
            return ControllerMetadataResponse.GetDeviceIds(ControllerMetadata, DeviceId);
        }

        public string[] GetEdgeDeviceIds()
        {
            return ControllerMetadataResponse.GetEdgeDeviceIds(ControllerMetadata, null);
        }

        public Guid[] GetControllerIds()
        {
            return ControllerMetadataResponse.GetControllerIds(ControllerMetadata, Guid);
        }

        public string GetControllerDeviceId(Guid? controllerId)
        {
            var deviceId = ControllerMetadataResponse.GetControllerDeviceId(ControllerMetadata, controllerId);

            // Falls back to DeviceId only when the metadata gave nothing and controllerId is a
            // non-empty Guid equal to this Guid; a null or Guid.Empty id stays null.
            if (deviceId == null && controllerId.HasValue && controllerId != Guid.Empty && Guid == controllerId)
            {
                deviceId = DeviceId;
            }

            return deviceId;
        }

        public Guid? GetControllerId(string deviceId)
        {
            var controllerId = ControllerMetadataResponse.GetControllerId(ControllerMetadata, deviceId);

            // Mirrors GetControllerDeviceId: with no metadata match, a non-blank deviceId equal to
            // DeviceId (case-sensitive) resolves to this Guid.
            if (!controllerId.HasValue && !String.IsNullOrWhiteSpace(deviceId) && DeviceId == deviceId)
            {
                controllerId = Guid;
            }

            return controllerId;
        }

        public bool HasDeviceId(string deviceId)
        {
            // Ignores case, so "ab" matches "AB"; a null deviceId matches only a null entry.
            return GetDeviceIds().Any(d => String.Equals(d, deviceId, StringComparison.OrdinalIgnoreCase));
        }


        public bool HasControllerId(Guid controllerId)
        {
            return GetControllerIds().Any(id => id == controllerId);
        }
    }
}
