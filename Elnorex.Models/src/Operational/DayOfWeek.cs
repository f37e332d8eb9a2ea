using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Monday to Sunday, None and Everyday are the day flags of fbDayOfWeek, which a schedule's
    /// DaysOfWeek combines with | (Monday | Friday is 17) and the FlatBuffers factory casts to
    /// fbDayOfWeek. ToString names the days a value combines (17 is "Monday, Friday"), so the enum
    /// carries no other names for those numbers.
    /// </summary>
    [Flags]
    public enum DayOfWeek : byte
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        Everyday = 127
    }

    public static class DayOfWeekExtensions
    {
        public static string ToString(this DayOfWeek dayOfWeek) => Enum.GetName(typeof(DayOfWeek), dayOfWeek);
    }
}
