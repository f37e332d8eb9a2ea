/*
 * Builds the API form of a crop steering program, either from a stored program entity or from an
 * incoming request, so both paths give the same response type. Both factories first copy the
 * shared settings, then fill the timer and trigger properties according to CropSteeringType.
 * TimerBased fills the fixed ramp-up, flush, maintenance and two fail-safe slots. CustomTimerBased
 * fills CustomTimers, and any other type leaves all of these properties null. The entity path
 * converts nested rows through CropSteeringTimer.FromDeviceTimer and
 * CropSteeringSensorTrigger.FromDeviceSensorTrigger and skips soft-deleted rows, while the request
 * path reuses the request's own objects.
 */
using Elnorex.Models.Operational;
using System;
using System.Collections.Generic;
using System.Linq;
using Elnorex.Models.Api.CropSteeringAnalytics;

namespace Elnorex.Models.Api
{
    public class CropSteeringProgramResponse
    {
        /// <summary>
        /// Maps a stored program. The caller must pass a non-null program. DeviceTimers and
        /// DeviceSensorTriggers are enumerated here when the type needs them. RuleDevices is
        /// enumerated later, whenever Devices is read, and each rule device's Device must then be
        /// present.
        /// </summary>
        public static CropSteeringProgramResponse FromCropSteeringProgram(CropSteeringProgram cropSteeringProgram)
        {
            // A missing rule group becomes Guid.Empty because RuleGroupId is not nullable. A null
            // NumberOfEmitters becomes 1. An empty EmailAddresses string becomes null, so clients
            // see a single form for "no addresses". Devices is a deferred LINQ query, so it is
            // evaluated each time it is enumerated, not here. It leaves out rule devices that
            // carry a DeleteTimestamp.
            var response = new CropSteeringProgramResponse
            {
                Id = cropSteeringProgram.Guid,
                SensorId = cropSteeringProgram.Sensor?.Guid,
                RuleGroupId = cropSteeringProgram.RuleGroup?.Guid ?? Guid.Empty,
                Name = cropSteeringProgram.Name,
                LightsOnTime = cropSteeringProgram.LightsOnTime,
                IrrigationEndTime = cropSteeringProgram.IrrigationEndTime,
                RampUpTarget = cropSteeringProgram.RampUpTarget,
                DryBackTarget = cropSteeringProgram.DryBackTarget,
                AdditionalDryBack = cropSteeringProgram.AdditionalDryBack,
                MaintenanceDryBack = cropSteeringProgram.MaintenanceDryBack,
                OnePercentShotSize = cropSteeringProgram.OnePercentShotSize,
                RampUpShotSize = cropSteeringProgram.RampUpShotSize,
                RampUpShotInterval = cropSteeringProgram.RampUpShotInterval,
                DosingRecipeId = cropSteeringProgram.DosingRecipe?.Guid,
                IsActive = cropSteeringProgram.IsActive,
                Advanced = cropSteeringProgram.Advanced,
                Version = cropSteeringProgram.Version,
                SubstrateContainer = cropSteeringProgram.SubstrateContainer,
                DripperFlow = cropSteeringProgram.DripperFlow,
                TargetEc = cropSteeringProgram.TargetEc,
                FlushTime = cropSteeringProgram.FlushTime,
                IrrigationBeginDelay = cropSteeringProgram.IrrigationBeginDelay,
                CropSteeringMethod = cropSteeringProgram.CropSteeringMethod,
                DisableMaintenance = cropSteeringProgram.DisableMaintenance,
                NumericalAnalysis = cropSteeringProgram.NumericalAnalysis,
                AutoApplyNumericalAnalysis = cropSteeringProgram.AutoApplyNumericalAnalysis,
                OnePercentShotVolume = cropSteeringProgram.OnePercentShotVolume,
                OvernightDrybackFrequency = cropSteeringProgram.OvernightDrybackFrequency,
                MaintenanceShotFrequency = cropSteeringProgram.MaintenanceShotFrequency,
                RampUpShotDryback = cropSteeringProgram.RampUpShotDryback,
                CropSteeringType = cropSteeringProgram.CropSteeringType,
                NumberOfEmitters = cropSteeringProgram.NumberOfEmitters ?? 1,
                Devices = cropSteeringProgram.RuleDevices.Where(g => !g.DeleteTimestamp.HasValue).Select(g => g.Device.Guid),
                EmailAddresses = String.IsNullOrEmpty(cropSteeringProgram.EmailAddresses) ? null : cropSteeringProgram.EmailAddresses,
                SendAlerts = cropSteeringProgram.SendAlerts,
                PreferredNumericalAnalysisType = cropSteeringProgram.PreferredNumericalAnalysisType,
                TargetUnitOfMeasure = cropSteeringProgram.TargetUnitOfMeasure,
                CopilotLocks = cropSteeringProgram.CopilotLocks,
            };

            // Each fixed role is a device timer or sensor trigger tagged by a suffix found
            // anywhere in its DisplayName. Only rows without a DeleteTimestamp are considered.
            if (cropSteeringProgram.CropSteeringType == Operational.CropSteeringType.TimerBased)
            {
                // SingleOrDefault returns null when no live timer has the ramp-up suffix, which
                // leaves RampUpTimer null. It throws InvalidOperationException if two or more live
                // timers match, so at most one live timer may carry each suffix.
                Operational.DeviceTimer rampUpTimer = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.RampUpSuffix)).SingleOrDefault();
                if (rampUpTimer != null)
                {
                    response.RampUpTimer = CropSteeringTimer.FromDeviceTimer(rampUpTimer);
                }

                // Same lookup and same at-most-one rule, keyed on the flush suffix.
                Operational.DeviceTimer flushTimer = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.FlushSuffix)).SingleOrDefault();
                if (flushTimer != null)
                {
                    response.FlushTimer = CropSteeringTimer.FromDeviceTimer(flushTimer);
                }

                // Same lookup for the maintenance suffix; when none matches, MaintenanceTimer
                // stays null.
                Operational.DeviceTimer maintenanceTimer = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.MaintenanceSuffix)).SingleOrDefault();
                if (maintenanceTimer != null)
                {
                    response.MaintenanceTimer = CropSteeringTimer.FromDeviceTimer(maintenanceTimer);
                }

                // The overnight fail-safe is read from DeviceSensorTriggers rather than
                // DeviceTimers. More than one live match makes SingleOrDefault throw.
                Operational.DeviceSensorTrigger FailSafeTrigger = cropSteeringProgram.DeviceSensorTriggers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.OvernightFailSafeSuffix)).SingleOrDefault();
                if (FailSafeTrigger != null)
                {
                    response.OvernightFailSafeTrigger = CropSteeringSensorTrigger.FromDeviceSensorTrigger(FailSafeTrigger);
                }

                // Same trigger lookup for the field-capacity-lock suffix, stored in
                // FieldCapacityLockFailSafe.
                Operational.DeviceSensorTrigger FieldCapacityLockFailSafeTrigger = cropSteeringProgram.DeviceSensorTriggers.Where(t => t.DeleteTimestamp == null && t.DisplayName.Contains(CropSteeringProgram.FieldCapacityLockFailSafeSuffix)).SingleOrDefault();
                if (FieldCapacityLockFailSafeTrigger != null)
                {
                    response.FieldCapacityLockFailSafe = CropSteeringSensorTrigger.FromDeviceSensorTrigger(FieldCapacityLockFailSafeTrigger);
                }
            }

            if (cropSteeringProgram.CropSteeringType == Operational.CropSteeringType.CustomTimerBased)
            {
                // The list is created before filtering, so a custom program with no matching
                // timers returns an empty list rather than null.
                response.CustomTimers = new List<CropSteeringTimer>();

                // Keeps every live timer whose name contains either the recycle or the one-off
                // suffix, in DeviceTimers order. A name containing both suffixes is still added
                // once, because Where tests each timer once.
                var relevantTimers = cropSteeringProgram.DeviceTimers.Where(t => t.DeleteTimestamp == null && (t.DisplayName.Contains(CropSteeringProgram.RecycleTimerSuffix) || t.DisplayName.Contains(CropSteeringProgram.OneOffTimerSuffix)));
                foreach (Operational.DeviceTimer timer in relevantTimers)
                {
                    response.CustomTimers.Add(CropSteeringTimer.FromDeviceTimer(timer));
                }
            }

            return response;
        }

        /// <summary>
        /// Turns a request into response form without reading the store. Id is never assigned, so
        /// it stays Guid.Empty. Unlike the entity path, an empty EmailAddresses string is kept as
        /// it is.
        /// </summary>
        public static CropSteeringProgramResponse FromCropSteeringProgramRequest(CropSteeringProgramRequest cropSteeringProgramRequest)
        {
            // Devices and the timer objects assigned below are the request's own references, not
            // copies, so changing them through the response also changes the request.
            var response = new CropSteeringProgramResponse
            {
                SensorId = cropSteeringProgramRequest.SensorId,
                RuleGroupId = cropSteeringProgramRequest.RuleGroupId,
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
                DosingRecipeId = cropSteeringProgramRequest.DosingRecipeId,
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
                Devices = cropSteeringProgramRequest.Devices,
                EmailAddresses = cropSteeringProgramRequest.EmailAddresses,
                SendAlerts = cropSteeringProgramRequest.SendAlerts,
                NumberOfEmitters = cropSteeringProgramRequest.NumberOfEmitters ?? 1,
                PreferredNumericalAnalysisType = cropSteeringProgramRequest.PreferredNumericalAnalysisType,
                TargetUnitOfMeasure = cropSteeringProgramRequest.TargetUnitOfMeasure,
                CopilotLocks = cropSteeringProgramRequest.CopilotLocks
            };

            // Only the slots that belong to the request's type are carried over. Timers sent under
            // another type are dropped from the response.
            if (cropSteeringProgramRequest.CropSteeringType == Operational.CropSteeringType.TimerBased)
            {
                response.RampUpTimer = cropSteeringProgramRequest.RampUpTimer;
                response.FlushTimer = cropSteeringProgramRequest.FlushTimer;
                response.MaintenanceTimer = cropSteeringProgramRequest.MaintenanceTimer;
                response.OvernightFailSafeTrigger = cropSteeringProgramRequest.OvernightFailSafeTrigger;
                response.FieldCapacityLockFailSafe = cropSteeringProgramRequest.FieldCapacityLockFailSafe;
            }

            if (cropSteeringProgramRequest.CropSteeringType == Operational.CropSteeringType.CustomTimerBased)
            {
                // The same list instance is shared with the request, and it stays null if the
                // request left it null.
                response.CustomTimers = cropSteeringProgramRequest.CustomTimers;
            }

            return response;
        }

        public Guid Id { get; set; }
        public Guid? SensorId { get; set; }
        /// <summary>
        /// Neither factory sets EcSensorId, so it is null unless a caller assigns it.
        /// </summary>
        public Guid? EcSensorId { get; set; }
        /// <summary>
        /// Guid.Empty when the entity had no rule group.
        /// </summary>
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
        public Guid? DosingRecipeId { get; set; }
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
        public decimal? OnePercentShotVolume { get; set; }
        public int? OvernightDrybackFrequency { get; set; }
        public int? MaintenanceShotFrequency { get; set; }
        public decimal? RampUpShotDryback { get; set; }
        public CropSteeringType? CropSteeringType { get; set; }
        /// <summary>
        /// The initializer gives 1 to objects built outside the factories. Both factories also turn
        /// null into 1, but a caller can still set null afterwards.
        /// </summary>
        public int? NumberOfEmitters { get; set; } = 1;
        public IEnumerable<Guid> Devices { get; set; }
        public CropSteeringTimer RampUpTimer { get; set; }
        public CropSteeringTimer FlushTimer { get; set; }
        public CropSteeringTimer MaintenanceTimer { get; set; }
        /// <summary>
        /// Null for every type except CustomTimerBased.
        /// </summary>
        public List<CropSteeringTimer> CustomTimers { get; set; }
        /// <summary>
        /// Null when the entity's stored value was empty; the request path may pass an empty string
        /// through.
        /// </summary>
        public string EmailAddresses { get; set; }
        public bool SendAlerts { get; set; }
        public CSPSuggestionType PreferredNumericalAnalysisType { get; set; }
        public CropSteeringUnitOfMeasure TargetUnitOfMeasure { get; set; }
        /// <summary>
        /// Set only for TimerBased programs that have a matching live trigger.
        /// </summary>
        public CropSteeringSensorTrigger OvernightFailSafeTrigger { get; set; }
        public CSPCopilotLocks CopilotLocks { get; set; }
        public CropSteeringSensorTrigger FieldCapacityLockFailSafe { get; set; }

    }
}
