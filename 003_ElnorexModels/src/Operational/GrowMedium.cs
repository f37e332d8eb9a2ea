/*
 * Grow media numbered 0 to 12; None = 0 is the default, and Other = 3 sits mid-list.
 */
namespace Elnorex.Models.Operational
{
    public enum GrowMedium
    {
        None = 0,
        Soil = 1,
        Rockwool = 2,
        Other = 3,
        MineralSoil = 4,
        ClayPebbles = 5,
        Perlite = 6,
        Coco100 = 7,
        Coco70Perlite30 = 8,
        Coco50Perlite50 = 9,
        Tupur = 10,
        UniversalTeros12 = 11,

        /// <summary>
        /// A medium with no counterpart above, numbered from 12.
        /// </summary>
        CoconutCoirAndCoco50A = 12,

        /// <summary>
        /// Other names of the media above.
        /// </summary>
        RockWool = Rockwool,
        Teros12 = UniversalTeros12
    }
}
