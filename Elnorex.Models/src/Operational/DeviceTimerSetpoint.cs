/*
 * Stores a timer-driven device action as a setpoint row: a start timestamp, an optional sync time
 * and a required Frequency and Duration, with links to a Blueprint, a SetpointTemplate, a
 * DeviceTimer and its RuleDevices. Unlike the sensor trigger setpoint, it has no Generate factory
 * and no private timing fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Operational
{
    public class DeviceTimerSetpoint : Entity, ISetpointTemplate
    {
        public DeviceTimerSetpoint()
        {
            this.RuleDevices = new List<RuleDevice>();
        }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public DateTime StartTimestamp { get; set; }

        public TimeSpan? SyncTime { get; set; }

        /// <summary>
        /// Frequency and Duration are not nullable here, so they are TimeSpan.Zero until assigned.
        /// </summary>
        public TimeSpan Frequency { get; set; }

        public TimeSpan Duration { get; set; }

        public byte? Throttle { get; set; }

        [MaxLength(128)]
        public string BacnetValue { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public int RelativeStartMinute { get; set; }

        public int RelativeEndMinute { get; set; }

        public BlueprintCategory Category { get; set; }

        public SetPointMapping SetPointMapping { get; set; }

        /// <summary>
        /// The key joins the relative minute window, e.g. 0 and 720 give "0-720".
        /// </summary>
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

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }
    }
}
