using System;

namespace Elnorex.Models.Operational
{
    /// <summary>
    /// Monday to Sunday, None and Everyday are the day flags of fbDayOfWeek, which a schedule's
    /// DaysOfWeek combines with | (Monday | Friday is 17) and the FlatBuffers factory casts to
    /// fbDayOfWeek. The day indexes Su to S keep their numbers; where a number is both, the flag
    /// name comes first, so that ToString gives it (4 is Wednesday, not Th).
    /// </summary>
    public enum DayOfWeek : byte
    {
        None = 0,
        Su = 0,
        Monday = 1,
        M = 1,
        Tuesday = 2,
        T = 2,
        W = 3,
        Wednesday = 4,
        Th = 4,
        F = 5,
        S = 6,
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
