/*
 * Converts a crop steering program between its API request shape and the CropSteeringProgram
 * model, in both directions. ToCropSteeringProgram copies the scalar settings onto a new model and
 * attaches the rule group, sensor, rule devices and dosing recipe that the caller has already
 * looked up, so the id members of the request are not read there. FromCropSteeringProgram goes the
 * other way: it reduces related objects to their Guids and keeps only the rule devices, timers and
 * sensor triggers whose DeleteTimestamp is unset. It then fills the timer members according to the
 * program's CropSteeringType. The two static methods share no state and can be called in any
 * order.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api.CropSteeringAnalytics;

namespace Elnorex.Models.Api
{
    /// <summary>
    /// Carries every editable setting of a program; nullable members stay null when the model has
    /// no value, and the timer and trigger members are only filled when a timer based program is
    /// read back.
    /// </summary>
    public class CropSteeringProgramRequest
    {
        /// <summary>
        /// Null when the program has no sensor, because FromCropSteeringProgram reads it through a
        /// null-conditional access.
        /// </summary>
        public Guid? SensorId { get; set; }
        public Guid RuleGroupId { get; set; }
        public string Name { get; set; }
        public TimeSpan LightsOnTime { get; set; }
        public TimeSpan IrrigationEndTime { get; set; }
        public decimal RampUpTarget { get; set; }
        public decimal DryBackTarget { get; set; }
        public decimal AdditionalDryBack { get; set; }
        public decimal MaintenanceDryBack { get; set; }
        public int OnePercentShotSize { get; set; }
        public decimal RampUpShotSize { get; set; }
        public decimal RampUpShotInterval { get; set; }
        public bool IsActive { get; set; }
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
        public CSPSuggestionType PreferredNumericalAnalysisType
        {
            get;
            set;
        }
        public decimal? OnePercentShotVolume { get; set; }
        public int? OvernightDrybackFrequency { get; set; }
        public int? MaintenanceShotFrequency { get; set; }
        /// <summary>
        /// A new request starts at 1, but FromCropSteeringProgram overwrites this with whatever the
        /// model holds, so a request built from a model can carry a different value or none.
        /// </summary>
        public int? NumberOfEmitters { get; set; } = 1;
        public decimal? RampUpShotDryback { get; set; }
        public CropSteeringUnitOfMeasure TargetUnitOfMeasure { get; set; }
        public CSPCopilotLocks CopilotLocks { get; set; }
        /// <summary>
        /// Guids of the devices linked through live rule devices; ToCropSteeringProgram does not
        /// read this array and takes the resolved ruleDevices argument instead.
        /// </summary>
        public Guid[] Devices { get; set; }
        public Guid? DosingRecipeId { get; set; }

        public CropSteeringType CropSteeringType { get; set; }
        /// <summary>
        /// RampUpTimer, FlushTimer, MaintenanceTimer and both fail-safe triggers are set only for
        /// TimerBased programs, and CustomTimers only for CustomTimerBased ones; for any other type
        /// they stay null.
        /// </summary>
        public CropSteeringTimer RampUpTimer { get; set; }
        public CropSteeringTimer FlushTimer { get; set; }
        public CropSteeringTimer MaintenanceTimer { get; set; }
        public List<CropSteeringTimer> CustomTimers { get; set; }
        public CropSteeringSensorTrigger OvernightFailSafeTrigger { get; set; }
        public CropSteeringSensorTrigger FieldCapacityLockFailSafe { get; set; }

        public string EmailAddresses { get; set; }
        public bool SendAlerts { get; set; }

        /// <summary>
        /// Builds a new model by copying each scalar setting and then attaching the four related
        /// objects passed in, which are stored as given without checks, so null sensor or dosing
        /// recipe arguments leave those links empty. SensorId, RuleGroupId, Devices, DosingRecipeId
        /// and the timer and trigger members are not read by this method.
        /// </summary>
        public static CropSteeringProgram ToCropSteeringProgram(CropSteeringProgramRequest cropSteeringProgramRequest, Operational.RuleGroup ruleGroup, Operational.Sensor sensor, ICollection<RuleDevice> ruleDevices, Operational.DosingRecipe dosingRecipe)
        {
            var cropProgram = new CropSteeringProgram
            {
                Name = cropSteeringProgramRequest.Name,
                LightsOnTime = cropSteeringProgramRequest.LightsOnTime,
                IrrigationEndTime = cropSteeringProgramRequest.IrrigationEndTime,
                RampUpTarget = cropSteeringProgramRequest.RampUpTarget,
                DryBackTarget = cropSteeringProgramRequest.DryBackTarget,
                AdditionalDryBack = cropSteeringProgramRequest.AdditionalDryBack,
                MaintenanceDryBack = cropSteeringProgramRequest.MaintenanceDryBack,
                OnePercentShotSize = cropSteeringProgramRequest.OnePercentShotSize,
                RampUpShotSize = cropSteeringProgramRequest.RampUpShotSize,
                RampUpShotInterval = cropSteeringProgramRequest.RampUpShotInterval,
                IsActive = cropSteeringProgramRequest.IsActive,
                Advanced = cropSteeringProgramRequest.Advanced,
                Version = cropSteeringProgramRequest.Version,
                SubstrateContainer = cropSteeringProgramRequest.SubstrateContainer,
                DripperFlow = cropSteeringProgramRequest.DripperFlow,
                TargetEc = cropSteeringProgramRequest.TargetEc,
                FlushTime = cropSteeringProgramRequest.FlushTime,
                IrrigationBeginDelay = cropSteeringProgramRequest.IrrigationBeginDelay,
                CropSteeringMethod = cropSteeringProgramRequest.CropSteeringMethod,
                DisableMaintenance = cropSteeringProgramRequest.DisableMaintenance,
                NumericalAnalysis = cropSteeringProgramRequest.NumericalAnalysis,
                AutoApplyNumericalAnalysis = cropSteeringProgramRequest.AutoApplyNumericalAnalysis,
                OnePercentShotVolume = cropSteeringProgramRequest.OnePercentShotVolume,
                OvernightDrybackFrequency = cropSteeringProgramRequest.OvernightDrybackFrequency,
                MaintenanceShotFrequency = cropSteeringProgramRequest.MaintenanceShotFrequency,
                RampUpShotDryback = cropSteeringProgramRequest.RampUpShotDryback,
                CropSteeringType = cropSteeringProgramRequest.CropSteeringType,
                EmailAddresses = cropSteeringProgramRequest.EmailAddresses,
                SendAlerts = cropSteeringProgramRequest.SendAlerts,
                NumberOfEmitters = cropSteeringProgramRequest.NumberOfEmitters,
                PreferredNumericalAnalysisType = cropSteeringProgramRequest.PreferredNumericalAnalysisType,
                TargetUnitOfMeasure = cropSteeringProgramRequest.TargetUnitOfMeasure,
                CopilotLocks = cropSteeringProgramRequest.CopilotLocks,
                RuleGroup = ruleGroup,
                Sensor = sensor,
                RuleDevices = ruleDevices,
                DosingRecipe = dosingRecipe
            };

            return cropProgram;
        }

        /// <summary>
        /// Fills a fresh request from the model; the caller must have RuleGroup, RuleDevices with
        /// their Device, DeviceTimers and DeviceSensorTriggers available, since several of them are
        /// dereferenced without null checks.
        /// </summary>
        public static CropSteeringProgramRequest FromCropSteeringProgram(CropSteeringProgram cropSteeringProgram)
        {
            var cropSteeringProgramRequest = new CropSteeringProgramRequest();

            cropSteeringProgramRequest.SensorId = cropSteeringProgram.Sensor?.Guid;
            // RuleGroup is dereferenced directly, so a program without its rule group throws
            // NullReferenceException here, unlike Sensor and DosingRecipe which yield null ids.
            cropSteeringProgramRequest.RuleGroupId = cropSteeringProgram.RuleGroup.Guid;
            cropSteeringProgramRequest.Name = cropSteeringProgram.Name;
            cropSteeringProgramRequest.LightsOnTime = cropSteeringProgram.LightsOnTime;
            cropSteeringProgramRequest.IrrigationEndTime = cropSteeringProgram.IrrigationEndTime;
            cropSteeringProgramRequest.RampUpTarget = cropSteeringProgram.RampUpTarget;
            cropSteeringProgramRequest.DryBackTarget = cropSteeringProgram.DryBackTarget;
            cropSteeringProgramRequest.AdditionalDryBack = cropSteeringProgram.AdditionalDryBack;
            cropSteeringProgramRequest.MaintenanceDryBack = cropSteeringProgram.MaintenanceDryBack;
            cropSteeringProgramRequest.OnePercentShotSize = cropSteeringProgram.OnePercentShotSize;
            cropSteeringProgramRequest.RampUpShotSize = cropSteeringProgram.RampUpShotSize;
            cropSteeringProgramRequest.RampUpShotInterval = cropSteeringProgram.RampUpShotInterval;
            cropSteeringProgramRequest.DosingRecipeId = cropSteeringProgram.DosingRecipe?.Guid;
            cropSteeringProgramRequest.IsActive = cropSteeringProgram.IsActive;
            cropSteeringProgramRequest.Advanced = cropSteeringProgram.Advanced;
            cropSteeringProgramRequest.Version = cropSteeringProgram.Version;
            cropSteeringProgramRequest.SubstrateContainer = cropSteeringProgram.SubstrateContainer;
            cropSteeringProgramRequest.DripperFlow = cropSteeringProgram.DripperFlow;
            cropSteeringProgramRequest.TargetEc = cropSteeringProgram.TargetEc;
            cropSteeringProgramRequest.FlushTime = cropSteeringProgram.FlushTime;
            cropSteeringProgramRequest.IrrigationBeginDelay = cropSteeringProgram.IrrigationBeginDelay;
            cropSteeringProgramRequest.CropSteeringMethod = cropSteeringProgram.CropSteeringMethod;
            cropSteeringProgramRequest.DisableMaintenance = cropSteeringProgram.DisableMaintenance;
            cropSteeringProgramRequest.NumericalAnalysis = cropSteeringProgram.NumericalAnalysis;
            cropSteeringProgramRequest.AutoApplyNumericalAnalysis = cropSteeringProgram.AutoApplyNumericalAnalysis;
            cropSteeringProgramRequest.OnePercentShotVolume = cropSteeringProgram.OnePercentShotVolume;
            cropSteeringProgramRequest.OvernightDrybackFrequency = cropSteeringProgram.OvernightDrybackFrequency;
            cropSteeringProgramRequest.MaintenanceShotFrequency = cropSteeringProgram.MaintenanceShotFrequency;
            cropSteeringProgramRequest.RampUpShotDryback = cropSteeringProgram.RampUpShotDryback;
            cropSteeringProgramRequest.NumberOfEmitters = cropSteeringProgram.NumberOfEmitters;
            cropSteeringProgramRequest.PreferredNumericalAnalysisType = cropSteeringProgram.PreferredNumericalAnalysisType;
            cropSteeringProgramRequest.TargetUnitOfMeasure = cropSteeringProgram.TargetUnitOfMeasure;
            cropSteeringProgramRequest.CopilotLocks = cropSteeringProgram.CopilotLocks;
            // Soft-deleted rule devices are dropped and the rest keep the order of RuleDevices;
            // for example three rule devices with one deleted give an array of two Guids.
            cropSteeringProgramRequest.Devices = cropSteeringProgram.RuleDevices.Where(g => !g.DeleteTimestamp.HasValue).Select(g => g.Device.Guid).ToArray();
            cropSteeringProgramRequest.EmailAddresses = cropSteeringProgram.EmailAddresses ?? null;
            cropSteeringProgramRequest.SendAlerts = cropSteeringProgram.SendAlerts;

            // The model's type can be null; in that case the request keeps
            // default(CropSteeringType), the enum's zero value, rather than null.
            if (cropSteeringProgram.CropSteeringType != null)
            {
                cropSteeringProgramRequest.CropSteeringType = (CropSteeringType)cropSteeringProgram.CropSteeringType;
            }

            // Each fixed timer is found by a live DeviceTimer whose DisplayName contains the
            // matching suffix constant, using the case-sensitive ordinal test of string.Contains.
            if (cropSteeringProgram.CropSteeringType == CropSteeringType.TimerBased)
            {
                // SingleOrDefault returns null when nothing matches, leaving the request member
                // null, but throws InvalidOperationException when two live timers contain the same
                // suffix; a live timer with a null DisplayName would throw NullReferenceException.
                var rampUpTimer = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.RampUpSuffix)).SingleOrDefault();
                if (rampUpTimer != null)
                {
                    cropSteeringProgramRequest.RampUpTimer = CropSteeringTimer.FromDeviceTimer(rampUpTimer);
                }
                var flushTimer = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.FlushSuffix)).SingleOrDefault();
                if (flushTimer != null)
                {
                    cropSteeringProgramRequest.FlushTimer = CropSteeringTimer.FromDeviceTimer(flushTimer);
                }
                var maintenanceTimer = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.MaintenanceSuffix)).SingleOrDefault();
                if (maintenanceTimer != null)
                {
                    cropSteeringProgramRequest.MaintenanceTimer = CropSteeringTimer.FromDeviceTimer(maintenanceTimer);
                }
                // Fail-safe triggers are looked up the same way in DeviceSensorTriggers; a name
                // containing both fail-safe suffixes would be returned by both lookups and feed
                // both members.
                var overnightFailSafeTrigger = cropSteeringProgram.DeviceSensorTriggers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.OvernightFailSafeSuffix)).SingleOrDefault();
                if (overnightFailSafeTrigger != null)
                {
                    cropSteeringProgramRequest.OvernightFailSafeTrigger = CropSteeringSensorTrigger.FromDeviceSensorTrigger(overnightFailSafeTrigger);
                }
                var fieldCapacityLockFailSafeTrigger = cropSteeringProgram.DeviceSensorTriggers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.FieldCapacityLockFailSafeSuffix)).SingleOrDefault();
                if (fieldCapacityLockFailSafeTrigger != null)
                {
                    cropSteeringProgramRequest.FieldCapacityLockFailSafe = CropSteeringSensorTrigger.FromDeviceSensorTrigger(fieldCapacityLockFailSafeTrigger);
                }
            }
            // Custom timer programs take every live timer regardless of its name, in the order
            // DeviceTimers enumerates them; the two type checks exclude each other, so only one
            // set of timer members is ever filled.
            if (cropSteeringProgram.CropSteeringType == CropSteeringType.CustomTimerBased)
            {
                // The list is created before the loop, so a custom program with no live timers
                // reports an empty list rather than null.
                cropSteeringProgramRequest.CustomTimers = new List<CropSteeringTimer>();

                foreach(var timer in cropSteeringProgram.DeviceTimers.Where(d => d.DeleteTimestamp == null))
                {
                    cropSteeringProgramRequest.CustomTimers.Add(CropSteeringTimer.FromDeviceTimer(timer));
                }
            }

            // Returns the request even when no timer or trigger was found, in which case those
            // members remain null.
            return cropSteeringProgramRequest;
        }
    }
}
