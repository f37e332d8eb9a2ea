/*
 * Resolves a time zone id from a name, country and UTC offset, and lists the ids for a country.
 * For a given id it reports the UTC offset, daylight-saving observance and TimeZoneInfo. The alias
 * binds TimeZoneInfo to System.TimeZoneInfo over any same-named imported type.
 */
using Elnorex.Models.Api;
using System;
using System.Threading.Tasks;
using TimeZoneInfo = System.TimeZoneInfo;

namespace Elnorex.Services
{
    public interface ITimeZoneService
    {
        Task<string> FindTimeZoneId(string timeZone, Country countryCode, decimal timeZoneUtcOffset);
        string[] GetTimeZoneIdsForCountry(Country country);
        /// <summary>
        /// standardName is optional and defaults to null.
        /// </summary>
        Task<bool> GetTimeZoneObservesDaylightSaving(string timeZoneId, string standardName = null);
        decimal GetTimeZoneUtcOffset(string timeZoneId);
        TimeZoneInfo GetTimeZoneInfo(string timeZoneId);
    }
}
