/*
 * Extends a steering program response with editor data: warnings, a timer schedule, equipment and
 * shot details, tooltips, alternate targets and a computed fail-safe value.
 * FromCropSteeringProgramResponse turns a plain response into this type by copying its members one
 * by one, and the caller fills the extra members afterwards. A static map runs from member names
 * to readable labels. Its keys use nameof so they follow renames, except the plain string
 * Frequency, which names no member of this class.
 */
using System;
using System.Collections.Generic;

using Elnorex.Models.Api.v2;
using Elnorex.Models.Operational;

namespace Elnorex.Models.Api
{
    public class CropSteeringProgramMetadata : CropSteeringProgramResponse
    {
        /// <summary>
        /// Each base member is assigned by hand, so a member added to CropSteeringProgramResponse
        /// but not listed here comes back at its default in the result. CopilotWarnings starts as
        /// an empty list, and every other instance member declared in this class stays null.
        /// </summary>
        public static CropSteeringProgramMetadata FromCropSteeringProgramResponse(CropSteeringProgramResponse response)
        {
            return new CropSteeringProgramMetadata()
            {
                Id = response.Id,
                SensorId = response.SensorId,
                RuleGroupId = response.RuleGroupId,
                Name = response.Name,
                LightsOnTime = response.LightsOnTime,
                IrrigationEndTime = response.IrrigationEndTime,
                RampUpTarget = response.RampUpTarget,
                DryBackTarget = response.DryBackTarget,
                AdditionalDryBack = response.AdditionalDryBack,
                MaintenanceDryBack = response.MaintenanceDryBack,
                OnePercentShotSize = response.OnePercentShotSize,
                RampUpShotSize = response.RampUpShotSize,
                RampUpShotInterval = response.RampUpShotInterval,
                DosingRecipeId = response.DosingRecipeId,
                IsActive = response.IsActive,
                Advanced = response.Advanced,
                Version = response.Version,
                SubstrateContainer = response.SubstrateContainer,
                DripperFlow = response.DripperFlow,
                TargetEc = response.TargetEc,
                FlushTime = response.FlushTime,
                IrrigationBeginDelay = response.IrrigationBeginDelay,
                CropSteeringMethod = response.CropSteeringMethod,
                DisableMaintenance = response.DisableMaintenance,
                NumericalAnalysis = response.NumericalAnalysis,
                AutoApplyNumericalAnalysis = response.AutoApplyNumericalAnalysis,
                OnePercentShotVolume = response.OnePercentShotVolume,
                OvernightDrybackFrequency = response.OvernightDrybackFrequency,
                MaintenanceShotFrequency = response.MaintenanceShotFrequency,
                RampUpShotDryback = response.RampUpShotDryback,
                CropSteeringType = response.CropSteeringType,
                Devices = response.Devices,
                EmailAddresses = response.EmailAddresses,
                SendAlerts = response.SendAlerts,
                NumberOfEmitters = response.NumberOfEmitters,
                PreferredNumericalAnalysisType = response.PreferredNumericalAnalysisType,
                TargetUnitOfMeasure = response.TargetUnitOfMeasure,
                CopilotLocks = response.CopilotLocks,
                RampUpTimer = response.RampUpTimer,
                FlushTimer = response.FlushTimer,
                MaintenanceTimer = response.MaintenanceTimer,
                OvernightFailSafeTrigger = response.OvernightFailSafeTrigger,
                FieldCapacityLockFailSafe = response.FieldCapacityLockFailSafe,
                CustomTimers = response.CustomTimers
            };
        }

        /// <summary>
        /// Initialized here, so it is empty rather than null even when the factory method builds
        /// the object.
        /// </summary>
        public List<EnumDetails> CopilotWarnings { get; set; } = new List<EnumDetails>();

        public List<TimelineSeries> TimerSchedule { get; set; }

        public AdditionalEquipmentInfo AdditionalEquipmentInfo { get; set; }

        public ShotConfiguration ShotConfiguration { get; set; }

        public string Disclaimer { get; set; }

        public string DefaultScheduleTooltip { get; set; }

        public List<EnumDetails> Tooltips { get; set; }

        public CropSteeringProgramTargets AlternateTargetValues { get; set; }

        /// <summary>
        /// Nullable and not set by the factory method, so it stays null until a caller computes it.
        /// </summary>
        public decimal? CalculatedFailSafeValue { get; set; }

        /// <summary>
        /// Provides names that will show up instead of header names
        /// </summary>
        public static Dictionary<string, string> DisplayNameToFieldNameMapper = new Dictionary<string, string>()
        {
            { nameof(LightsOnTime), "Lights On Time" },
            { nameof(IrrigationEndTime), "Lights Off Time" },
            { nameof(RampUpTarget), "Field Capacity" },
            { nameof(DryBackTarget), "Overnight Dry Back" },
            { nameof(AdditionalDryBack), "Additional Dry Back" },
            { nameof(MaintenanceDryBack), "Maintenance Dry Back" },
            { nameof(RampUpShotSize), "Ramp Up Shot Size" },
            { nameof(SubstrateContainer), "Substrate Container" },
            { nameof(DripperFlow), "Dripper Flow" },
            { nameof(TargetEc), "Target EC" },
            { nameof(CropSteeringMethod), "Crop Steering Method" },
            { nameof(RampUpShotDryback), "Ramp Up Shot Dry Back" },
            { nameof(EmailAddresses), "Email Addresses" },
            { nameof(SendAlerts), "Send Alerts" },
            { "Frequency", "Interval" },
            { nameof(IsActive), "Is Active" },
        };
    }

    /// <summary>
    /// Equipment linked to the program: the EC sensor is optional, while the module always has an
    /// identifier.
    /// </summary>
    public class AdditionalEquipmentInfo
    {
        public Guid? EcSensorId { get; set; }

        public string EcSensorName { get; set; }

        public Guid ModuleId { get; set; }

        public string ModuleName { get; set; }
    }

    /// <summary>
    /// Shot sizes are whole seconds, while estimated event counts and window lengths are decimals;
    /// all of them are nullable.
    /// </summary>
    public class ShotConfiguration
    {
        public int? RampUpShotSizeSeconds { get; set; }

        public decimal? EstimatedIrrigationEvents { get; set; }

        public decimal? EstimatedRampUpWindow { get; set; }

        public int? OnePercentShotSizeSeconds { get; set; }
    }
}
