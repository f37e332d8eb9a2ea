/*
 * Models a rule that fires when a sensor reading crosses Value and resets at ResetThreshold,
 * within a RuleGroup. It drives an optional direct device plus extra RuleDevice links, merged by
 * GetRuleDevices as in the schedule and timer rules. The setpoint helpers convert between the
 * stored Value and ResetThreshold pair and a setpoint with a deadband and an offset. SetSetPoint
 * adds SetPointOffset, CalculateSetPointValues subtracts the offset, and
 * CalculateValueFromSetPoint adds it back, so values round-trip through them. IsRuleActive also
 * requires a loaded, live sensor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class DeviceSensorTrigger : ApiEntity
    {
        public DeviceSensorTrigger()
        {
            this.ModuleGroupRules = new List<ModuleGroupRule>();
            this.RuleDevices = new List<RuleDevice>();
            this.Setpoints = new List<DeviceSensorTriggerSetpoint>();
        }

        public int RuleGroupId { get; set; }

        public int? DeviceId { get; set; }

        public int? DosingRecipeId { get; set; }

        public int SensorId { get; set; }

        public int? CropSteeringProgramId { get; set; }

        public DayNightOption DayNightOption { get; set; }

        public ComparisonType ComparisonType { get; set; }

        public decimal Value { get; set; }

        public decimal ResetThreshold { get; set; }

        /// <summary>
        /// Half the gap between trigger and reset, never negative. For example, Value 80 and
        /// ResetThreshold 76 give 2.
        /// </summary>
        public decimal Deadband
        {
            get
            {
                return Math.Abs(this.Value - this.ResetThreshold) / 2;
            }
        }

        public byte? Throttle { get; set; }

        public string BacnetValue { get; set; }

        public TimeSpan? MinimumDuration { get; set; }

        public TimeSpan? MinRunDuration { get; set; }

        public TimeSpan? MaxRunDuration { get; set; }

        public bool? MaxRunForceOff { get; set; }

        public TimeSpan? StartTime { get; set; }

        public TimeSpan? EndTime { get; set; }

        public byte? WaitForState { get; set; }

        public byte? OnResetState { get; set; }

        public byte? OnEndTimeState { get; set; }

        public TimeSpan? Frequency { get; set; }

        public TimeSpan? Duration { get; set; }

        public bool IsOverride { get; set; }

        public bool IsActive { get; set; }

        public bool IsProportionalControl { get; set; }

        public byte? PropControlStartingThrottle { get; set; }

        public TimeSpan? PropControlRefreshRate { get; set; }

        public bool IsAdaptiveLightDimming { get; set; }

        public string DisplayName { get; set; }

        public SetpointVariables? SetpointOption { get; set; }

        public decimal SetPointOffset { get; set; }

        public virtual Device Device { get; set; }

        public virtual DosingRecipe DosingRecipe { get; set; }

        public virtual ICollection<RuleDevice> RuleDevices { get; set; }

        public virtual ICollection<ModuleGroupRule> ModuleGroupRules { get; set; }

        public virtual Sensor Sensor { get; set; }

        public virtual RuleGroup RuleGroup { get; set; }

        public virtual CropSteeringProgram CropSteeringProgram { get; set; }

        public virtual ICollection<DeviceSensorTriggerSetpoint> Setpoints { get; set; }

        public int? ProgramId { get; set; }

        public virtual SetpointPrograms.SensorTriggerProgram Program { get; set; }

        public bool IsDeleted
        {
            get
            {
                return DeleteTimestamp.HasValue ||
                    RuleGroup?.DeleteTimestamp != null
                    || RuleGroup?.Container?.DeleteTimestamp != null;
            }
        }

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
        /// Adds sensor checks to the usual rule checks: Sensor must be loaded and not deleted, and
        /// its ParticleSensor must be nonzero. These run first, so Sensor is dereferenced even for
        /// a rule that is later found to be deleted.
        /// </summary>
        public bool IsRuleActive()
        {
            if (IsActive && !this.Sensor.IsDeleted() && this.Sensor.ParticleSensor != 0)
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
        /// Moves the Value and ResetThreshold pair to centre on value plus SetPointOffset while
        /// keeping their signed half-gap. For example, with IsLessThan, Value 18, Reset 22, offset
        /// 1 and value 25: the setpoint is 26 and the half-gap is 2, so Reset becomes 28 and Value
        /// becomes 24. For any other comparison, Value 80, Reset 76, offset 0 and value 70 give
        /// Reset 68 and Value 72.
        /// </summary>
        public void SetSetPoint(decimal value)
        {
            decimal deadBand = 0;
            var setPoint = value + this.SetPointOffset;
            if(this.ComparisonType == ComparisonType.IsLessThan)
            {
                deadBand = (this.ResetThreshold - this.Value) / 2;
                this.ResetThreshold = setPoint + deadBand;
                this.Value = setPoint - deadBand;
            }
            else
            {
                deadBand = (this.Value - this.ResetThreshold) / 2;
                this.ResetThreshold = setPoint - deadBand;
                this.Value = setPoint + deadBand;
            }
            
        }

        /// <summary>
        /// Returns Item1 as stop and Item2 as restart. For IsLessThan, setpoint 20, deadband 2 and
        /// offset 1 give stop 19 and restart 23. Every other ComparisonType mirrors this, giving
        /// stop 23 and restart 19.
        /// </summary>
        public static Tuple<decimal,decimal> CalculateValueFromSetPoint(ComparisonType comparisonType, decimal setpoint, decimal deadband,decimal offset)
        {
            decimal stop = 0;
            decimal restart = 0;
            if (comparisonType == ComparisonType.IsLessThan)
            {
                stop = setpoint - deadband + offset;
                restart = setpoint + deadband + offset;
            }
            else
            {
                stop = setpoint + deadband + offset;
                restart = setpoint - deadband + offset;
            }
            return new Tuple<decimal, decimal>(stop, restart);
        }

        /// <summary>
        /// Reverses the conversion: Item1 is the midpoint minus the offset and Item2 is the
        /// absolute half-gap. For example, value 19, reset 23 and offset 1 give setpoint 20 and
        /// deadband 2. A null offset counts as 0. A null value or reset gives (0, 0), and equal
        /// values give (value minus offset, 0).
        /// </summary>
        public static Tuple<decimal, decimal> CalculateSetPointValues(decimal? value, decimal? reset, decimal? offset)
        {
            decimal setPoint = 0;
            decimal deadBand = 0;
            if(!offset.HasValue)
            {
                offset = 0;
            }
            if(value.HasValue && reset.HasValue)
            {
                if(value!=reset)
                {
                    setPoint = ((value.Value + reset.Value) / 2) - offset.Value;
                    deadBand = Math.Abs((value.Value - reset.Value) / 2);
                }
                else
                {
                    setPoint = value.Value - offset.Value;
                }
            }
            return new Tuple<decimal, decimal>(setPoint, deadBand);
        }

        /// <summary>
        /// Same lookup as the schedule's: the first live setpoint with no BlueprintId and no
        /// Setpoint, or null.
        /// </summary>
        public DeviceSensorTriggerSetpoint GetShadowSetPoint()
        {
            return this.Setpoints.FirstOrDefault(x => x.BlueprintId == null && x.Setpoint == null && x.DeleteTimestamp == null);
        }

        /// <summary>
        /// Like the schedule version, throws when DeviceId is null. It copies the throttle, BACnet
        /// value and crop-steering link but no setpoint fields.
        /// </summary>
        public RuleDevice GetEmbeddedRuleDevice()
        {
            return new Models.Operational.RuleDevice
            {
                SensorTriggerId = this.Id,
                DeviceId = this.DeviceId.Value,
                Throttle = this.Throttle,
                BacnetValue = this.BacnetValue,
                IsDeviceOverride = false,
                Device = this.Device,
                DeviceSensorTrigger = this,
                CropSteeringProgramId = this.CropSteeringProgramId,
                CropSteeringProgram = this.CropSteeringProgram
            };
        }

        /// <summary>
        /// Deferred: the embedded device first when DeviceId is set, then the stored links, with a
        /// new embedded instance per enumeration.
        /// </summary>
        public IEnumerable<RuleDevice> GetRuleDevices()
        {
            if (this.DeviceId.HasValue)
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
