/*
 * Holds a ramp-up shot size in whole seconds plus two decimal estimates.
 */
namespace Elnorex.Services.CloudApi.Models
{
    public class ShotConfiguration
    {
        public int RampUpShotSizeSeconds { get; set; }
        public decimal EstimatedIrrigationEvents { get; set; }
        public decimal EstimatedRampUpWindow { get; set; }
    }
}
