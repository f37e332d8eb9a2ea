/*
 * Time zones of a controller's country. The zones of a country come from the system's time zone
 * database (zone.tab: country code, coordinates, zone id); offsets and daylight saving from
 * TimeZoneInfo. A platform overrides GetTimeZoneInfo where it finds zones its own way.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Elnorex.Models.Api;
using TimeZoneInfo = System.TimeZoneInfo;

namespace Elnorex.Services
{
    public class TimeZoneService : ITimeZoneService
    {
        /// <summary>
        /// Read only once, because getZonesByCountry caches its result in a static field. Changing
        /// this path after the first lookup has no effect, and a missing file leaves every country
        /// falling back to all system zones.
        /// </summary>
        public static string ZoneTabPath { get; set; } = "/usr/share/zoneinfo/zone.tab";

        /// <summary>
        /// Built lazily on first use and shared by all instances; it stays empty for the life of
        /// the process if the file was absent then.
        /// </summary>
        private static Dictionary<string, string[]> _zonesByCountry;

        public Task<string> FindTimeZoneId(string timeZone, Country countryCode, decimal timeZoneUtcOffset)
        {
            var timeZoneIds = GetTimeZoneIdsForCountry(countryCode);

            // Three tries in order. First, an id equal to the given name, ignoring case. Then the
            // first id whose base offset in hours equals timeZoneUtcOffset; the null check stops
            // unknown ids from matching an offset of 0. Last, the first id of the sorted list. The
            // result is null only when the list is empty. Example: for offset -5 and a name not in
            // the list, the first id whose BaseUtcOffset is -5 hours wins.
            var timeZoneId = timeZoneIds.FirstOrDefault(id => string.Equals(id, timeZone, StringComparison.OrdinalIgnoreCase))
                ?? timeZoneIds.FirstOrDefault(id => GetTimeZoneInfo(id) != null && GetTimeZoneUtcOffset(id) == timeZoneUtcOffset)
                ?? timeZoneIds.FirstOrDefault();

            return Task.FromResult(timeZoneId);
        }

        public string[] GetTimeZoneIdsForCountry(Country country)
        {
            var zonesByCountry = getZonesByCountry();

            // Codes are upper-cased to match the stored keys. A null country, a null code or a
            // code absent from the table gives every system zone id, sorted.
            if (country?.Code != null && zonesByCountry.TryGetValue(country.Code.ToUpperInvariant(), out var zones))
            {
                return zones;
            }

            return TimeZoneInfo.GetSystemTimeZones().Select(z => z.Id).OrderBy(id => id).ToArray();
        }

        public Task<bool> GetTimeZoneObservesDaylightSaving(string timeZoneId, string standardName = null)
        {
            var timeZoneInfo = GetTimeZoneInfo(timeZoneId);

            return Task.FromResult(timeZoneInfo?.SupportsDaylightSavingTime ?? false);
        }

        public decimal GetTimeZoneUtcOffset(string timeZoneId)
        {
            var timeZoneInfo = GetTimeZoneInfo(timeZoneId);

            // Uses the standard-time offset and ignores daylight saving, so a half-hour zone gives
            // 5.5. An unknown or empty id gives 0.
            return timeZoneInfo == null ? 0m : (decimal)timeZoneInfo.BaseUtcOffset.TotalHours;
        }

        public virtual TimeZoneInfo GetTimeZoneInfo(string timeZoneId)
        {
            if (string.IsNullOrEmpty(timeZoneId))
            {
                return null;
            }

            return TimeZoneInfo.GetSystemTimeZones().FirstOrDefault(z => string.Equals(z.Id, timeZoneId, StringComparison.OrdinalIgnoreCase));
        }

        private static Dictionary<string, string[]> getZonesByCountry()
        {
            if (_zonesByCountry != null)
            {
                return _zonesByCountry;
            }

            var lines = File.Exists(ZoneTabPath) ? File.ReadAllLines(ZoneTabPath) : new string[0];

            // Skips blank lines and '#' comment lines, splits each row on tabs and keeps rows with
            // at least three fields. Field 0 is the country code and field 2 the zone id; ids are
            // grouped per upper-cased code and sorted.
            _zonesByCountry = lines
                .Where(l => l.Length > 0 && l[0] != '#')
                .Select(l => l.Split('\t'))
                .Where(f => f.Length >= 3)
                .GroupBy(f => f[0].ToUpperInvariant(), f => f[2])
                .ToDictionary(g => g.Key, g => g.OrderBy(id => id).ToArray());

            return _zonesByCountry;
        }
    }
}
