/*
 * Maps each SubstrateContainer to a display label and to three fixed sizing values: a one-percent
 * shot volume in mL, an overnight dryback frequency in hours and a FieldCapacityVwc value. Pots
 * and rockwool both have shot volumes, but only pots have a dryback frequency. An unknown value
 * gets an empty label, a shot volume of zero, a null frequency and a field capacity of 50.
 */
namespace Elnorex.Models.Operational
{
    public static class SubstrateContainerExtensions
    {
        public static string ToDescription(this SubstrateContainer substrateContainer)
        {
            switch (substrateContainer)
            {
                case SubstrateContainer.OneGallonPot:
                    return "1 Gallon Pot";
                case SubstrateContainer.TwoGallonPot:
                    return "2 Gallon Pot";
                case SubstrateContainer.ThreeGallonPot:
                    return "3 Gallon Pot";
                case SubstrateContainer.FiveGallonPot:
                    return "5 Gallon Pot";
                case SubstrateContainer.SevenGallonPot:
                    return "7 Gallon Pot";
                case SubstrateContainer.TenGallonPot:
                    return "10 Gallon Pot";
                case SubstrateContainer.RockwoolDeltaSixPointFive:
                    return "Rockwool (4x4x2.5)";
                case SubstrateContainer.RockwoolDeltaTen:
                    return "Rockwool (4x4x4)";
                case SubstrateContainer.RockwoolHugo:
                    return "Rockwool (6x6x6)";
                case SubstrateContainer.RockwoolUniSlab:
                    return "Uni-Slab Rockwool";
                case SubstrateContainer.RockwoolMama:
                    return "Rockwool (8x8x8)";
                case SubstrateContainer.RockwoolSlab:
                    return "Rockwool Slab";
                case SubstrateContainer.RockwoolSixBySixByFour:
                    return "Rockwool (6x6x4)";
                default:
                    // Values without a case return an empty string, not the enum name.
                    return string.Empty;
            }
        }

        /// <summary>
        /// Get shot size volume in mL
        /// </summary>
        /// <param name="substrateContainer"></param>
        /// <returns>Shot size volume in mL</returns>
        public static decimal OnePercentShotVolume(this SubstrateContainer substrateContainer)
        {
            // The values are fixed per container, e.g. FiveGallonPot gives 150, and
            // RockwoolDeltaSixPointFive gives 6.5, the only fractional one.
            switch (substrateContainer)
            {
                case SubstrateContainer.OneGallonPot:
                    return 40;
                case SubstrateContainer.TwoGallonPot:
                    return 75;
                case SubstrateContainer.ThreeGallonPot:
                    return 110;
                case SubstrateContainer.FiveGallonPot:
                    return 150;
                case SubstrateContainer.SevenGallonPot:
                    return 190;
                case SubstrateContainer.TenGallonPot:
                    return 225;
                case SubstrateContainer.RockwoolDeltaSixPointFive:
                    return 6.5M;
                case SubstrateContainer.RockwoolDeltaTen:
                    return 10;
                case SubstrateContainer.RockwoolHugo:
                    return 35;
                case SubstrateContainer.RockwoolUniSlab:
                    return 50;
                case SubstrateContainer.RockwoolMama:
                    return 80;
                case SubstrateContainer.RockwoolSlab:
                    return 100;
                case SubstrateContainer.RockwoolSixBySixByFour:
                    return 25;
                default:
                    // Unknown containers give 0, so a caller that divides by the result gets a
                    // DivideByZeroException for them.
                    return 0;
            }
        }

        /// <summary>
        /// Get overnight dryback frequency in hours
        /// </summary>
        /// <param name="substrateContainer"></param>
        /// <returns>Overnight dryback frequency in hours</returns>
        public static int? OvernightDrybackFrequency(this SubstrateContainer substrateContainer)
        {
            // Pot values grow by 24 hours per gallon, e.g. a TwoGallonPot gives 48 and a
            // TenGallonPot gives 240.
            switch (substrateContainer)
            {
                case SubstrateContainer.OneGallonPot:
                    return 24;
                case SubstrateContainer.TwoGallonPot:
                    return 48;
                case SubstrateContainer.ThreeGallonPot:
                    return 72;
                case SubstrateContainer.FiveGallonPot:
                    return 120;
                case SubstrateContainer.SevenGallonPot:
                    return 168;
                case SubstrateContainer.TenGallonPot:
                    return 240;
                default:
                    // Rockwool containers and unknown values have no dryback frequency and return
                    // null.
                    return null;
            }
        }

        public static decimal FieldCapacityVwc(this SubstrateContainer substrateContainer)
        {
            // Values step down with pot size: 1 and 2 gallon give 50, 3 gallon gives 45, 5 to 10
            // gallon give 40, and every rockwool size gives 65.
            switch (substrateContainer)
            {
                case SubstrateContainer.OneGallonPot:
                case SubstrateContainer.TwoGallonPot:
                    return 50.0M;
                case SubstrateContainer.ThreeGallonPot:
                    return 45.0M;
                case SubstrateContainer.FiveGallonPot:
                case SubstrateContainer.SevenGallonPot:
                case SubstrateContainer.TenGallonPot:
                    return 40.0M;
                case SubstrateContainer.RockwoolDeltaSixPointFive:
                case SubstrateContainer.RockwoolDeltaTen:
                case SubstrateContainer.RockwoolHugo:
                case SubstrateContainer.RockwoolUniSlab:
                case SubstrateContainer.RockwoolMama:
                case SubstrateContainer.RockwoolSlab:
                case SubstrateContainer.RockwoolSixBySixByFour:
                    return 65.0M;
                default:
                    // Unknown values share the small-pot value of 50 instead of zero or an error.
                    return 50.0M;
            }
        }
    }
}
