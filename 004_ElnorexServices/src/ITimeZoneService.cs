using Elnorex.Models.Api;
using System;
using System.Threading.Tasks;

namespace Elnorex.Services
{
    public interface ITimeZoneService
    {
        Task<string> FindTimeZoneId(string timeZone, Country countryCode, decimal timeZoneUtcOffset);
        string[] GetTimeZoneIdsForCountry(Country country);
        Task<bool> GetTimeZoneObservesDaylightSaving(string timeZoneId, string standardName = null);
        decimal GetTimeZoneUtcOffset(string timeZoneId);
        TimeZoneInfo GetTimeZoneInfo(string timeZoneId);
    }
}
