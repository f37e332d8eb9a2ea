/*
 * Looks up time zones by identifier through the runtime's system time-zone data.
 */
using System;

namespace Elnorex.Mobile.Droid.Services
{
    class TimeZoneService : Elnorex.Services.TimeZoneService
    {
        public override TimeZoneInfo GetTimeZoneInfo(string timeZoneId)
        {
            return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
        }
    }
}
