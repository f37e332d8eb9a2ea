using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    public static class GrowMediumExtensions
    {
        public static string ToDescription(this GrowMedium growMedium)
        {
            switch (growMedium)
            {
                case GrowMedium.Soil:
                    return "Potting Soil";
                case GrowMedium.Rockwool:
                    return "Rockwool";
                case GrowMedium.Other:
                    return "Other";
                case GrowMedium.MineralSoil:
                    return "Mineral Soil";
                case GrowMedium.ClayPebbles:
                    return "Clay Pebbles";
                case GrowMedium.Perlite:
                    return "Perlite";
                case GrowMedium.Coco100:
                    return "Coco (100%)";
                case GrowMedium.Coco70Perlite30:
                    return "Coco 70% / Perlite 30%";
                case GrowMedium.Coco50Perlite50:
                    return "Coco 50% / Perlite 50%";
                case GrowMedium.Tupur:
                    return "Tupur";
                case GrowMedium.UniversalTeros12:
                    return "Universal (TEROS 12)";
                case GrowMedium.CoconutCoirAndCoco50A:
                    return "Coconut Coir / Coco 50A";
                default:
                    return "None";
            }
        }

        /// <summary>
        /// The media a TEROS 12 probe can be tuned to, its own universal tuning first: every medium but
        /// None and the EC-5 probe's Other and Coco 50A, which only its calibration gives.
        /// </summary>
        public static Dictionary<int, string> GetDictionary()
        {
            return getDictionary(GrowMedium.UniversalTeros12, GrowMedium.Soil, GrowMedium.Rockwool, GrowMedium.MineralSoil,
                GrowMedium.ClayPebbles, GrowMedium.Perlite, GrowMedium.Coco100, GrowMedium.Coco70Perlite30,
                GrowMedium.Coco50Perlite50, GrowMedium.Tupur);
        }

        /// <summary>
        /// The media a precision irrigation controller's probes can be tuned to, Rockwool first: those its
        /// firmware names (fbGrowMedium).
        /// </summary>
        public static Dictionary<int, string> GetDictionaryForPic()
        {
            return getDictionary(GrowMedium.Rockwool, GrowMedium.Soil, GrowMedium.MineralSoil, GrowMedium.ClayPebbles, GrowMedium.Perlite);
        }

        private static Dictionary<int, string> getDictionary(params GrowMedium[] growMediums)
        {
            return growMediums.ToDictionary(m => (int)m, m => m.ToDescription());
        }
    }
}
