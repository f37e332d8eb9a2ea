/*
 * Grow media numbered 0 to 12; None = 0 is the default, and Other = 3 sits mid-list.
 * Other names of a member (Kpa = kPa) stand beside it, ordered so that ToString gives the member's
 * own name.
 */
namespace Elnorex.Models.Operational
{
    public enum GrowMedium
    {
        None = 0,
        Soil = 1,
        Rockwool = 2,
        RockWool = Rockwool,
        Other = 3,
        MineralSoil = 4,
        ClayPebbles = 5,
        Perlite = 6,
        Coco100 = 7,
        Coco70Perlite30 = 8,
        Coco50Perlite50 = 9,
        Tupur = 10,
        UniversalTeros12 = 11,
        Teros12 = UniversalTeros12,

        /// <summary>
        /// A medium with no counterpart above, numbered from 12.
        /// </summary>
        CoconutCoirAndCoco50A = 12,
    }
}
