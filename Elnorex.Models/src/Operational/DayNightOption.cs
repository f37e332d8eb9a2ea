using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// The same numbers as fbDayNightOption; the Mobile pickers cast their index to this enum.
    /// The other names are other spellings of the four options: Both, None and Anytime are all
    /// day; Custom is a custom time, and so are Override, Always and NotApplicable, which the
    /// Services set when they replace Day or Night with the explicit start and end times.
    /// GetDescriptions lists each value once.
    /// </summary>
    public enum DayNightOption : byte
    {
        TwentyFourHours = 0,
        Both = TwentyFourHours,
        None = TwentyFourHours,
        Anytime = TwentyFourHours,
        DayOnly = 1,
        Day = DayOnly,
        NightOnly = 2,
        Night = NightOnly,
        CustomTime = 3,
        Custom = CustomTime,
        Override = CustomTime,
        Always = CustomTime,
        NotApplicable = CustomTime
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
            var values = Enum.GetValues(typeof(DayNightOption)).Cast<DayNightOption>().Distinct();
            var descriptions = new List<string>();
            foreach (var value in values)
                if (includeCustomTime || value != DayNightOption.CustomTime) descriptions.Add(ToDescription(value));
            return descriptions;
        }

        public static bool IsDayOrNight(this DayNightOption dayNightOption)
            => dayNightOption == DayNightOption.DayOnly || dayNightOption == DayNightOption.NightOnly;
    }
}
