/*
 * Converts UniversalInputType values to display labels and back, and decides which inputs can take
 * part in rules. GetFromDescription scans the enum against ToDescription, so the two must change
 * together.
 */
using System;

namespace Elnorex.Models.Operational
{
    public static class UniversalInputTypeExtensions
    {
        /// <summary>
        /// Returns the first enum value, in ascending value order, whose label equals the text
        /// exactly; unmatched text or null gives Undefined.
        /// </summary>
        public static UniversalInputType GetFromDescription(string description)
        {
            foreach (UniversalInputType universalInputType in Enum.GetValues(typeof(UniversalInputType)))
            {
                if (universalInputType.ToDescription() == description)
                {
                    return universalInputType;
                }
            }
            return UniversalInputType.Undefined;
        }

        /// <summary>
        /// Only NotInUse is excluded; every other value, Undefined included, counts as eligible.
        /// </summary>
        public static bool IsEligibleForRules(this UniversalInputType universalInputType)
        {
            if (universalInputType == UniversalInputType.NotInUse)
            {
                return false;
            }
            return true;
        }

        public static string ToDescription(this UniversalInputType universalInputType)
        {
            switch (universalInputType)
            {
                case UniversalInputType.AnalogVoltage:
                    return "Analog Voltage";
                case UniversalInputType.CurrentLoop:
                    return "Current Loop";
                case UniversalInputType.Digital:
                    return "Digital";
                case UniversalInputType.Resistance:
                    return "Resistance";
                case UniversalInputType.NotInUse:
                    return "Not in Use";
                // Other values, such as Undefined, use their enum member name as the label.
                default:
                    return universalInputType.ToString();
            }
        }
    }
}
