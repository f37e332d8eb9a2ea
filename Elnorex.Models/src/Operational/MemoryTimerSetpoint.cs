/*
 * Holds an in-memory copy of a timer setpoint. It does not derive from Entity or implement
 * ISetpointTemplate, and its RuleDevices are MemoryRuleDeviceSetpoint items instead of RuleDevice.
 * It adds a DayNightOption and three public timing properties: BlueprintStartTime,
 * SetpointStartTime and SetpointEndTime. Generate builds one from a DeviceTimer by copying its
 * timing and output fields and marking the window as unplaced.
 */
using Elnorex.Models.Operational.Setpoint;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class MemoryTimerSetpoint
    {
        public MemoryTimerSetpoint()
        {
            this.RuleDevices = new List<MemoryRuleDeviceSetpoint>();
        }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public DateTime StartTimestamp { get; set; }

        public TimeSpan? SyncTime { get; set; }

        public TimeSpan Frequency { get; set; }

        public TimeSpan Duration { get; set; }

        /// <summary>
        /// Generate does not set this, so generated instances keep the enum's default value.
        /// </summary>
        public DayNightOption DayNightOption { get; set; }

        public byte? Throttle { get; set; }

        [MaxLength(128)]
        public string BacnetValue { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        public string GetMappingKey()
        {
            return $"{RelativeStartMinute}-{RelativeEndMinute}";
        }

        public int? BlueprintId { get; set; }

        public virtual Blueprint Blueprint { get; set; }

        public int? SetpointId { get; set; }

        public virtual SetpointTemplate Setpoint { get; set; }

        public int? DeviceTimerId { get; set; }

        public virtual DeviceTimer DeviceTimer { get; set; }

        public virtual ICollection<MemoryRuleDeviceSetpoint> RuleDevices { get; set; }

        /// <summary>
        /// Only BlueprintStartTime is nullable; SetpointStartTime and SetpointEndTime are
        /// DateTime.MinValue until assigned, and Generate sets none of the three.
        /// </summary>
        public DateTime? BlueprintStartTime { get; set; }
        public DateTime SetpointStartTime { get; set; }
        public DateTime SetpointEndTime { get; set; }

        /// <summary>
        /// Blueprint, setpoint and timer links are not copied, so BlueprintId, SetpointId and
        /// DeviceTimerId stay null. RelativeStartMinute of int.MinValue and RelativeEndMinute of
        /// int.MaxValue cover every minute, which gives the mapping key "-2147483648-2147483647".
        /// </summary>
        public static MemoryTimerSetpoint Generate(DeviceTimer rule)
        {
            return new MemoryTimerSetpoint
            {
                StartTime = rule.StartTime,
                EndTime = rule.EndTime,
                DosingRecipeId = rule.DosingRecipeId,
                CropSteeringProgramId = rule.CropSteeringProgramId,
                Throttle = rule.Throttle,
                BacnetValue = rule.BacnetValue,
                Frequency = rule.Frequency,
                Duration = rule.Duration,
                SyncTime = rule.SyncTime,
                RelativeStartMinute = int.MinValue,
                RelativeEndMinute = int.MaxValue,
                Category = BlueprintCategory.None,
                SetPointMapping = SetPointMapping.None,
                StartTimestamp = rule.StartTimestamp,
            };
        }
    }
}
