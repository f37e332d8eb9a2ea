/*
 * Maps each of the four growth stages to a display label with spaces between the words.
 */
using System;

namespace Elnorex.Models.Operational
{
    public static class GrowthStagesExtentions
    {
        public static string ToDescription(this GrowthStages input)
        {
            switch (input)
            {
                case GrowthStages.Vegetative:
                    return "Vegetative";

                case GrowthStages.EarlyFlower:
                    return "Early Flower";

                case GrowthStages.MidFlower:
                    return "Mid Flower";

                case GrowthStages.LateFlower:
                    return "Late Flower";

                default:
                    // Any other value, including an undefined integer cast to the enum, throws
                    // instead of returning a label.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
