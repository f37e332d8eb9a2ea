/*
 * Holds the settings of one crop steering program together with its sensor, rule group, dosing
 * recipe, daily setpoint schedule, and the device rules, timers, schedules, triggers and alerts
 * tied to it. Two computed members read those links. IsDeleted walks from the program to its
 * RuleGroup and then to that group's Container. NeedsMultiControllerRules walks each undeleted
 * RuleDevice through its Device and Module to a Container, drops deleted and shared-controller
 * devices, and counts the distinct containers left.
 */
using Elnorex.Models.Api.CropSteeringAnalytics;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public class CropSteeringProgram : ApiEntity
    {
        /// <summary>
        /// These fixed label texts are static readonly fields rather than const, so callers read
        /// the current value at run time instead of a copy compiled into them.
        /// </summary>
        public static readonly string RampUpSuffix = "Ramp Up";
        public static readonly string MaintenanceSuffix = "Maintenance";
        public static readonly string FlushSuffix = "Flush";
        public static readonly string OvernightFailSafeSuffix = "Overnight Fail-Safe";
        public static readonly string FieldCapacityLockFailSafeSuffix = "FC Lock Fail-Safe";
        public static readonly string RecycleTimerSuffix = "Recycle Timer";
        public static readonly string OneOffTimerSuffix = "One-Off Timer";

        /// <summary>
        /// Starts the five collections as empty lists, so NeedsMultiControllerRules can enumerate
        /// RuleDevices on a new program: with no rule devices it counts zero containers and returns
        /// false. Sensor, RuleGroup, DosingRecipe and SetpointScheduleDaily stay null until they
        /// are set.
        /// </summary>
        public CropSteeringProgram()
        {
            RuleDevices = new List<RuleDevice>();
            DeviceTimers = new List<DeviceTimer>();
            DeviceSchedules = new List<DeviceSchedule>();
            DeviceSensorTriggers = new List<DeviceSensorTrigger>();
            SensorAlerts = new List<SensorAlert>();
        }

        /// <summary>
        /// [Required] rejects a Name that is null, empty or only whitespace.
        /// </summary>
        [Required]
        public string Name { get; set; }
        public int? SensorId { get; set; }
        /// <summary>
        /// On this and the other non-nullable value types below, [Required] is met by the default
        /// value (0, TimeSpan.Zero, false), so it does not reject an unset one. Name is the only
        /// required member here that can fail it.
        /// </summary>
        [Required]
        public int RuleGroupId { get; set; }
        [Required]
        public TimeSpan LightsOnTime { get; set; }
        public TimeSpan? IrrigationStartTime { get; set; }
        [Required]
        public TimeSpan IrrigationEndTime { get; set; }
        [Required]
        public decimal RampUpTarget { get; set; }
        [Required]
        public decimal DryBackTarget { get; set; }
        [Required]
        public decimal AdditionalDryBack { get; set; }
        public int? RampUpWindow { get; set; }
        [Required]
        public decimal MaintenanceDryBack { get; set; }
        [Required]
        public int OnePercentShotSize { get; set; }
        [Required]
        public decimal RampUpShotSize { get; set; }
        [Required]
        public decimal RampUpShotInterval { get; set; }
        [Required]
        public bool IsActive { get; set; }
        public bool AutoAdjustRules { get; set; }
        public int? DosingRecipeId { get; set; }
        public bool? Advanced { get; set; }
        public decimal? Version { get; set; }
        public SubstrateContainer? SubstrateContainer { get; set; }
        public decimal? DripperFlow { get; set; }
        public decimal? TargetEc { get; set; }
        public int? FlushTime { get; set; }
        public int? IrrigationBeginDelay { get; set; }
        public CropSteeringMethod? CropSteeringMethod { get; set; }
        public bool DisableMaintenance { get; set; }
        public bool NumericalAnalysis { get; set; }
        public bool AutoApplyNumericalAnalysis { get; set; }
        public decimal? OnePercentShotVolume { get; set; }
        public int? OvernightDrybackFrequency { get; set; }
        public int? MaintenanceShotFrequency { get; set; }
        public decimal? RampUpShotDryback { get; set; }
        /// <summary>
        /// Null when no type is chosen. CropSteeringType.ToDescription gives an empty string for
        /// any value outside its three members, such as the default 0.
        /// </summary>
        public CropSteeringType? CropSteeringType { get; set; }
        public string EmailAddresses { get; set; }
        public bool SendAlerts { get; set; }
        public int? NumberOfEmitters { get; set; }
        public CSPSuggestionType PreferredNumericalAnalysisType { get; set; }
        public CropSteeringUnitOfMeasure TargetUnitOfMeasure { get; set; }
        /// <summary>
        /// A combination of CSPCopilotLocks bits. ToDescription spaces out only single P1Interval,
        /// P1Quantity or EcSteering values. FieldCapacity alone and any combination fall back to
        /// the enum's ToString; for example, P1Quantity | EcSteering gives "P1Quantity,
        /// EcSteering".
        /// </summary>
        public CSPCopilotLocks CopilotLocks { get; set; }
        public int? SetpointScheduleDailyId { get; set; }

        /// <summary>
        /// A program is considered deleted if it has a delete timestamp
        /// or if it's attached to a deleted rule group or container.
        /// </summary>
        /// <returns>True of this program is considered deleted, false otherwise</returns>
        public bool IsDeleted => DeleteTimestamp.HasValue
            || RuleGroup?.DeleteTimestamp.HasValue == true
            || RuleGroup?.Container?.DeleteTimestamp.HasValue == true;

        /// <summary>
        /// Limitation: a crop steering program is intended to steer devices belonging to one controller only.
        /// Returns true when the program's active, non-shared devices are spread over more than one controller.
        /// </summary>
        public bool NeedsMultiControllerRules() => RuleDevices
            .Where(rd => !rd.DeleteTimestamp.HasValue)
            .Select(rd => rd.Device)
            .Where(d => (!d.IsShared || !d.Module.Container.IsSharedController)
                && !d.DeleteTimestamp.HasValue
                && !d.Module.DeleteTimestamp.HasValue
                && !d.Module.Container.DeleteTimestamp.HasValue)
            .ToList()
            .GroupBy(d => new { d.Module.Container })
            .Count() > 1;

        public virtual Sensor Sensor { get; set; }
        /// <summary>
        /// When RuleGroup is null, the ?. chains in IsDeleted give null, and null == true is false,
        /// so only the program's own DeleteTimestamp decides.
        /// </summary>
        public virtual RuleGroup RuleGroup { get; set; }
        public virtual DosingRecipe DosingRecipe { get; set; }
        /// <summary>
        /// NeedsMultiControllerRules reads each undeleted RuleDevice's Device, Module and Container
        /// without null checks, so these must be set. For example, devices on containers A, A and B
        /// form two groups, so the result is true.
        /// </summary>
        public virtual ICollection<RuleDevice> RuleDevices { get; set; }
        public virtual ICollection<DeviceTimer> DeviceTimers { get; set; }
        public virtual ICollection<DeviceSchedule> DeviceSchedules { get; set; }
        public virtual ICollection<DeviceSensorTrigger> DeviceSensorTriggers { get; set; }
        public virtual ICollection<SensorAlert> SensorAlerts { get; set; }
        public virtual SetpointScheduleDaily SetpointScheduleDaily { get; set; }
    }
}
