/*
 * Time zone description. Inside Elnorex.Models.Api, the name TimeZoneInfo resolves to this class
 * rather than System.TimeZoneInfo, even with using System.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Elnorex.Models.Api
{
    public class TimeZoneInfo
    {
        public string Id { get; set; }

        public decimal UtcOffset { get; set; }

        public bool ObservesDaylightSavingTime { get; set; }
    }
}
