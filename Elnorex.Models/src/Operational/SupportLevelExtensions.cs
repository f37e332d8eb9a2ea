/*
 * Converts SupportLevel values to display text and back. GetFromDescription runs every enum value
 * through ToDescription, so the two methods always agree, and it falls back to Standard when
 * nothing matches.
 */
using Elnorex.Models.Api;
using System;

namespace Elnorex.Models.Operational
{
    public static class SupportLevelExtensions
    {
        public static SupportLevel GetFromDescription(string description)
        {
            var enumValues = System.Enum.GetValues(typeof(SupportLevel));

            foreach (SupportLevel value in enumValues)
            {
                if (value.ToDescription() == description)
                {
                    return value;
                }
            }

            return SupportLevel.Standard;
        }

        public static string ToDescription(this SupportLevel level)
        {
            switch (level)
            {
                case SupportLevel.Standard:
                    return "Standard Support";
                case SupportLevel.Full:
                    return "24/7 Support";
                case SupportLevel.Onsite:
                    return "24/7 Support Next Day Onsite";
                default:
                    // Levels without a label use their enum name, so GetFromDescription matches
                    // them by name.
                    return level.ToString();
            }
        }
    }
}
