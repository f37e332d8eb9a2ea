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
        S = 6
    }

    public static class DayOfWeekExtensions
    {
        public static string ToString(this DayOfWeek dayOfWeek) => Enum.GetName(typeof(DayOfWeek), dayOfWeek);
    }
}
