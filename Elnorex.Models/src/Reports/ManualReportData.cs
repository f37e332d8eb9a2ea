/*
 * Collects report values into named series over a fixed set of time slots. A timestamp-to-index
 * map, built by CreateRange or passed in, decides which slot of each series a time-keyed value
 * lands in, while histogram series use a single slot. Series are keyed by upper-cased name, so
 * lookups ignore case, and each add also updates the series' running count, sum, min and max.
 */
using Elnorex.Models.Operational;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Reports
{
    public class ManualReportData
    {
        /// <summary>
        /// Maps each slot timestamp to its position; AddTimeSeries sizes new series from its count,
        /// so the map must be complete before those series are added.
        /// </summary>
        private readonly Dictionary<DateTime?, int> _timestamp;
        /// <summary>
        /// Keys are upper-cased names; the series itself keeps the name as given.
        /// </summary>
        private readonly Dictionary<string, ManualReportDataSeries> _series;

        public ManualReportData()
        {
            _timestamp = new Dictionary<DateTime?, int>();
            _series = new Dictionary<string, ManualReportDataSeries>();
        }

        public ManualReportData(Dictionary<DateTime?, int> intervals)
            : this()
        {
            // Keeps the caller's dictionary rather than a copy, so later changes to it change the
            // indexes GetIndex returns.
            _timestamp = intervals;
        }

        public IEnumerable<DateTime?> Timestamps { get { return _timestamp.Keys.AsEnumerable(); } }

        public ICollection<ManualReportDataSeries> Series { get { return _series.Values; } }

        [JsonIgnore]
        public ReportingPeriod Period { get; set; }

        /// <summary>
        /// Returns -1 for a time that is not a key in the slot map.
        /// </summary>
        public int GetIndex(DateTime instance)
        {
            int index = -1;

            if (_timestamp.ContainsKey(instance))
            {
                index = _timestamp[instance];
            }

            return index;
        }

        /// <summary>
        /// Returns null for an unknown name; a null name throws when upper-cased.
        /// </summary>
        public ManualReportDataSeries GetSeries(string seriesName)
        {
            ManualReportDataSeries series = null;

            if (_series.ContainsKey(seriesName.ToUpper()))
            {
                series = _series[seriesName.ToUpper()];
            }

            return series;
        }

        /// <summary>
        /// A name already present, in any case, is ignored, so the first series keeps its suffix
        /// and flag.
        /// </summary>
        public void AddTimeSeries(string series, string suffix, bool isPrevious = false)
        {
            if (!_series.ContainsKey(series.ToUpper()))
            {
                ManualReportDataSeries newSeries = ManualReportDataSeries.Generate(_timestamp.Count());
                _series.Add(series.ToUpper(), newSeries);

                newSeries.SeriesName = series;
                newSeries.Suffix = suffix;
                newSeries.IsPrevPeriod = isPrevious;
            }
        }

        public void AddTimeSeries(ManualReportDataSeries series)
        {
            if (!_series.ContainsKey(series.SeriesName.ToUpper()))
            {
                _series.Add(series.SeriesName.ToUpper(), series);
            }
        }

        /// <summary>
        /// The series must already exist or the dictionary lookup throws; a time outside the map
        /// passes index -1 to AppendData. Totals start from the first value: adding 5, 3 then 8
        /// gives count 3, sum 16, min 3, max 8.
        /// </summary>
        public void AddToTimeSeries(string series, DateTime time, decimal value)
        {
            int index = GetIndex(time);
            ManualReportDataSeries dataSeries = _series[series.ToUpper()];

            dataSeries.AppendData(index, value);
            dataSeries.TotalCount++;
            dataSeries.TotalSum = dataSeries.TotalSum != null
                ? dataSeries.TotalSum + value
                : value;

            dataSeries.TotalMin = dataSeries.TotalMin != null
                ? (value < dataSeries.TotalMin) ? value : dataSeries.TotalMin
                : value;

            dataSeries.TotalMax = dataSeries.TotalMax != null
                ? (value > dataSeries.TotalMax) ? value : dataSeries.TotalMax
                : value;
        }

        /// <summary>
        /// Generated with one slot, and AddToHistogram writes every value to slot 0.
        /// </summary>
        public void AddHistogramSeries(string series, string suffix, bool isPrevious = false)
        {
            if (!_series.ContainsKey(series.ToUpper()))
            {
                ManualReportDataSeries newSeries = ManualReportDataSeries.Generate(1);
                _series.Add(series.ToUpper(), newSeries);

                newSeries.SeriesName = series;
                newSeries.Suffix = suffix;
                newSeries.IsPrevPeriod = isPrevious;
            }
        }

        public void AddToHistogram(string series, decimal value)
        {
            ManualReportDataSeries dataSeries = _series[series.ToUpper()];
            dataSeries.AppendData(0, value);
            dataSeries.TotalCount++;
            dataSeries.TotalSum = dataSeries.TotalSum != null
                ? dataSeries.TotalSum + value
                : value;

            dataSeries.TotalMin = dataSeries.TotalMin != null
                ? (value < dataSeries.TotalMin) ? value : dataSeries.TotalMin
                : value;

            dataSeries.TotalMax = dataSeries.TotalMax != null
                ? (value > dataSeries.TotalMax) ? value : dataSeries.TotalMax
                : value;
        }

        /// <summary>
        /// Aligns start and stop with ToPeriod, then steps by the interval's numeric value in
        /// seconds, including the last slot. With aligned times 00:00 and 02:00 and an interval of
        /// 3600, the slots are 00:00 to 0, 01:00 to 1, 02:00 to 2; a start after stop gives no
        /// slots. Period is left unset.
        /// </summary>
        public static ManualReportData CreateRange(DateTime start, DateTime stop, ReportingPeriod interval)
        {
            Dictionary<DateTime?, int> map = new Dictionary<DateTime?, int>();
            int idx = 0;
            DateTime date = start.ToPeriod(interval);
            DateTime last = stop.ToPeriod(interval);

            while (date <= last)
            {
                map.Add(date, idx);
                date = date.AddSeconds((int)interval);
                idx++;
            }

            return new ManualReportData(map);
        }
    }    
}
