using System;

namespace Elnorex.Models
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// How far the time is through the period from start to end, in percent (below 0 before it, above 100 after it).
        /// </summary>
        public static decimal PercentComplete(this DateTime dateTime, DateTime start, DateTime end)
        {
            var period = (end - start).Ticks;
            if (period <= 0)
            {
                return dateTime >= end ? 100 : 0;
            }

            return (decimal)(dateTime - start).Ticks / period * 100;
        }
    }
}
