/*
 * Models a repeating timer rule in a RuleGroup, built on the same pattern as the schedule and
 * sensor-trigger rules. It drives an optional direct device through DeviceId plus extra RuleDevice
 * links, which GetRuleDevices merges. IsDeleted and IsRuleActive apply the soft-delete and active
 * flags of the timer, its group, and the group's container or folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class DeviceTimer : ApiEntity
    {
        public DeviceTimer()
        {
            this.ModuleGroupRules = new List<ModuleGroupRule>();
            this.RuleDevices = new List<RuleDevice>();
            this.Setpoints = new List<DeviceTimerSetpoint>();
        }

        public int RuleGroupId { get; set; }

        public int? DeviceId { get; set; }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public DayNightOption DayNightOption { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public DateTime StartTimestamp { get; set; }

        public TimeSpan? SyncTime { get; set; }

        public TimeSpan Frequency { get; set; }

        public TimeSpan Duration { get; set; }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public bool IsActive { get; set; }

        public string DisplayName { get; set; }

        public SetpointVariables? SetpointOption { get; set; }

        public virtual Device Device { get; set; }

        public virtual DosingRecipe DosingRecipe { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public virtual ICollection<ModuleGroupRule> ModuleGroupRules { get; set; }

        public virtual RuleGroup RuleGroup { get; set; }

        public virtual CropSteeringProgram CropSteeringProgram { get; set; }

        public virtual ICollection<DeviceTimerSetpoint> Setpoints { get; set; }

        public int? ProgramId { get; set; }

        public virtual SetpointPrograms.TimerProgram Program { get; set; }

        /// <summary>
        /// Null-conditional, so a timer whose RuleGroup is not loaded counts as deleted only by its
        /// own DeleteTimestamp.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                return DeleteTimestamp.HasValue ||
                    RuleGroup?.DeleteTimestamp != null
                    || RuleGroup?.Container?.DeleteTimestamp != null;
            }
        }

        /// <summary>
        /// Needs IsActive, no DeleteTimestamp on the timer or its group, an active group, and a
        /// folder without a DeleteTimestamp; a missing folder counts as live. RuleGroup must be
        /// loaded once IsActive holds and the timer has no DeleteTimestamp.
        /// </summary>
        public bool IsRuleActive()
        {
            if (IsActive)
            {
                if (!DeleteTimestamp.HasValue && RuleGroup.IsActive)
                {
                    if (!RuleGroup.DeleteTimestamp.HasValue)
                    {
                        return RuleGroup.RuleGroupFolder?.DeleteTimestamp == null;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new RuleDevice tied to this timer on each call and does not store it.
        /// DeviceId.Value throws InvalidOperationException when DeviceId is null.
        /// </summary>
        public RuleDevice GetEmbeddedRuleDevice()
        {
            return new Models.Operational.RuleDevice
            {
                TimerId = this.Id,
                DeviceId = this.DeviceId.Value,
                Throttle = this.Throttle,
                BacnetValue = this.BacnetValue,
                IsDeviceOverride = false,
                Device = this.Device,
                DeviceTimer = this,
                CropSteeringProgramId = this.CropSteeringProgramId,
                CropSteeringProgram = this.CropSteeringProgram
            };
        }

        /// <summary>
        /// A deferred iterator: the embedded device first when DeviceId is set, then each stored
        /// RuleDevice. It yields an empty sequence when neither source exists.
        /// </summary>
        public IEnumerable<RuleDevice> GetRuleDevices()
        {
            if (DeviceId.HasValue)
            {
                yield return GetEmbeddedRuleDevice();
            }

            if (RuleDevices != null && RuleDevices.Any())
            {
                foreach (var other in RuleDevices)
                {
                    yield return other;
                }
            }
        }
    }
}
