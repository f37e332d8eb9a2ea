/*
 * Carries the result of saving substrate settings: chosen GrowMedium and SoilECType, whether the
 * config update is skipped, and success.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Mobile.Areas.Settings.Models
{
    internal class SaveSubstrateConfigResult
    {
        public GrowMedium? SelectedGrowMedium { get; set; }

        public SoilECType? SelectedSoilEcType { get; set; }

        public bool SkipConfigUpdate { get; set; }
        public bool Success { get; set; }
    }
}
