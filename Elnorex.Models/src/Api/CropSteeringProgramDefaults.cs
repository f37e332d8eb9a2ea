/*
 * Starting values for a new irrigation steering program: dry-back targets and ramp-up shot
 * settings, optional EC, timing and frequency values, and three timers.
 */
namespace Elnorex.Models.Api
{
    public class CropSteeringProgramDefaults
    {
        /// <summary>
        /// CropSteeringProgramMetadata labels RampUpTarget as Field Capacity and DryBackTarget as
        /// Overnight Dry Back.
        /// </summary>
        public decimal RampUpTarget { get; set; }

        public decimal DryBackTarget { get; set; }

        public decimal AdditionalDryBack { get; set; }

        public decimal MaintenanceDryBack { get; set; }

        public decimal RampUpShotSize { get; set; }

        public decimal RampUpShotInterval { get; set; }

        public decimal? TargetEc { get; set; }

        public int? FlushTime { get; set; }

        public int? IrrigationBeginDelay { get; set; }

        public int? OvernightDrybackFrequency { get; set; }

        public int? MaintenanceShotFrequency { get; set; }

        public decimal? RampUpShotDryback { get; set; }

        public CropSteeringTimer RampUpTimer { get; set; }

        public CropSteeringTimer FlushTimer { get; set; }

        public CropSteeringTimer MaintenanceTimer { get; set; }
    }
}
