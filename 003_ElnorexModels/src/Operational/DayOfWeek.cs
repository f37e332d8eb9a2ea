using System;

namespace Elnorex.Models.Operational
{
    public enum DayOfWeek : byte
    {
        Su = 0,
        M = 1,
        T = 2,
        W = 3,
        Th = 4,
        F = 5,
        S = 6,

        /// <summary>
        /// The day flags of fbDayOfWeek, which a schedule's DaysOfWeek combines with |
        /// (Monday | Friday is 17) and the FlatBuffers factory casts to fbDayOfWeek.
        /// </summary>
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
