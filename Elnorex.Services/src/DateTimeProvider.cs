/*
 * Converts between DateTime and Unix time (seconds since 1970-01-01 UTC), as controllers and
 * FlatBuffers tables carry timestamps.
 */
using System;

namespace Elnorex.Services
{
    public static class DateTimeProvider
    {
        public static readonly DateTime EpochStartDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }

        public static uint GetUnixTimestamp(DateTime dateTime)
        {
            // Local times are shifted to UTC first, while Utc and Unspecified values are taken as
            // already UTC.
            var utc = dateTime.Kind == DateTimeKind.Local ? dateTime.ToUniversalTime() : dateTime;
            var seconds = (utc - EpochStartDateTime).TotalSeconds;

            // Times at or before the epoch give 0, and the cast drops the fraction, so 1.9 seconds
            // past the epoch gives 1.
            return seconds <= 0 ? 0 : (uint)seconds;
        }

        /// <summary>
        /// The result has Kind Utc, taken from the epoch, and negative input gives a time before
        /// 1970.
        /// </summary>
        public static DateTime GetDateTimeFromUnix(long unixTimestamp)
        {
            return EpochStartDateTime.AddSeconds(unixTimestamp);
        }
    }
}
