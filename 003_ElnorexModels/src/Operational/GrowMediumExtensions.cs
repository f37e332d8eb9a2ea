/*
 * The grow media a substrate probe can be set to, by number, with the name the pickers show.
 * A TEROS 12 probe knows the universal calibration (its default, first) and the media measured for
 * it; a precision irrigation controller's own probes know the media of the controller firmware
 * (fbGrowMedium: potting soil to perlite), rockwool first as their default.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public static class GrowMediumExtensions
    {
        public static Dictionary<int, string> GetDictionary()
        {
            return toDictionary(GrowMedium.UniversalTeros12, GrowMedium.MineralSoil, GrowMedium.Rockwool, GrowMedium.Perlite,
                GrowMedium.ClayPebbles, GrowMedium.Coco100, GrowMedium.Coco70Perlite30, GrowMedium.Coco50Perlite50,
                GrowMedium.CoconutCoirAndCoco50A, GrowMedium.Tupur);
        }

        public static Dictionary<int, string> GetDictionaryForPic()
        {
            return toDictionary(GrowMedium.Rockwool, GrowMedium.Soil, GrowMedium.MineralSoil, GrowMedium.ClayPebbles,
                GrowMedium.Perlite, GrowMedium.Other);
        }

        private static Dictionary<int, string> toDictionary(params GrowMedium[] growMediums)
        {
            return growMediums.ToDictionary(m => (int)m, toDescription);
        }

        private static string toDescription(GrowMedium growMedium)
        {
            switch (growMedium)
            {
                case GrowMedium.Soil:
                    return "Potting Soil";
                case GrowMedium.MineralSoil:
                    return "Mineral Soil";
                case GrowMedium.ClayPebbles:
                    return "Clay Pebbles";
                case GrowMedium.Coco100:
                    return "Coco 100%";
                case GrowMedium.Coco70Perlite30:
                    return "Coco 70% / Perlite 30%";
                case GrowMedium.Coco50Perlite50:
                    return "Coco 50% / Perlite 50%";
                case GrowMedium.UniversalTeros12:
                    return "Universal (TEROS 12)";
                case GrowMedium.CoconutCoirAndCoco50A:
                    return "Coconut Coir and Coco 50A";
                default:
                    return growMedium.ToString();
            }
        }
    }
}
