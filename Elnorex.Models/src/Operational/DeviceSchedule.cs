/*
 * Models a time-window rule in a RuleGroup that drives at most one device directly through
 * DeviceId, plus any number of extra RuleDevice links. GetRuleDevices merges the two sources,
 * turning the direct device into a RuleDevice built by GetEmbeddedRuleDevice. IsDeleted and
 * IsRuleActive apply the soft-delete and active flags of the schedule, its group, and the group's
 * container or folder. The setpoint members compare, normalize and look up the schedule's setpoint
 * option and its Setpoints list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class DeviceSchedule : ApiEntity
    {
        public DeviceSchedule()
        {
            this.ModuleGroupRules = new List<ModuleGroupRule>();
            this.RuleDevices = new List<RuleDevice>();
            this.Setpoints = new List<DeviceScheduleSetpoint>();
        }

        public int RuleGroupId { get; set; }

        public int? DeviceId { get; set; }

        public int? DosingRecipeId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public DayOfWeek DaysOfWeek { get; set; }

        public TimeSpan StartTime { get; set; }

        public TimeSpan EndTime { get; set; }

        public byte? Throttle { get; set; }

        public int? ThrottleFadeIn { get; set; }

        public int? ThrottleFadeOut { get; set; }

        public bool IsActive { get; set; }

        public string DisplayName { get; set; }

        public string BacnetValue { get; set; }

        public SetpointVariables? SetpointOption { get; set; }

        public SetpointVariables? DeviceSetpointOption { get; set; }

        public decimal? DeviceSetPointOffset { get; set; }

        public virtual Device Device { get; set; }

        public virtual DosingRecipe DosingRecipe { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public virtual ICollection<ModuleGroupRule> ModuleGroupRules { get; set; }

        public virtual RuleGroup RuleGroup { get; set; }

        public virtual CropSteeringProgram CropSteeringProgram { get; set; }

        public virtual ICollection<DeviceScheduleSetpoint> Setpoints { get; set; }

        public int? ProgramId { get; set; }

        public virtual SetpointPrograms.ScheduleProgram Program { get; set; }

        /// <summary>
        /// Uses null-conditional access, so a schedule whose RuleGroup is not loaded counts as not
        /// deleted unless its own DeleteTimestamp is set.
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
        /// Needs IsActive, no DeleteTimestamp on the schedule or its group, an active group, and no
        /// DeleteTimestamp on the group's folder; a missing folder counts as live. Container
        /// deletion is not checked here, unlike in IsDeleted. RuleGroup is dereferenced without a
        /// null check once IsActive holds and the schedule is not deleted.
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
        /// Returns true only when HasSetpoint reports a setpoint for the current option and the
        /// incoming value is null or None. For example, current X with incoming null gives true,
        /// but incoming X or any other non-None value gives false.
        /// </summary>
        public bool HasSetPointBeenRemoved(SetpointVariables? incomming)
        {
            if (!SetpointOption.HasSetpoint())
            {
                return false;
            }
            if (SetpointOption == null && incomming == null)
            {
                return false;
            }
            if (SetpointOption != null && incomming != null && SetpointOption == incomming)
            {
                return false;
            }

            if (SetpointOption.HasSetpoint())
            {
                if (incomming == null || incomming == SetpointVariables.None)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the first live setpoint that has neither a BlueprintId nor a Setpoint, or null
        /// if there is none.
        /// </summary>
        public DeviceScheduleSetpoint GetShadowSetPoint()
        {
            return this.Setpoints.FirstOrDefault(x => x.BlueprintId == null && x.Setpoint == null && x.DeleteTimestamp == null);
        }

        /// <summary>
        /// Folds None into null so callers have one value meaning no setpoint.
        /// </summary>
        public SetpointVariables? MappedSetpointOption
        {
            get
            {
                //  Checking for null, 0, SetpointVariables.None
                if (SetpointOption == null || SetpointOption == SetpointVariables.None)
                {
                    return null;
                }
                else
                {
                    return SetpointOption.Value;
                }
            }
        }

        /// <summary>
        /// Builds a new RuleDevice from the schedule's own fields on every call and does not add it
        /// to RuleDevices. DeviceId.Value throws InvalidOperationException when DeviceId is null,
        /// so callers check DeviceId first, as GetRuleDevices does.
        /// </summary>
        public RuleDevice GetEmbeddedRuleDevice()
        {
            return new Models.Operational.RuleDevice 
            { 
                ScheduleId = this.Id, 
                DeviceId = this.DeviceId.Value, 
                Throttle = this.Throttle, 
                BacnetValue = this.BacnetValue, 
                IsDeviceOverride = false,
                SetPointOptions = this.DeviceSetpointOption,
                SetPointOffset = this.DeviceSetPointOffset,
                Device = this.Device,
                DeviceSchedule = this,
                CropSteeringProgramId = this.CropSteeringProgramId,
                CropSteeringProgram = this.CropSteeringProgram
            };
        }

        /// <summary>
        /// A deferred iterator that yields the embedded device first, when DeviceId is set, and
        /// then each stored RuleDevice. It yields nothing when there is no DeviceId and the
        /// collection is empty. Each enumeration creates a fresh embedded instance.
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
