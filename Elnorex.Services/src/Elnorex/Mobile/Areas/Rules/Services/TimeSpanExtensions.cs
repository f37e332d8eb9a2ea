/*
 * Turns a TimeSpan into short readable text, choosing seconds, minutes or hours wording by the
 * span's size and leaving out parts that are zero.
 */
using System;

namespace Elnorex.Mobile.Areas.Rules.Services
{
    public static class TimeSpanExtensions
    {
        public static string ToFriendlyString(this TimeSpan timeSpan)
        {
            if (timeSpan.TotalMinutes < 1)
            {
                // Only whole seconds are shown and milliseconds are dropped, so 0.5 seconds gives
                // "0 seconds".
                var seconds = timeSpan.Seconds;
                var text = seconds == 1 ? "second" : "seconds";
                return $"{seconds} {text}";
            }

            if (timeSpan.TotalHours < 1)
            {
                // For example, 5 min 0 s gives "5 minutes", while 5 min 30 s gives "5m 30s".
                if (timeSpan.Seconds == 0)
                {
                    var minutes = timeSpan.Minutes;
                    var text = minutes == 1 ? "minute" : "minutes";
                    return $"{minutes} {text}";
                }

                return $"{timeSpan.Minutes}m {timeSpan.Seconds}s";
            }

            if (timeSpan.Minutes == 0 && timeSpan.Seconds == 0)
            {
                // TotalHours is used instead of Hours so that whole days are counted: 1 day 2 h
                // gives "26 hours".
                var hours = (int)timeSpan.TotalHours;
                var text = hours == 1 ? "hour" : "hours";
                return $"{hours} {text}";
            }

            if (timeSpan.Seconds == 0)
                return $"{(int)timeSpan.TotalHours}h {timeSpan.Minutes}m";

            return $"{(int)timeSpan.TotalHours}h {timeSpan.Minutes}m {timeSpan.Seconds}s";

        }
    }
}
