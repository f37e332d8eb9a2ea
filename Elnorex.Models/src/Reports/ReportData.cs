/*
 * Containers for report output: timestamps plus a list of series. The first form names its
 * controller, room, module, sensor and device in fixed fields, while the V2 form carries free-form
 * metadata. Timestamps come from stepping from a start time to a stop time by a fixed number of
 * seconds. A ReportingPeriod is cast to int to give that step. The map from each timestamp to its
 * zero-based position is kept in a private field. CreateRange returns the keys but does not assign
 * Timestamps, so the caller fills that property.
 */
using System;
using System.Collections.Generic;

namespace Elnorex.Models.Reports
{
    public class ReportData
    {
        /// <summary>
        /// Maps each generated timestamp to its position. Each CreateRange call replaces it.
        /// </summary>
        private Dictionary<DateTime?, int> intervals;

        public ReportData()
        {
            this.intervals = new Dictionary<DateTime?, int>();
            Series = new List<ReportDataSeries>();
        }
        public ReportData(DateTime start, DateTime stop, int interval) : this()
        {
            // Chains to the parameterless constructor first, so Series is created, then replaces
            // the empty map with the generated range.
            this.intervals = CreateRangeDictionary(start, stop, interval);
        }
        public IEnumerable<DateTime?> Timestamps { get; set; }
        public ICollection<ReportDataSeries> Series { get; set; }

        public IEnumerable<DateTime?> CreateRange(DateTime start, DateTime stop, ReportingPeriod interval)
        {
            return CreateRange(start, stop, (int)interval);
        }
        public IEnumerable<DateTime?> CreateRange(DateTime start, DateTime stop, int interval)
        {
            this.intervals = CreateRangeDictionary(start, stop, interval);
            // The key collection is a view over the dictionary just built. A later CreateRange
            // swaps in a new dictionary rather than changing this one.
            return this.intervals.Keys;
        }

        public static Dictionary<DateTime?, int> CreateRangeDictionary(DateTime start, DateTime stop, int interval)
        {
            int count = 0;
            DateTime current = start;
            DateTime last = stop;
            Dictionary<DateTime?, int> intervals = new Dictionary<DateTime?, int>();
            // Both ends are inclusive. Start 00:00, stop 00:30 and interval 600 give 00:00, 00:10,
            // 00:20 and 00:30 at positions 0 to 3. A stop before the start gives an empty map, and
            // an interval of 0 throws on the second Add because the key repeats.
            while (current <= last)
            {
                intervals.Add(current, count);
                current = current.AddSeconds(interval);
                count++;
            }
            return intervals;
        }
    }

    public class ReportDataV2 
    {
        private Dictionary<DateTime?, int> intervals;

        public ReportDataV2()
        {
            this.intervals = new Dictionary<DateTime?, int>();
            Series = new List<ReportDataSeriesV2>();
        }

        public IEnumerable<DateTime?> Timestamps { get; set; }
        public ICollection<ReportDataSeriesV2> Series { get; set; }

        public IEnumerable<DateTime?> CreateRange(DateTime start, DateTime stop, ReportingPeriod interval)
        {
            return CreateRange(start, stop, (int)interval);
        }
        public IEnumerable<DateTime?> CreateRange(DateTime start, DateTime stop, int interval)
        {
            // Reuses the static builder from ReportData, so both report shapes step through time
            // the same way.
            this.intervals = ReportData.CreateRangeDictionary(start, stop, interval);
            return this.intervals.Keys;
        }
    }

    public class ReportDataSeries
    {
        public ReportDataSeries()
        {
            DataPoints = new List<string>();
        }

        public string SeriesName { get; set; }
        public Guid? ControllerId { get; set; }
        public string ControllerName { get; set; }
        public Guid? RoomId { get; set; }
        public string RoomName { get; set; }
        public Guid? ModuleId { get; set; }
        public string ModuleName { get; set; }
        public Guid? SensorId { get; set; }
        public string SensorName { get; set; }
        public Guid? DeviceId { get; set; }
        public string DeviceName { get; set; }
        public string Suffix { get; set; }
        /// <summary>
        /// Holds one string per interval. ManualReportDataSeries fills it with MetricData CSV rows.
        /// </summary>
        public List<string> DataPoints { get; set; }
        public bool? IsPrevPeriod { get; set; }
        public decimal? TotalAvg { get; set; }
        public decimal? TotalMin { get; set; }
        public decimal? TotalMax { get; set; }
        public decimal? TotalSum { get; set; }
        public decimal? PercentageDiff { get; set; }

        /// <summary>
        /// The base version returns the instance unchanged. ManualReportDataSeries overrides it to
        /// fill DataPoints and TotalAvg before returning itself.
        /// </summary>
        public virtual ReportDataSeries ToReportDataSeries()
        {
            return this;
        }
    }

    public class ReportDataSeriesV2
    {
        public ReportDataSeriesV2()
        {
            DataPoints = new List<string>();
            Metadata = new Dictionary<string, string>();
        }

        public string SeriesName { get; set; }

        /// <summary>
        /// Holds entity details as key-value pairs instead of the fixed id and name fields of the
        /// first series form.
        /// </summary>
        public Dictionary<string, string> Metadata { get; set; }

        public string EntityId { get; set; }
        public string Suffix { get; set; }
        public List<string> DataPoints { get; set; }
        public bool? IsPrevPeriod { get; set; }
        public decimal? TotalAvg { get; set; }
        public decimal? TotalMin { get; set; }
        public decimal? TotalMax { get; set; }
        public decimal? TotalSum { get; set; }
        public decimal? PercentageDiff { get; set; }
    }

    
}
