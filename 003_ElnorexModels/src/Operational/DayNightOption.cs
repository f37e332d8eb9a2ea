using System;
using System.Collections.Generic;

namespace Elnorex.Models.Operational
{
    public enum DayNightOption : byte
    {
        TwentyFourHours = 0,
        DayOnly = 1,
        NightOnly = 2,
        CustomTime = 3
    }

    public static class DayNightOptionExtensions
    {
        public static string ToDescription(this DayNightOption dayNightOption)
        {
            switch (dayNightOption)
            {
                case DayNightOption.TwentyFourHours:
                    return "All Day";
                case DayNightOption.DayOnly:
                    return "Day Only";
                case DayNightOption.NightOnly:
                    return "Night Only";
                case DayNightOption.CustomTime:
                    return "Custom Time";
                default:
                    return dayNightOption.ToString();
            }
        }

        public static IList<string> GetDescriptions(bool includeCustomTime)
        {
            var values = Enum.GetValues(typeof(DayNightOption));
            var descriptions = new List<string>();
            foreach (var value in values)
                if (includeCustomTime || (DayNightOption)value != DayNightOption.CustomTime) descriptions.Add(ToDescription((DayNightOption)value));
            return descriptions;
        }

        public static bool IsDayOrNight(this DayNightOption dayNightOption)
            => dayNightOption == DayNightOption.DayOnly || dayNightOption == DayNightOption.NightOnly;
    }
}
