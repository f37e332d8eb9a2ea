/*
 * Holds the settings of a sensor-triggered device action as one setpoint row, and links it to a
 * Blueprint, a SetpointTemplate, a DeviceSensorTrigger and its RuleDevices. Generate copies the
 * operating fields from a DeviceSensorTrigger and marks the copy as unplaced: its relative minutes
 * span the full int range, and its category and mapping are None. Three private DateTime fields
 * carry timing that is not exposed as properties. Callers store them with SetBlueprintDateTime and
 * SetTimeRange and read them back with GetBlueDateTime and GetTimeRange. They stay at
 * default(DateTime) until set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class DeviceSensorTriggerSetpoint : Entity, ISetpointTemplate
    {
        public DeviceSensorTriggerSetpoint()
        {
            // RuleDevices starts as an empty list, so callers can add to a new instance without a
            // null check.
            RuleDevices = new List<RuleDevice>();
        }

        private DateTime _blueprintStartTime;
        private DateTime _starTime;
        private DateTime _endTime;

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public decimal Value { get; set; }

        public decimal ResetThreshold { get; set; }

        public byte? Throttle { get; set; }

        [MaxLength(128)]
        public string BacnetValue { get; set; }

        public TimeSpan? MinimumDuration { get; set; }

        public TimeSpan? MinRunDuration { get; set; }

        public TimeSpan? MaxRunDuration { get; set; }

        public TimeSpan? Frequency { get; set; }

        public TimeSpan? Duration { get; set; }

        public byte? PropControlStartingThrottle { get; set; }

        public TimeSpan? PropControlRefreshRate { get; set; }

        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        /// <summary>
        /// Builds the key from the relative minute window, e.g. a start of 60 and an end of 180
        /// give "60-180", so setpoints with the same window get the same key.
        /// </summary>
        public string GetMappingKey()
        {
            return $"{RelativeStartMinute}-{RelativeEndMinute}";
        }

        public int? BlueprintId { get; set; }

        public virtual Blueprint Blueprint { get; set; }

        public int? SetpointId { get; set; }

        public virtual SetpointTemplate Setpoint { get; set; }

        public int? DeviceSensorTriggerId { get; set; }

        public virtual DeviceSensorTrigger DeviceSensorTrigger { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public DateTime GetBlueDateTime()
        {
            return _blueprintStartTime;
        }

        public void SetBlueprintDateTime(DateTime dateTime)
        {
            _blueprintStartTime = dateTime;
        }

        /// <summary>
        /// Returns both bounds as last passed to SetTimeRange; before any call, both are
        /// DateTime.MinValue.
        /// </summary>
        public Tuple<DateTime, DateTime> GetTimeRange()
        {
            return Tuple.Create(_starTime, _endTime);
        }

        public void SetTimeRange(DateTime start, DateTime end)
        {
            _starTime = start;
            _endTime = end;
        }

        /// <summary>
        /// Identity and link fields are not copied, so BlueprintId, SetpointId and
        /// DeviceSensorTriggerId stay null on the result and RuleDevices stays empty.
        /// </summary>
        public static DeviceSensorTriggerSetpoint Generate(DeviceSensorTrigger rule)
        {
            // int.MinValue and int.MaxValue make the window cover every possible minute, so
            // GetMappingKey on the result returns "-2147483648-2147483647".
            return new DeviceSensorTriggerSetpoint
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
                RelativeStartMinute = int.MinValue,
                RelativeEndMinute = int.MaxValue,
                Category = BlueprintCategory.None,
                SetPointMapping = SetPointMapping.None,
            };
        }
    }
}
