/*
 * Plain working records built from device schedules and sensor triggers.
 * MemoryScheduleSetpoint.Generate copies a DeviceSchedule's fields and lets a per-device lookup of
 * (throttle, BACnet value, setpoint options) override the schedule's own values. It then adds one
 * MemoryRuleDeviceSetpoint for each rule device found in that lookup, each pointing back at the
 * new parent. MemorySensorTriggerSetpoint.Generate copies a DeviceSensorTrigger's fields but adds
 * no rule devices. Both generators set the relative minute window to the full Int32 range and set
 * category and mapping to None, so GetMappingKey returns the same key for every record until other
 * code reassigns those fields.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational.Setpoint
{
    /// <summary>
    /// Values for one device under a parent record. MemoryScheduleSetpoint.Generate fills only
    /// DeviceId, Throttle, BacnetValue, SetPointOptions and DeviceScheduleSetpoint; the source ids,
    /// SetpointAdjustedThrottle and the other navigation properties stay null unless set elsewhere.
    /// </summary>
    public class MemoryRuleDeviceSetpoint
    {
        public int? ScheduleId { get; set; }

        public int? SensorTriggerId { get; set; }

        public int? TimerId { get; set; }

        public int? ManualTaskId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        /// <summary>
        /// Non-nullable; Generate copies it from the schedule's rule device, and the same id keys
        /// the deviceValues lookup.
        /// </summary>
        public int DeviceId { get; set; }

        /// <summary>
        /// Specific Throttle Ramp Target
        /// </summary>
        public byte? Throttle { get; set; }

        /// <summary>
        /// Device throttle ramp value applied per env changes
        /// </summary>
        public byte? SetpointAdjustedThrottle { get; set; }
        public string BacnetValue { get; set; }

        /// <summary>
        /// Used at time of setpoint calculation
        /// </summary>
        public SetpointVariables? SetPointOptions { get; set; }

        public int? SetpointScheduleId { get; set; }

        public int? SetpointSensorTriggerId { get; set; }

        public int? SetpointTimerId { get; set; }

        public virtual Device Device { get; set; }

        public virtual DeviceSchedule DeviceSchedule { get; set; }

        public virtual DeviceSensorTrigger DeviceSensorTrigger { get; set; }

        public virtual DeviceTimer DeviceTimer { get; set; }

        public virtual ManualTask ManualTask { get; set; }

        public virtual CropSteeringProgram CropSteeringProgram { get; set; }

        public virtual DeviceTimerSetpoint DeviceTimerSetpoint { get; set; }
        /// <summary>
        /// Back-reference set by MemoryScheduleSetpoint.Generate;
        /// MemorySensorTriggerSetpoint.Generate does not set DeviceSensorTriggerSetpoint.
        /// </summary>
        public virtual MemoryScheduleSetpoint DeviceScheduleSetpoint { get; set; }
        public virtual MemorySensorTriggerSetpoint DeviceSensorTriggerSetpoint { get; set; }
    }

    public class MemoryScheduleSetpoint
    {
        public MemoryScheduleSetpoint()
        {
            // Starts with an empty list so Generate can call Add without a null check; assigning
            // null later would make Add throw.
            RuleDevices = new List<MemoryRuleDeviceSetpoint>();
        }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public DayOfWeek DaysOfWeek { get; set; }

        public SetpointVariables DeviceSetpointOptions { get; set; }

        public byte? Throttle { get; set; }

        public int? ThrottleFadeIn { get; set; }

        public int? ThrottleFadeOut { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public string BacnetValue { get; set; }
        /// <summary>
        /// Generate sets this to Int32.MinValue and RelativeEndMinute to Int32.MaxValue, an
        /// unbounded window until reassigned.
        /// </summary>
        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        /// <summary>
        /// Joins the two relative minutes with a hyphen; for example, start 360 and end 720 give
        /// "360-720". A negative value adds its own leading minus sign, so Generate's defaults give
        /// "-2147483648-2147483647".
        /// </summary>
        public string GetMappingKey()
        {
            return string.Format("{0}-{1}", RelativeStartMinute, RelativeEndMinute);
        }

        public int? DeviceScheduleId { get; set; }
        public DeviceSchedule DeviceSchedule { get; set; }

        public List<MemoryRuleDeviceSetpoint> RuleDevices { get; set; }

        public DateTime? BlueprintStartTime { get; set; }

        /// <summary>
        /// Generate leaves both DateTime fields at their default (DateTime.MinValue) and
        /// BlueprintStartTime null.
        /// </summary>
        public DateTime SetpointStartTime { get; set; }

        public DateTime SetpointEndTime { get; set; }

        public SetpointTransitionType? TransitionType { get; set; }

        /// <summary>
        /// Requires a non-null entity, deviceValues and entity.RuleDevices; a null dictionary
        /// throws at ContainsKey, and a null RuleDevices throws when enumerated.
        /// </summary>
        public static MemoryScheduleSetpoint Generate(DeviceSchedule entity, Dictionary<int, Tuple<byte?, string, SetpointVariables>> deviceValues)
        {
            var result = new MemoryScheduleSetpoint
            {
                DosingRecipeId = entity.DosingRecipeId,
                CropSteeringProgramId = entity.CropSteeringProgramId,
                DaysOfWeek = entity.DaysOfWeek,
                Throttle = entity.Throttle,
                ThrottleFadeIn = entity.ThrottleFadeIn,
                ThrottleFadeOut = entity.ThrottleFadeOut,
                StartTime = entity.StartTime,
                EndTime = entity.EndTime,
                BacnetValue = entity.BacnetValue,
                RelativeStartMinute = Int32.MinValue,
                RelativeEndMinute = Int32.MaxValue,
                Category = BlueprintCategory.None,
                SetPointMapping = SetPointMapping.None,
                DeviceSchedule = entity,
                DeviceScheduleId = entity.Id,
                DeviceSetpointOptions = SetpointVariables.None
            };

            // When the schedule has a DeviceId present in deviceValues, the tuple replaces
            // Throttle, BacnetValue and DeviceSetpointOptions outright, even with null items. For
            // example, schedule Throttle 50 with entry 7 -> (128, "on", options) gives Throttle
            // 128. Without a DeviceId or a matching entry, the schedule's own values remain and
            // the options stay None.
            if (entity.DeviceId.HasValue)
            {
                if (deviceValues.ContainsKey(entity.DeviceId.Value))
                {
                    var val = deviceValues[entity.DeviceId.Value];
                    result.Throttle = val.Item1;
                    result.BacnetValue = val.Item2;
                    result.DeviceSetpointOptions = val.Item3;
                }
            }

            // Rule devices missing from deviceValues, or mapped to a null tuple, are skipped, so
            // RuleDevices can hold fewer entries than entity.RuleDevices; a device id listed twice
            // yields two entries.
            foreach (var ruleDevice in entity.RuleDevices)
            {
                if (deviceValues.ContainsKey(ruleDevice.DeviceId))
                {
                    var val = deviceValues[ruleDevice.DeviceId];
                    if (val != null)
                    {
                        // Each entry points back at result and takes its throttle, BACnet value
                        // and options only from the lookup, never from the schedule.
                        MemoryRuleDeviceSetpoint rds = new MemoryRuleDeviceSetpoint
                        {
                            DeviceScheduleSetpoint = result,
                            DeviceId = ruleDevice.DeviceId,
                            Throttle = val.Item1,
                            BacnetValue = val.Item2,
                            SetPointOptions = val.Item3
                        };
                        result.RuleDevices.Add(rds);
                    }
                }
            }

            return result;
        }
    }

    public class MemorySensorTriggerSetpoint
    {
        public MemorySensorTriggerSetpoint()
        {
            RuleDevices = new List<MemoryRuleDeviceSetpoint>();
        }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public decimal Value { get; set; }

        public decimal ResetThreshold { get; set; }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public TimeSpan? MinimumDuration { get; set; }

        public TimeSpan? MinRunDuration { get; set; }

        public TimeSpan? MaxRunDuration { get; set; }

        public TimeSpan? Frequency { get; set; }
        public TimeSpan? Duration { get; set; }

        public byte? PropControlStartingThrottle { get; set; }

        public TimeSpan? PropControlRefreshRate { get; set; }

        /// <summary>
        /// Not set by Generate, so it keeps the enum's default value.
        /// </summary>
        public DayNightOption DayNightOption { get; set; }
        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        public SetpointTransitionType? TransitionType { get; set; }

        public string GetMappingKey()
        {
            return string.Format("{0}-{1}", RelativeStartMinute, RelativeEndMinute);
        }

        /// <summary>
        /// Generate fills neither DeviceSensorTriggerId nor DeviceSensorTrigger, unlike the
        /// schedule version, which records its source entity and id.
        /// </summary>
        public int? DeviceSensorTriggerId { get; set; }
        public DeviceSensorTrigger DeviceSensorTrigger { get; set; }

        public List<MemoryRuleDeviceSetpoint> RuleDevices { get; set; }

        public DateTime? BlueprintStartTime { get; set; }

        public DateTime SetpointStartTime { get; set; }

        public DateTime SetpointEndTime { get; set; }

        /// <summary>
        /// Requires a non-null rule. It copies the rule's scalar settings one to one, sets the
        /// window to the full Int32 range with Category and SetPointMapping at None, and sets no
        /// TransitionType, DayNightOption, DateTime fields or rule devices.
        /// </summary>
        public static MemorySensorTriggerSetpoint Generate(DeviceSensorTrigger rule)
        {
            MemorySensorTriggerSetpoint setpoint = new MemorySensorTriggerSetpoint
            {
                StartTime = rule.StartTime,
                EndTime = rule.EndTime,
                DosingRecipeId = rule.DosingRecipeId,
                CropSteeringProgramId = rule.CropSteeringProgramId,
                Value = rule.Value,
                ResetThreshold = rule.ResetThreshold,
                Throttle = rule.Throttle,
                BacnetValue = rule.BacnetValue,
                MinimumDuration = rule.MinimumDuration,
                MinRunDuration = rule.MinRunDuration,
                MaxRunDuration = rule.MaxRunDuration,
                Frequency = rule.Frequency,
                Duration = rule.Duration,
                PropControlStartingThrottle = rule.PropControlStartingThrottle,
                PropControlRefreshRate = rule.PropControlRefreshRate,
                RelativeStartMinute = Int32.MinValue,
                RelativeEndMinute = Int32.MaxValue,
                Category = BlueprintCategory.None,
                SetPointMapping = SetPointMapping.None
            };
            return setpoint;
        }
    }

    /// <summary>
    /// Holds TimeSpan day bounds alongside DateTime start and end values; it has no behavior.
    /// </summary>
    public class MemoryTimeSeriesSetpoint
    {
        public TimeSpan DayStart { get; set; }

        public TimeSpan DayEnd { get; set; }

        public DateTime SetpointStartTime { get; set; }

        public DateTime SetpointEndTime { get; set; }
    }
}
