/*
 * Builds a report series in memory. Generate creates one empty MetricData bucket per interval,
 * AppendData folds values into a bucket, and ToReportDataSeries flattens the buckets into CSV rows
 * in DataPoints. Each bucket keeps a running sum, count, min, max and last value.
 * ToAggregateSeries turns a series into a cumulative one, where each bucket carries the total of
 * every earlier bucket that has data. TotalSum and TotalCount must be set before flattening,
 * because the average is derived from them.
 */
using System.Collections.Generic;
using System.Linq;

namespace Elnorex.Models.Reports
{
    public class ManualReportDataSeries : ReportDataSeries
    {
        internal readonly IList<MetricData> _data = new List<MetricData>();

        public ManualReportDataSeries()
        {
            this._data = new List<MetricData>();
        }

        public ManualReportDataSeries(List<MetricData> data)
        {
            this._data = data;
        }

        [Newtonsoft.Json.JsonIgnore]
        public List<MetricData> TempData
        {
            get
            {
                // Returns a new list, so adding to or removing from it does not touch the series,
                // but the MetricData objects inside are the same instances.
                return this._data.ToList();
            }
        }

        public int TotalCount { get; set; }

        public void AppendData(int index, decimal value)
        {
            // The index must lie within the bucket count from Generate. With the List passed in by
            // the constructors, an out-of-range index throws ArgumentOutOfRangeException.
            _data[index].Update(value);
        }

        public override ReportDataSeries ToReportDataSeries()
        {
            List<string> csvData = new List<string>();
            foreach (var metricData in this._data)
            {
                csvData.Add(metricData.ToCSV());
            }
            this.DataPoints = csvData;

            // TotalSum is nullable, so a null sum gives a null average. A set sum with TotalCount
            // 0 throws DivideByZeroException.
            this.TotalAvg = this.TotalSum / this.TotalCount;
            return this;
        }

        public static ManualReportDataSeries Generate(int count)
        {
            if (count > 0)
            {
                List<MetricData> data = new List<MetricData>();
                for (int i = 0; i < count; i++)
                {
                    data.Add(new MetricData());
                }

                return new ManualReportDataSeries(data);
            }

            // A count of zero or less yields a series with no buckets.
            return new ManualReportDataSeries();
        }

        public static ManualReportDataSeries ToAggregateSeries(string seriesName, string suffix, ManualReportDataSeries series, bool isPrevious = false)
        {
            var data = Generate(series.TempData.Count());
            data.SeriesName = seriesName;
            data.Suffix = suffix;
            data.IsPrevPeriod = isPrevious;

            decimal runningSum = 0;
            int index = 0;
            foreach (MetricData metric in series.TempData)
            {
                if (metric.HasData)
                {
                    runningSum = runningSum + metric.Sum;
                }
                // Every bucket receives the running total, including buckets with no source data.
                // For example, source sums 2, empty, 3 give 2, 2, 5.
                data.AppendData(index, runningSum);
                index++;
            }
            return data;
        }
    }

    public class MetricData
    {
        public MetricData()
        {
        }

        public decimal Sum { get; set; }
        public int Count { get; set; }
        public decimal Value { get; set; }
        public decimal Max { get; set; }
        public decimal Min { get; set; }

        public bool HasData { get; set; }

        public void Update(decimal value)
        {
            Sum += value;
            // On the first update HasData is still false, so Min and Max both take the value.
            // Later updates keep whichever is smaller or larger.
            Min = HasData && Min < value ? Min : value;
            Max = HasData && Max > value ? Max : value;
            Count += 1;
            Value = value;
            HasData = true;
        }

        public string ToCSV()
        {
            if (HasData)
            {
                // Rows are avg,min,max,sum followed by two empty fields. For example, updates 2
                // and 4 give "3,2,4,6,,".
                decimal avg = Count > 0 ? Sum / Count : 0;
                return $"{avg},{Min},{Max},{Sum},,";
            }
            // An empty bucket still emits six empty fields, so its columns line up with filled
            // rows.
            return ",,,,,";
        }
    }
}
