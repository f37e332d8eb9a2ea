/*
 * Maps a TotalizationType to its unit suffix and its group display name. Nutrient, Water and Co2
 * share the gallon suffix, and Energy uses KWh. Any other type gets a null suffix, so callers must
 * handle a missing unit. For types not listed, the group name falls back to the enum member's own
 * name, so it is never null.
 */
using Elnorex.Models.Operational;

namespace Elnorex.Models.Reports
{
    public static class TotalizationTypeExtensions
    {
        public static string GetSuffix(this TotalizationType totalizationType)
        {
            switch (totalizationType)
            {
                case TotalizationType.Nutrient:
                case TotalizationType.Water:
                case TotalizationType.Co2:
                    return "gal";
                case TotalizationType.Energy:
                    return "KWh";
                default:
                    return null;
            }
        }
        public static string GetGroupName(this TotalizationType totalizationType)
        {
            switch (totalizationType)
            {
                case TotalizationType.Nutrient:
                    return "Nutrient Consumption";
                case TotalizationType.Water:
                    return "Water Consumption";
                case TotalizationType.Co2:
                    return "CO2 Consumption";
                case TotalizationType.Energy:
                    return "Energy Consumption";
                default:
                    return totalizationType.ToString();
            }
        }
    }
}
